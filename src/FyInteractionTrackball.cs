/*
 * Spins a target transform freely in 3D as a pointer drags across its collider, then lets it coast
 * with damped speed after release. On BEGAN, OnInput records the target's local rotation and the
 * pointer offset from its pivot in parent space. Each HELD or MOVED event rotates that recorded
 * rotation by the angle between the grab offset and the current offset, about their cross product.
 * The same events feed averaged axis and speed samples, which the UpdateValue coroutine reads on
 * release to keep turning until the speed dampens to zero or a new grab begins.
 */
using UnityEngine;

/// <summary>
/// 
/// Gives you spherical 3D rotation from 2D movement input.
/// 
/// </summary>
public class FyInteractionTrackball : FyInteraction
{
    /*----------------------------------------------------------------------------------------------------
        Target Information
     *--------------------------------------------------------------------------------------------------*/
    [Header("Target Information"), Space]

    [Tooltip("This transform will be rotated as the user interacts with it.")]
    public FyComponent m_TargetTransform = new FyComponent(typeof(Transform));

    /*----------------------------------------------------------------------------------------------------
        Interaction Properties
     *--------------------------------------------------------------------------------------------------*/
    [Header("Interaction Properties"), Space]

    [Tooltip("The scalar will be multiplied to the input offset, so that you can adjust the sensitivity of user input.")]
    public float m_RotationScalar = 1.0f;

    [Tooltip("When the object is rotated and released with velocity, this will determine the calculation which is used when slowing the object back down to zero.\n\nLINEAR: A constant deceleration of the velocity.\n\nSCALAR: The velocity will decelerate faster as high speeds and slower at low speeds.\n\nTIMED: The velocity will always go to zero within the specified time, no matter the speed.")]
    public FyMath.DampenBehavior m_VelocityDampeningBehavior = FyMath.DampenBehavior.SCALAR;

    [Tooltip("The amount which is relative to the dampening behavior.")]
    public float m_VelocityDampeningAmount = 10.0f;

    [Tooltip("This is the amount you will need to adjust the value before it becomes the accepted interaction in the stack of possible interactions that could take control.")]
    public float m_AcceptThreshold;

    /*----------------------------------------------------------------------------------------------------
        Events
     *--------------------------------------------------------------------------------------------------*/
    [Header("Events"), Space]

    [Tooltip("Invoked when the user first grabs the object.")]
    public FyEvent m_Grabbed;

    [Tooltip("Invoked when the user releases the object.")]
    public FyEvent m_Released;

    [Tooltip("Invoked when the interaction becomes the accepted one in the stack.")]
    public FyEvent m_Accepted;

    [Tooltip("Invoked when the object comes to a complete rest (from interolated movement).")]
    public FyEvent m_Stopped;

    /*----------------------------------------------------------------------------------------------------
        Variables
     *--------------------------------------------------------------------------------------------------*/
    [Header("Variables"), Space]

    [Tooltip("The current facing vector of the target transform.")]
    public FyVector3Asset m_CurrentValue;

    [Tooltip("The current velocity of rotation that is in affect.")]
    public FyFloatAsset m_CurrentVelocity;



    /// <summary>
    /// Local rotation at the grab; every drag rotation is applied to it afresh rather than
    /// accumulated per event.
    /// </summary>
    Quaternion m_qAnchorRotation;
    /// <summary>
    /// Pointer offset from the pivot at the grab, in parent space; the reference for the drag's
    /// axis and angle.
    /// </summary>
    Vector3 m_vAnchorOffset;
    /// <summary>
    /// Offset from the previous event, used for the per-event signed speed.
    /// </summary>
    Vector3 m_vPreviousOffset;
    /// <summary>
    /// Average of recent unit axes divided by frame time; the release spin turns about this
    /// average.
    /// </summary>
    FyMath.QueuedAverageVector3 m_hRotationAxisAverage = new FyMath.QueuedAverageVector3();
    FyMath.QueuedAverageFloat m_hVelocityAverage = new FyMath.QueuedAverageFloat();
    WaitForEndOfFrame m_iWaitForFrame = new WaitForEndOfFrame();
    Coroutine m_UpdateRoutine = null;
    /// <summary>
    /// Limits Accepted to one invocation while the angle stays at or above the threshold.
    /// </summary>
    bool m_bAccepted = false;



    // ------------------
    protected override void
    Reset()
    {
        base.Reset();
        // Targets this object's own transform when the component is added or reset in the editor.
        m_TargetTransform.SetToValue( transform );
    }

    // ------------------
    void
    OnValidate()
    {
        m_AcceptThreshold = Mathf.Max( 0.0f, m_AcceptThreshold );
    }

