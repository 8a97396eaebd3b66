/*
 * Interaction components register a detection object, collision object, behavior, priority, input
 * cap and an OnInput callback with a shared interactable-system asset on enable, and deregister on
 * disable. The system then calls OnInput with per-input event data, and each subclass answers with
 * an EventStatus to maintain, accept, complete, cancel or block. The hold interaction turns time
 * held into counted cycles and progress, and the path interaction drags a transform along a path
 * or path network by following the camera ray. The blocker answers primary input with BLOCK, and
 * the lock-on-event component enables a blocker while any lock holder remains.
 */
using System;
using System.Collections.Generic;
using UnityEngine;


public abstract class FyInteraction : MonoBehaviour
{
    //------------------------------------------------------
    // INSPECTOR VARIABLES

    [FyRequired]
    public FyInteractableSystemAsset m_InteractableSystem;
    [Tooltip("The object which will detect the initial interaction from the user (must contain one or more colliders!)")]
    public FyGameObject m_DetectionObject;
    [Tooltip("The object which will detect all subsequent interactions from the user (must contain one or more colliders!)")]
    public FyGameObject m_CollisionObject;
    [Tooltip("Determines the behavior when the user provides more than one input (ie. multi-touch)\n\nSINGLE: Will cancel any input to interactions further from the camera than this.\n\nEXCLUSIVE: Will cancel any input to any other interaction.\n\nMULTIPLE: This will allow input on other interactions.\n\nSINGLE_WHEN_ACCEPTED: This works like MULTIPLE when input has not yet been accepted on this interaction. When input has been accepted, it works as SINGLE.")]
    public FyInputController.InputBehavior m_InputBehavior;
    [Tooltip("Higher priority interactions will take precedence over lower priority ones, in cases where multiple interactions are possible.\n\nNOTE: You will very rarely need to change this, and should not do it unless you understand the interaction stack.")]
    public int m_InputPriority;
    [Tooltip("The maximum number of inputs per frame that the interaction can receive without being cancelled. Presses would for example use one max input, whereas Pinches would cap at 2")]
    public int m_MaxInputs = 1;

    //------------------------------------------------------
    // PROTECTED VARIABLES

    protected bool m_Interacting;

    //------------------------------------------------------
    // GETTERS / SETTERS

    public bool IsInteracting()
    {
        return m_Interacting;
    }

    //------------------------------------------------------
    // EDITOR

    protected virtual void Reset()
    {
        // Editor defaults: the first asset of the system type found, and this GameObject as both
        // detection and collision object.
        m_InteractableSystem = FyTypes.FindFirstAsset<FyInteractableSystemAsset>();
        m_DetectionObject.SetToValue(gameObject);
        m_CollisionObject.SetToValue(gameObject);
    }

    protected virtual void OnEnable()
    {
        // Registration is keyed by the detection object and this component's hash code, and
        // OnDisable deregisters with the same pair, so the detection object must not change while
        // the component is enabled.
        m_InteractableSystem.Register(m_DetectionObject.Get(), OnInput, m_CollisionObject.Get(), m_InputBehavior, m_InputPriority, GetHashCode(), null, m_MaxInputs);
    }

    protected virtual void OnDisable()
    {
        m_InteractableSystem.Deregister(m_DetectionObject.Get(), GetHashCode());
    }

    //------------------------------------------------------
    // INPUT CALLBACK

    protected abstract FyInputController.EventStatus OnInput(FyInputController.EventData hEvent);
}
public class FyInteractionHold : FyInteraction
{
    //------------------------------------------------------
    // INSPECTOR VARIABLES

    [Header("Interaction Properties")]
    [Space]
    [Tooltip("The amount of time (in seconds) in which is takes to consider this interactions as 'accepted' by the input controller")]
    public float m_AcceptTime = 0.25f;
    [Tooltip("The amount of time (in seconds) it takes for a single hold cycle to go from 0.0 to 1.0 progress")]
    public float m_CycleInterval = 1.0f;
    [Tooltip("The number of cycles to track, which will then fire the 'Triggered' event when this count is reached")]
    public int m_CycleCount = 1;

    [Header("Events")]
    [Space]
    [Tooltip("Invoked when the user first grabs the object.")]
    public FyEvent  m_Grabbed;
    [Tooltip("Invoked when the user releases the object.")]
    public FyEvent  m_Released;
    [Tooltip("Invoked when the interaction becomes the accepted one in the stack.")]
    public FyEvent  m_Accepted;
    [Tooltip("Invoked when the interaction has been completed.")]
    public FyEvent  m_Complete;
    [Tooltip("Invoked when a single cycle is completed")]
    public FyEvent  m_CycleCounted;

