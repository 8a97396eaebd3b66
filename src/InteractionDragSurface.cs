/*
 * Moves a target transform over a surface collider during an input drag. BEGAN stores the target's
 * position and its offset from the hit point. MOVED keeps that offset from each new hit or, when
 * the pointer is off the surface, snaps to the collider point nearest the camera ray. The collider
 * is cached in Start, so a new surface must be set through SetCollisionSurface.
 */
using UnityEngine;

public class InteractionDragSurface : FyInteraction
{
    private Transform TargetTransform
    {
        get { return this.m_TargetTransform.Get().transform; }
    }

    #region Inspector Variables
    [Header("Interaction Properties")]
    [Space]
    [Tooltip("The transform that will be moved when the user interacts with it.")]
    public FyComponent m_TargetTransform;
    public float m_AcceptThreshold = 0.0f;
    
    [Header("Events")]
    [Space]
    #endregion

    [Tooltip("Invoked when the user first grabs the object.")]
    public FyEvent m_Grabbed;

    [Tooltip("Invoked when the user releases the object.")]
    public FyEvent m_Released;

    [Tooltip("Invoked when the interaction becomes the accepted one in the stack.")]
    public FyEvent m_Accepted;

    #region Privates
    private Vector3 m_GrabPosition;
    private Vector3 m_GrabOffset;
    private Collider m_SurfaceCollider;
    #endregion

    #region Reset
    protected override void Reset()
    {
        base.Reset();

        this.m_TargetTransform.m_UseValue = true;
        this.m_TargetTransform.Set(this.transform);
    }
    #endregion

    #region Initialize
    private void Start()
    {
        m_SurfaceCollider = m_CollisionObject.Get().GetComponent<Collider>();
    }
    #endregion

    #region OnInput

    protected override FyInputController.EventStatus OnInput(FyInputController.EventData hEvent)
    {
        // Handled before the switch, so ending or canceling any drag clears m_Interacting, fires
        // m_Released and returns CANCEL.
        if(hEvent.m_eState == FyInputController.InputState.ENDED || hEvent.m_eState == FyInputController.InputState.CANCELED)
        {
            this.m_Interacting = false;
            this.m_Released.Invoke(this);

            return FyInputController.EventStatus.CANCEL;
        }

        switch(hEvent.m_eState)
        {
            case FyInputController.InputState.BEGAN:
                m_GrabPosition = TargetTransform.position;
                // Example: a target at (0,0,0) with a hit at (0,0,-1) gives an offset of (0,0,1),
                // so a later hit at (2,0,-1) puts the target at (2,0,0).
                m_GrabOffset = m_GrabPosition - hEvent.m_vCollisionPosition;
                m_Interacting = true;
                m_Grabbed.Invoke(this);
                break;
            case FyInputController.InputState.MOVED:
                if (!hEvent.m_bColliding)
                {
                    TargetTransform.position = GetClosestPoint(hEvent);
                }
                else
                {
                    TargetTransform.position = hEvent.m_vCollisionPosition + m_GrabOffset;
                }
                // Measured from the grab position, not the last frame. With the default threshold
                // of 0 any movement accepts, and m_Accepted fires again on each later MOVED event
                // still beyond the threshold.
                if (Vector3.Distance(m_GrabPosition, TargetTransform.position) > m_AcceptThreshold)
                {
                    m_Accepted.Invoke(this);
                    return FyInputController.EventStatus.ACCEPT;
                }
                break;
        }
        return FyInputController.EventStatus.MAINTAIN;
    }
    #endregion

    #region Functionality

    /// <summary>
    /// Sets the collision object to a new object. 
	/// External scripts should use this function, and NOT modify the m_CollisionObject directly,
	/// as the collider needs to be cached.
    /// </summary>
    /// <param name="targetObject"></param>
    public void SetCollisionSurface(GameObject targetObject)
    {
        // Turning the component off and back to its prior state brackets the swap with Unity's
        // OnDisable and OnEnable when it was enabled.
        bool bEnabled = enabled;
        this.enabled = false;
        m_CollisionObject.SetToValue(targetObject);
        m_SurfaceCollider = targetObject.GetComponent<Collider>();
        this.enabled = bEnabled;
    }

    private Vector3 GetClosestPoint(FyInputController.EventData hEvent)
    {
        // Takes the point on the ray at the target's distance from the ray origin: origin (0,0,0),
        // target (0,0,5) and direction (1,0,1) give about (3.54,0,3.54), which is then projected
        // onto the collider.
        Vector3 vRayPoint = hEvent.m_hCameraRay.origin + hEvent.m_hCameraRay.direction.normalized * Vector3.Distance(hEvent.m_hCameraRay.origin, TargetTransform.position);
        return m_SurfaceCollider.ClosestPoint(vRayPoint);
    }

    #endregion
}