    // ------------------
    protected override FyInputController.EventStatus
    OnInput( FyInputController.EventData hEvent )
    {
        if ( hEvent.m_eCategory != FyInputController.InputCategory.PRIMARY )
            return  FyInputController.EventStatus.MAINTAIN;

        FyInputController.EventStatus eReturnStatus = FyInputController.EventStatus.MAINTAIN;

        // Losing contact counts as a release just like ENDED or CANCELED.
        if ( hEvent.m_eState == FyInputController.InputState.ENDED
          || hEvent.m_eState == FyInputController.InputState.CANCELED
          || ! hEvent.m_bColliding
        ) {
            m_Interacting = false;
            m_Released.Invoke( this );
            // The release spin starts here; its handle is kept so a later grab can stop it.
            m_UpdateRoutine = StartCoroutine( UpdateValue() );

            return FyInputController.EventStatus.CANCEL;
        }

        switch ( hEvent.m_eState )
        {
            case FyInputController.InputState.BEGAN:
            {
                // A new grab halts any spin still running before the anchor is recaptured.
                if ( m_UpdateRoutine != null )
                    StopCoroutine( m_UpdateRoutine );

                Transform hTransform = m_TargetTransform.Get<Transform>();

                // Offset needs to be in local space to our parent transform.
                Vector3 vCursorOffset = hTransform.parent == null ? hEvent.m_vCollisionPosition :
                                        Quaternion.Inverse( hTransform.parent.rotation )
                                      * ( hEvent.m_vCollisionPosition - hTransform.parent.position );

                // The current rotation, including any leftover spin, becomes the new anchor.
                m_qAnchorRotation = hTransform.localRotation;
                m_vPreviousOffset = m_vAnchorOffset = ( vCursorOffset - hTransform.localPosition );

                // The published value is the target's world-space forward vector.
                if ( m_CurrentValue != null )
                    m_CurrentValue.Set( hTransform.forward, true, this );

                if ( m_CurrentVelocity != null )
                    m_CurrentVelocity.Set( 0.0f, true, this );

                m_hRotationAxisAverage.Clear();
                m_hVelocityAverage.Clear();
                m_bAccepted = false;

                m_Interacting = true;
                m_Grabbed.Invoke( this );
            }
            break;

            case FyInputController.InputState.HELD:
            case FyInputController.InputState.MOVED:
            {
                Transform hTransform = m_TargetTransform.Get<Transform>();

                // Offset needs to be in local space to our parent transform.
                Vector3 vCursorOffset = hTransform.parent == null ? hEvent.m_vCollisionPosition :
                                        Quaternion.Inverse( hTransform.parent.rotation )
                                      * ( hEvent.m_vCollisionPosition - hTransform.parent.position );

                Vector3 vCurrentOffset = ( vCursorOffset - hTransform.localPosition );
                // The axis is perpendicular to both offsets: grab offset (1,0,0) and current
                // offset (0,1,0) give (0,0,1), and with a scalar of 1 a 90 degree turn about it.
                Vector3 vRotationAxis = Vector3.Cross( m_vAnchorOffset, vCurrentOffset );

                Vector3 vUnitLengthAxis = vRotationAxis.normalized;

                // Total angle since the grab, so the rotation follows the pointer without drifting
                // over many events.
                float fRotationAngle = Vector3.Angle( m_vAnchorOffset, vCurrentOffset ) * m_RotationScalar;

                m_hRotationAxisAverage.Apply( vUnitLengthAxis / Time.deltaTime );
                // Speed is the signed angle between the previous and current offsets about the
                // drag axis, scaled and divided by the frame time; 2 degrees in a 1/60 s frame
                // gives 120 degrees per second.
                m_hVelocityAverage.Apply( Vector3.SignedAngle( m_vPreviousOffset, vCurrentOffset, vUnitLengthAxis ) * m_RotationScalar / Time.deltaTime );
                // Left-multiplying applies the turn about a parent-space axis on top of the
                // grab-time rotation.
                hTransform.localRotation = Quaternion.AngleAxis( fRotationAngle, vUnitLengthAxis ) * m_qAnchorRotation;

                m_vPreviousOffset = vCurrentOffset;

                if ( m_CurrentValue != null )
                    m_CurrentValue.Set( hTransform.forward, true, this );

                if ( m_CurrentVelocity != null )
                    m_CurrentVelocity.Set( m_hVelocityAverage.Get(), true, this );

                // 'Accepted' fires once each time the angle reaches the threshold, as in the
                // single-axis rotate interaction.
                if ( fRotationAngle >= m_AcceptThreshold )
                {
                    eReturnStatus = FyInputController.EventStatus.ACCEPT;

                    if ( ! m_bAccepted )
                    {
                        m_bAccepted = true;
                        m_Accepted.Invoke( this );
                    }
                }
                else
                {
                    m_bAccepted = false;
                }
            }
            break;
        }

        return eReturnStatus;
    }

    //              ---              //
    //             internal          //
    //              ---              //


    // ------------------
    System.Collections.IEnumerator
    UpdateValue()
    {
        bool bContinueUpdating = true;
 
        Vector3 vRotationAxis = m_hRotationAxisAverage.Get();
        // Sign and magnitude are split so dampening works on a non-negative speed while the
        // direction of spin is kept.
        float fDirection = Mathf.Sign( m_hVelocityAverage.Get() );
        float fVelocity = Mathf.Abs( m_hVelocityAverage.Get() );
        float fStartingVelocity = fVelocity;

        // The loop also ends as soon as a new grab sets m_Interacting.
        while ( bContinueUpdating && m_Interacting == false )
        {
            fVelocity = fVelocity * FyMath.VelocityDampen( fStartingVelocity, fVelocity, m_VelocityDampeningBehavior, m_VelocityDampeningAmount, Time.deltaTime );

            // The spin stops once dampening brings the speed to zero.
            bContinueUpdating = fVelocity > 0.0f;

            Transform hTransform = m_TargetTransform.Get<Transform>();
            // Each frame turns by speed times frame time about the averaged axis, on top of the
            // current rotation.
            hTransform.localRotation = Quaternion.AngleAxis( fDirection * fVelocity * Time.deltaTime, vRotationAxis ) * hTransform.localRotation;

            if ( m_CurrentValue != null )
                m_CurrentValue.Set( hTransform.forward, true, this );

            if ( m_CurrentVelocity != null )
                m_CurrentVelocity.Set( fDirection * fVelocity, true, this );

            yield return m_iWaitForFrame;
        }
        
        m_Stopped.Invoke( this );
    }
}