    [Header("Variables")]
    [Space]
    [Tooltip("The current amount of cycles (from 'Cycle Count') which have completed successfully, up until the 'Triggered' event occurs")]
    public FyIntegerAsset m_CyclesTracked;
    [Tooltip("The progress (from 0.0 to 1.0) of the current cycle")]
    public FyFloatAsset m_CycleProgress;
    [Tooltip("Will be populated with the world position where the press occurred, whenever the press count is incremented")]
    public FyVector3Asset m_HoldPosition;

    //------------------------------------------------------
    // PRIVATE VARIABLES

    private float m_fStartPressTime;
    /// <summary>
    /// Cycles already reported through m_CycleCounted during the current press.
    /// </summary>
    private int   m_nTrackedCycle;

    //------------------------------------------------------
    // EDITOR

    private void OnValidate()
    {
        // At least one cycle is kept so that completion can be reached.
        m_CycleCount = Math.Max(1, m_CycleCount);
    }

    //------------------------------------------------------
    // INPUT CALLBACK

    protected override FyInputController.EventStatus OnInput(FyInputController.EventData hEvent)
    {
        // Non-primary inputs are ignored but the interaction is kept.
        if (hEvent.m_eCategory != FyInputController.InputCategory.PRIMARY)
            return FyInputController.EventStatus.MAINTAIN;

        // Release, cancellation or the input leaving the collision object all end the hold, fire
        // Released and cancel.
        if (hEvent.m_eState == FyInputController.InputState.ENDED || hEvent.m_eState == FyInputController.InputState.CANCELED || !hEvent.m_bColliding)
        {
            m_Interacting = false;
            m_Released.Invoke(this);
            return FyInputController.EventStatus.CANCEL;
        }

        switch (hEvent.m_eState)
        {
            case FyInputController.InputState.BEGAN:
            {
                m_Interacting = true;
                m_Grabbed.Invoke(this);

                // Later progress is measured as event time minus this start time.
                m_fStartPressTime = hEvent.m_fTime;
                m_nTrackedCycle   = 0;

                if (m_CyclesTracked != null)
                    m_CyclesTracked.Set(m_nTrackedCycle);

                if (m_CycleProgress != null)
                    m_CycleProgress.Set(0.0f);

                break;
            }

            case FyInputController.InputState.HELD:
            case FyInputController.InputState.MOVED:
            {
                // With interval 1.0 and count 3, holding 2.4 s gives progress 0.4 and two cycles;
                // at 3.2 s the count is capped at 3.
                float fTimeProgress            = hEvent.m_fTime - m_fStartPressTime;
                float fCycleProgress           = fTimeProgress % m_CycleInterval;
                int   nCycleCount              = Math.Min((int)(fTimeProgress / m_CycleInterval), m_CycleCount);

                // Once the last cycle is reached, progress is pinned to a full cycle so it reads
                // 1.0 instead of wrapping back toward zero.
                if (nCycleCount >= m_CycleCount)
                    fCycleProgress = m_CycleInterval;

                if (m_CycleProgress != null)
                    m_CycleProgress.Set(fCycleProgress / m_CycleInterval);

                if (m_HoldPosition != null)
                    m_HoldPosition.Set(hEvent.m_vCollisionPosition);

                // If several cycles pass between two events, for example from 0 to 2,
                // m_CycleCounted fires once and the tracked count jumps to 2.
                if (nCycleCount > m_nTrackedCycle)
                {
                    m_CycleCounted.Invoke(this);

                    m_nTrackedCycle = nCycleCount;

                    if (m_CyclesTracked != null)
                        m_CyclesTracked.Set(m_nTrackedCycle);

                    // Completion returns before the accept check, so COMPLETE wins over ACCEPT for
                    // that event.
                    if (nCycleCount == m_CycleCount)
                    {
                        m_Complete.Invoke(this);
                        return FyInputController.EventStatus.COMPLETE;
                    }
                }

                // Every HELD or MOVED event after the accept time (0.25 s by default) returns
                // ACCEPT and invokes m_Accepted again.
                if (fTimeProgress >= m_AcceptTime)
                {
                    m_Accepted.Invoke(this);
                    return FyInputController.EventStatus.ACCEPT;
                }

                break;
            }
        }

        return FyInputController.EventStatus.MAINTAIN;
    }
}
public class FyInteractionBlocker : FyInteraction
{
    //------------------------------------------------------
    // EDITOR

    protected override void Reset()
    {
        base.Reset();

        // MULTIPLE by default, which the base tooltip describes as allowing input on other
        // interactions.
        m_InputBehavior = FyInputController.InputBehavior.MULTIPLE;
    }

    //------------------------------------------------------
    // INPUT CALLBACK

    protected override FyInputController.EventStatus OnInput(FyInputController.EventData hEvent)
    {
        if (hEvent.m_eCategory != FyInputController.InputCategory.PRIMARY)
            return FyInputController.EventStatus.MAINTAIN;

        // Every primary input is answered with BLOCK; other categories are only maintained.
        return FyInputController.EventStatus.BLOCK;
    }
}
/// <summary>
/// Enables a blocker while at least one lock is held, with holders identified by the GameObject of
/// the component that raised the lock or unlock event.
/// </summary>
public class FyInteractionLockOnEvent : MonoBehaviour, IFyEventListener
{
    //--------------------------------------------------------------------
    // INSPECTOR PROPERTIES

    [FyRequired]
    public FyInteractionBlocker m_InteractionBlocker;

    [FyRequired]
    public FyEventAsset m_LockEvent;

    [FyRequired]
    public FyEventAsset m_UnlockEvent;

    //--------------------------------------------------------------------
    // PRIVATE VARIABLES

    private HashSet<GameObject> m_aLockHolders = new HashSet<GameObject>();

    //--------------------------------------------------------------------
    // EDITOR CALLBACKS

    private void OnEnable()
    {
        m_LockEvent.Register(this);
        m_UnlockEvent.Register(this);

        // The holder set survives disabling, so re-enabling restores blocking for locks taken
        // earlier.
        m_InteractionBlocker.enabled = m_aLockHolders.Count > 0;
    }

    private void OnDisable()
    {
        m_LockEvent.Deregister(this);
        m_UnlockEvent.Deregister(this);

        // While disabled this component never leaves the blocker on, even with locks held.
        m_InteractionBlocker.enabled = false;
    }

    public void OnEvent(FyEventAsset hAsset, Component hTriggeredBy)
    {
        // A null trigger gives a null holder, which the set accepts, so anonymous locks and
        // unlocks pair with each other.
        GameObject hHolder = (hTriggeredBy != null) ? hTriggeredBy.gameObject : null;
        // Assets are matched by reference; if one asset is used for both events, the lock branch
        // is taken.
        if (object.ReferenceEquals(hAsset, m_LockEvent))
        {
            // Set semantics: two locks from the same GameObject are released by a single unlock.
            m_aLockHolders.Add(hHolder);
        }
        else if (object.ReferenceEquals(hAsset, m_UnlockEvent))
        {
            // An unlock without a matching lock only warns; removing an absent holder changes
            // nothing.
            if (!m_aLockHolders.Contains(hHolder))
                Debug.LogWarning("Interaction unlock: No lock for component: " + hTriggeredBy);

            m_aLockHolders.Remove(hHolder);
        }

        m_InteractionBlocker.enabled = m_aLockHolders.Count > 0;
    }
}
public class FyInteractionMovePath : FyInteraction
{
    //------------------------------------------------------
    // INSPECTOR VARIABLES

    [Header("Target Information")]
    [Space]
    [Tooltip("This transform will be moved along the path as the user interacts with it.")]
    public FyComponent m_TargetTransform = new FyComponent(typeof(Transform));
    [Tooltip("The path which the transform will start on. This path must exist within the path network, if the path network is used. Otherwise, it can be used by itself as the only path to move along.")]
    public FyComponent m_StartingPath = new FyComponent(typeof(FyPath));
    [Tooltip("The object transform to look toward, if the OBJECT facing method is selected.")]
    public FyComponent m_FacingObject = new FyComponent(typeof(Transform));

    [Header("Interaction Properties")]
    [Space]
    [Tooltip("This is the amount you will need to adjust the value before it becomes the accepted interaction in the stack of possible interactions that could take control.")]
    public float m_AcceptThreshold = 0.0f;
    [Tooltip("The network of paths which we want to contrain movement to. This parameter is not necessary if you only need one path.")]
    public FyPathNetworkAsset m_PathNetwork;
    [Tooltip("The location along the starting path in which the transform will start.")]
    [Range(0.0f, 1.0f)]
    public float m_StartingPathLocation = 0.0f;
    [Tooltip("This will determine how the tranform orients itself while on the path.\n\nNONE: The transform will not rotate, and will only adjust its position along the path.\n\nTANGENT: The transform will always be rotated to face along the tangent line at the current path location.\n\nMOVEMENT: The transform will rotate to face the direction of movement (positive of negative tangent).\n\nOBJECT: The transform will always face toward another object position, specified in another property.")]
    public FyPath.Facing m_FacingMethod = FyPath.Facing.MOVEMENT;

    [Header("Events")]
    [Space]
    [Tooltip("Invoked when the user first grabs the object.")]
    public FyEvent m_Grabbed;
    [Tooltip("Invoked when the user releases the object.")]
    public FyEvent m_Released;
    [Tooltip("Invoked when the interaction becomes the accepted one in the stack.")]
    public FyEvent m_Accepted;

    [Header("Variables")]
    [Space]
    [Tooltip("Stores the current path that the transform is contrained to.")]
    public FyComponentAsset m_CurrentPath;
    [Tooltip("The current path interpolate that the transform is located at.")]
    public FyFloatAsset m_CurrentPathLocation;
    [Tooltip("The current velocity of the transform, as it moves along the path(s).")]
    public FyFloatAsset m_CurrentVelocity;

    //------------------------------------------------------
    // GETTERS / SETTERS

    public FyPath GetCurrentPath()
    {
        return m_hCurrentPath;
    }

    public float GetCurrentPathLocation()
    {
        return m_fCurrentPathLocation;
    }

    //------------------------------------------------------
    // PRIVATE VARIABLES

    private FyPath  m_hCurrentPath;
    private float   m_fCurrentPathLocation;
    /// <summary>
    /// Ensures m_Accepted fires only once per drag; cleared on release.
    /// </summary>
    private bool    m_bAcceptCallbackTriggered  = false;
    /// <summary>
    /// Path point under the target at grab time; acceptance distance is measured from it.
    /// </summary>
    private Vector3 m_vAnchorPosition           = Vector3.zero;
    /// <summary>
    /// Rotation from the raw camera ray to the ray aimed at the anchor at grab time; applying it to
    /// later rays keeps the grab offset so the target does not jump toward the pointer.
    /// </summary>
    private Quaternion m_qRayDirectionOffset    = Quaternion.identity;
    
    /// <summary>
    /// Speed samples are smoothed here, and m_CurrentVelocity receives their average.
    /// </summary>
    private FyMath.QueuedAverageFloat m_hVelocityAverage = new FyMath.QueuedAverageFloat();

    //------------------------------------------------------
    // EDITOR

    protected override void Reset()
    {
        base.Reset();
        m_TargetTransform.SetToValue(transform);
    }

    private void OnValidate()
    {
        m_AcceptThreshold = Mathf.Max(0.0f, m_AcceptThreshold);
    }

    private void Awake()
    {
        m_hCurrentPath              = m_StartingPath.Get<FyPath>();
        m_fCurrentPathLocation      = m_StartingPathLocation;

        if (m_hCurrentPath != null)
        {
            // MOVEMENT needs a direction of motion, which does not exist before any drag, so the
            // initial alignment uses TANGENT instead.
            FyPath.Facing eFacing   = (m_FacingMethod == FyPath.Facing.MOVEMENT) ? FyPath.Facing.TANGENT : m_FacingMethod;
            m_hCurrentPath.AlignTransform(m_TargetTransform.Get<Transform>(), m_fCurrentPathLocation, eFacing, m_FacingObject.Get<Transform>());
        }
        else
            Debug.LogWarningFormat("No starting path specified on interaction: " + FyTypes.GetPath(this));

        // Publishes the start state to the bound variable assets, even when no path is set.
        UpdateVariables();
    }

    //------------------------------------------------------
    // INPUT CALLBACK

    protected override FyInputController.EventStatus OnInput(FyInputController.EventData hEvent)
    {
        if (hEvent.m_eCategory != FyInputController.InputCategory.PRIMARY)
            return FyInputController.EventStatus.MAINTAIN;

        FyInputController.EventStatus eStatus = FyInputController.EventStatus.MAINTAIN;

        // Either a path network or a current path is needed; without both, every input logs an
        // error and cancels.
        bool bHasRequiredComponents = m_PathNetwork != null || m_hCurrentPath != null;

        if (hEvent.m_eState == FyInputController.InputState.ENDED || hEvent.m_eState == FyInputController.InputState.CANCELED || !hEvent.m_bColliding || !bHasRequiredComponents)
        {
            if (!bHasRequiredComponents)
                Debug.LogError("Invalid parameters for path interaction: " + FyTypes.GetPath(this));

            m_Interacting               = false;
            m_bAcceptCallbackTriggered  = false;
            m_Released.Invoke(this);

            UpdateVariables();

            return FyInputController.EventStatus.CANCEL;
        }

        switch (hEvent.m_eState)
        {
            case FyInputController.InputState.BEGAN:
            {
                Transform hTarget               = m_TargetTransform.Get<Transform>();
                m_qRayDirectionOffset           = Quaternion.identity;

                // With a network the grab picks the closest path and location across it; otherwise
                // the location on the single current path is updated through ref.
                if (m_PathNetwork != null)
                    m_PathNetwork.GetPathClosestTo(out m_hCurrentPath, out m_fCurrentPathLocation, hTarget.position);
                else
                    m_hCurrentPath.PointDistanceSquared(ref m_fCurrentPathLocation, hTarget.position);

                m_vAnchorPosition               = m_hCurrentPath.GetPoint(m_fCurrentPathLocation);
                Vector3 vTargetDir              = (m_vAnchorPosition - hEvent.m_hCameraRay.origin).normalized;
                // Example: if the pointer ray points slightly left of the anchor, this rotation
                // turns it onto the anchor, and later rays receive the same turn.
                m_qRayDirectionOffset           = Quaternion.FromToRotation(hEvent.m_hCameraRay.direction, vTargetDir);

                m_hVelocityAverage.Clear();

                m_Interacting                   = true;
                m_Grabbed.Invoke(this);

                UpdateVariables();

                break;
            }

            case FyInputController.InputState.HELD:
            {
                // Holding still feeds zero speed so the averaged velocity falls toward zero.
                m_hVelocityAverage.Apply(0.0f);
                UpdateVariables();
                break;
            }

            case FyInputController.InputState.MOVED:
            {
                Transform hTarget       = m_TargetTransform.Get<Transform>();
                Vector3 vPrevPosition   = hTarget.position;

                Ray hEventRay           = hEvent.m_hCameraRay;
                // The grab offset is applied before the ray is matched against the path.
                hEventRay.direction     = m_qRayDirectionOffset * hEventRay.direction;

                if (m_PathNetwork != null)
                    m_PathNetwork.GetPathClosestTo(out m_hCurrentPath, out m_fCurrentPathLocation, hEventRay);
                else
                    m_hCurrentPath.RayDistanceSquared(ref m_fCurrentPathLocation, hEventRay);

                // Measured before AlignTransform moves the target, so it uses the position from
                // the previous event; with the default threshold 0 the first MOVED event accepts.
                if (Vector3.Distance(m_vAnchorPosition, hTarget.position) >= m_AcceptThreshold)
                {
                    if (!m_bAcceptCallbackTriggered)
                    {
                        m_bAcceptCallbackTriggered = true;
                        m_Accepted.Invoke(this);
                    }

                    // ACCEPT is returned on every MOVED event past the threshold, while m_Accepted
                    // fired only once above.
                    eStatus = FyInputController.EventStatus.ACCEPT;
                }

                m_hCurrentPath.AlignTransform(hTarget, m_fCurrentPathLocation, m_FacingMethod, m_FacingObject.Get<Transform>());

                // Speed in units per second: moving 0.1 units in a 0.02 s frame adds a sample of
                // 5.
                m_hVelocityAverage.Apply(Vector3.Distance(vPrevPosition, hTarget.position) / Time.deltaTime);

                UpdateVariables();

                break;
            }
        }

        return eStatus;
    }

    //------------------------------------------------------
    // HELPERS

    private void UpdateVariables()
    {
        // Each variable asset is optional and skipped when unset.
        if (m_CurrentPath != null)
            m_CurrentPath.Set(m_hCurrentPath, true, this);

        if (m_CurrentPathLocation != null)
            m_CurrentPathLocation.Set(m_fCurrentPathLocation, true, this);

        if (m_CurrentVelocity != null)
            m_CurrentVelocity.Set(m_hVelocityAverage.Get());
    }
}
