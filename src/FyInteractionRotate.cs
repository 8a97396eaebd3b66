/*
 * Turns a target transform about one of its local axes as a pointer drags across its collider,
 * keeping a raw 'linear' value and a notch-shaped value that actually drives the transform.
 * OnInput captures the grab on BEGAN, converts each HELD or MOVED collision point into a planar
 * angle and adds the per-event delta to the linear value under the endcap rules. On release the
 * UpdateValue coroutine keeps the motion going with damped velocity, or springs it into a notch,
 * until it settles. The anchor rotation from Awake is the zero reference for every value.
 */
using UnityEngine;

/// <summary>
/// 
/// Rotates a target object on a single axis, using 2D pointer movement.
/// 
/// </summary>
public class FyInteractionRotate : FyInteraction
{
    /*----------------------------------------------------------------------------------------------------
        Target Information
     *--------------------------------------------------------------------------------------------------*/
    [Header( "Target Information" ), Space]

    [Tooltip( "This transform is necessary to calculate the proper rotation values, and will also be rotated as the user interacts with it." )]
    public FyComponent m_TargetTransform = new FyComponent( typeof( Transform ) );

    [Tooltip("The local axis of the transform in which to rotate the object around.")]
    public FyMath.Axis m_RotationAxis = FyMath.Axis.UP;

    [Tooltip("This enables you to set the starting rotation value manually, in cases where it makes sense to be something other than zero.\n\nNOTE: It does *NOT* rotate the actual transform, it only serves as a reference point for the value itself. For instance, an initial value of 15.0 with endcaps [0.0,90.0], means that, from the transforms editor-defined rotation, it will only be allowed to rotate 15 degrees 'down' and 75 degrees 'up'.")]
    public float m_InitialValue;

    [Tooltip("This determines the calculations that get used when the value reaches the min and max endcap settings.\n\nCLAMP: The value will abruptly stop, not allowing you to go past the endcap at all.\n\nREFLECT: Similar to CLAMP, except if the value has velocity when reaching the endcap, it will 'bounce' off based on the tension scalar.\n\nWRAP: When going beyond an endcap, it will wrap back around to the other without stopping.\n\nSPRING: Allows you to pull outside of the endcaps a bit (or be caried out by velocity), based on the tension and correction amounts.")]
    public FyMath.EndcapBehavior m_EndcapBehavior = FyMath.EndcapBehavior.WRAP;

    [Tooltip("The tension is used in the REFLECT and SPRING endcap behaviors, to determine the amount of reflection or slack which is allowed.\n\nThe correction is used when the value is notched, or is already outside the endcaps, and will pull the value toward the target.")]
    public Vector2 m_EndcapTensionCorrection = new Vector4( 0.8f, 10.0f );

    [Tooltip("The minimum and maximum which the value can reach.")]
    public Vector2 m_Endcaps = new Vector2( -180.0f, 180.0f );

    [Tooltip( "When the object is rotated and released with velocity, this will determine the calculation which is used when slowing the object back down to zero.\n\nLINEAR: A constant deceleration of the velocity.\n\nSCALAR: The velocity will decelerate faster as high speeds and slower at low speeds.\n\nTIMED: The velocity will always go to zero within the specified time, no matter the speed." )]
    public FyMath.DampenBehavior m_VelocityDampeningBehavior = FyMath.DampenBehavior.SCALAR;

    [Tooltip("The amount which is relative to the dampening behavior.")]
    public float m_VelocityDampeningAmount = 1.0f;

    /*----------------------------------------------------------------------------------------------------
        Interaction Properties
     *--------------------------------------------------------------------------------------------------*/
    [Header("Interaction Properties"), Space]

    [Tooltip("This is the amount you will need to adjust the value before it becomes the accepted interaction in the stack of possible interactions that could take control.")]
    public float m_AcceptThreshold;

    [Tooltip("Allows you to create segments within the endcaps. The value will auto-correct to one of the appropriate endpoints of the segements.")]
    public int m_NotchCount;

    [Tooltip("If true, the notch will be set to the value of 'Initial Notch' on Start.")]
    public bool m_SetNotchOnStart;

    [Tooltip("If true, the notch will be set to the value of 'Initial Notch' on Enable.")]
    public bool m_SetNotchOnEnable;

    [Tooltip("Initial notch value. Only used if 'Set Notch On Start' or 'Set Notch On Enable' is true.")]
    public int m_InitialNotch;

    [Tooltip("A custom curve which can be used when dragging the value across the notch segments, if you want to have some 'fake' tension between the steps.")]
    public AnimationCurve m_NotchTransition;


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

    [Tooltip( "The current rotation value being used on the transform, within the endcaps." )]
    public FyFloatAsset m_CurrentValue;

    [Tooltip("The current velocity of rotation that is in affect.")]
    public FyFloatAsset m_CurrentVelocity;

    [Tooltip("The current notch target, if notches are enabled.")]
    public FyIntegerAsset m_CurrentNotch;

    /*----------------------------------------------------------------------------------------------------
        Serialization
     *--------------------------------------------------------------------------------------------------*/
    [Header("Serialization")]
    public FyIntegerAsset m_SavedNotch;



    /// <summary>
    /// Local-space axis for the rotation itself; it stays Vector3.up unless Awake picks FORWARD or
    /// RIGHT.
    /// </summary>
    Vector3 m_RotationAxisVector = Vector3.up;
    /// <summary>
    /// Planar angle at the moment of the grab; the accept threshold is measured from it, not from
    /// the dial value.
    /// </summary>
    float m_fInputInitial;
    /// <summary>
    /// Angle from the previous input event, so each HELD or MOVED event adds only its own delta.
    /// </summary>
    float m_fInputPrevious;
    /// <summary>
    /// Local rotation at Awake; every value, including zero, is applied on top of it, so
    /// m_InitialValue never rotates the transform by itself.
    /// </summary>
    Quaternion m_qAnchorRotation;
    /// <summary>
    /// Rotation axis and zero-angle reference in parent space, captured on each grab by
    /// GetAlignmentAxiis.
    /// </summary>
    Vector3 m_vAnchorRotationAxis;
    Vector3 m_vAnchorFacingAxis;
    /// <summary>
    /// Averages recent per-event angular speeds in degrees per second; its result seeds the release
    /// motion.
    /// </summary>
    FyMath.QueuedAverageFloat m_hVelocityAverage = new FyMath.QueuedAverageFloat();
    /// <summary>
    /// Value before notch shaping, kept so drags accumulate smoothly across notches;
    /// m_fValueNotched is what reaches the transform and the assets.
    /// </summary>
    float m_fValueLinear;
    float m_fValueNotched;
    WaitForEndOfFrame m_iWaitForFrame = new WaitForEndOfFrame();
    /// <summary>
    /// Keeps the Accepted event from firing again on each event while the drag stays past the
    /// threshold.
    /// </summary>
    bool m_CurrentInputAccepted;
    /// <summary>
    /// The running release enumerator, held so the same instance can be passed to StopCoroutine; it
    /// is null once the motion has finished or a grab has interrupted it.
    /// </summary>
    System.Collections.IEnumerator m_UpdateRoutine;



    // ------------------
    protected override void
    Reset()
    {
        base.Reset();
        // Points the target at this object's own transform when the component is added or reset in
        // the editor.
        m_TargetTransform.SetToValue( transform );
    }

    // ------------------
    protected override void
    OnEnable()
    {
        base.OnEnable();

        int nNotch = 0;

        // The initial value is clamped into the endcaps first, e.g. 200 with endcaps [-180,180]
        // becomes 180, and then shaped by the notch transition.
        m_fValueLinear = m_fValueNotched = Mathf.Clamp( m_InitialValue, m_Endcaps.x, m_Endcaps.y );
        m_fValueNotched = FyMath.NotchTransition( out nNotch, m_fValueLinear, m_Endcaps.x, m_Endcaps.y, m_NotchCount, m_NotchTransition );

        // A saved notch index replaces the one NotchTransition computed, but only for the
        // published notch asset; the values stay derived from the initial value.
        if ( m_SavedNotch != null )
            nNotch = m_SavedNotch.Get();

        if ( m_CurrentValue != null )
            m_CurrentValue.Set( m_fValueNotched, true, this );
        
        if ( m_CurrentVelocity != null )
            m_CurrentVelocity.Set( m_hVelocityAverage.Get(), true, this );

        if ( m_CurrentNotch != null )
            m_CurrentNotch.SetValue( nNotch, true, this );

        // Runs last, so a notch set on enable overwrites the value and notch published above.
        if ( m_SetNotchOnEnable && m_NotchCount > 0 )
            SetInitialNotch();
    }

    // ------------------
    void
    Awake()
    {
        // Captured once, before any input, so the editor-placed rotation is the zero point of the
        // value.
        m_qAnchorRotation = m_TargetTransform.Get<Transform>().localRotation;

        // UP needs no case because the field already defaults to Vector3.up.
        switch ( m_RotationAxis )
        {
            case FyMath.Axis.FORWARD: m_RotationAxisVector = Vector3.forward; break;
            case FyMath.Axis.RIGHT: m_RotationAxisVector = Vector3.right; break;
        }
    }

    // ------------------
    void
    Start()
    {
        // m_NotchCount must be positive here, since SetInitialNotch divides the endcap range by
        // it.
        if ( m_SetNotchOnStart && m_NotchCount > 0 )
            SetInitialNotch();
    }

    // ------------------
    void
    OnValidate()
    {
        // The tension is kept within [0,1], as it scales reflection and slack in the endcap
        // behaviours.
        m_AcceptThreshold = Mathf.Max( 0.0f, m_AcceptThreshold );
        m_EndcapTensionCorrection.x = Mathf.Clamp( m_EndcapTensionCorrection.x, 0.0f, 1.0f );
    }

    // ------------------
    protected override FyInputController.EventStatus
    OnInput( FyInputController.EventData hEvent )
    {
        // Only primary input moves the dial; other categories leave the stack decision unchanged.
        if ( hEvent.m_eCategory != FyInputController.InputCategory.PRIMARY )
            return  FyInputController.EventStatus.MAINTAIN;

        FyInputController.EventStatus eReturnStatus = FyInputController.EventStatus.MAINTAIN;

        // Losing contact counts as a release just like ENDED or CANCELED, so dragging off the
        // collider lets go of the dial.
        if ( hEvent.m_eState == FyInputController.InputState.ENDED
          || hEvent.m_eState == FyInputController.InputState.CANCELED
          || ! hEvent.m_bColliding
        ) {
            m_Interacting = false;
            m_CurrentInputAccepted = false;
            m_Released.Invoke( this );

            // Any release motion still running is stopped first, so only one coroutine writes the
            // value at a time.
            if ( m_UpdateRoutine != null )
                StopCoroutine( m_UpdateRoutine );

            m_UpdateRoutine = UpdateValue();
            StartCoroutine( m_UpdateRoutine );

            // CANCEL is returned for every release, even when the drag had been accepted.
            return FyInputController.EventStatus.CANCEL;
        }

        switch ( hEvent.m_eState )
        {
            case FyInputController.InputState.BEGAN:
            {
                // A grab during the release motion interrupts it; notched dials are snapped so
                // they don't stay between notches, and Stopped is raised here because the
                // coroutine will not reach its own Stopped call.
                if ( m_UpdateRoutine != null )
                {
                    StopCoroutine( m_UpdateRoutine );

                    // If the user interrupts the update process, we need to make sure the object is positioned correctly  at the next notch, not somewhere in between values.
                    if ( m_NotchCount > 0 )
                        UpdateNotchInstantly();

                    // Due to the odd use-case interrupting this - we need to manually 'Stop' it.
                    m_Stopped.Invoke( this );

                    m_UpdateRoutine = null;
                }

                // The axes come from the transform's current orientation and are captured once per
                // drag, so the facing axis stays the fixed zero reference for every angle in that
                // drag.
                GetAlignmentAxiis( m_TargetTransform.Get<Transform>(), m_RotationAxis, ref m_vAnchorRotationAxis, ref m_vAnchorFacingAxis );
            
                // Initial and previous angle both start at the grab point, so the first move
                // reports only its own delta.
                m_fInputInitial = m_fInputPrevious = GetAngleFromCollisionPoint( hEvent.m_vCollisionPosition );
                // Clearing the average drops speeds from the previous drag before the new one
                // samples.
                m_hVelocityAverage.Clear();

                m_Interacting = true;
                m_CurrentInputAccepted = false;
                m_Grabbed.Invoke( this );
            }
            break;

            case FyInputController.InputState.HELD:
            case FyInputController.InputState.MOVED:
            {
                float fInputCurrent = GetAngleFromCollisionPoint( hEvent.m_vCollisionPosition );
                // The delta comes from FyTypes.AngleRelativeTo rather than a raw subtraction of
                // the two signed angles.
                float fInputDelta = FyTypes.AngleRelativeTo( fInputCurrent, m_fInputPrevious );
                // Per-event speed in degrees per second: a 3 degree delta in a 1/60 s frame gives
                // 180.
                m_hVelocityAverage.Apply( fInputDelta / Time.deltaTime );

                m_fInputPrevious = fInputCurrent;

                // The delta is added to the stored value rather than replacing it with the input
                // angle, so grabbing anywhere on the collider continues from the current position.
                m_fValueLinear = m_fValueLinear + fInputDelta;

                // The linear value is rewritten in place under the configured endcap behaviour,
                // such as WRAP or CLAMP at the endcaps.
                FyMath.EndcapKinematic( ref m_fValueLinear, m_fValueLinear, m_Endcaps.x, m_Endcaps.y, m_EndcapBehavior, m_EndcapTensionCorrection.x, m_EndcapTensionCorrection.y );

                int nNotch = 0;
                // Notch shaping uses the real endcaps; the transform and assets get the shaped
                // value while the linear value keeps the raw drag.
                m_fValueNotched = FyMath.NotchTransition( out nNotch, m_fValueLinear, m_Endcaps.x, m_Endcaps.y, m_NotchCount, m_NotchTransition );
            
                UpdateTargetTransform( m_fValueNotched );

                if ( m_CurrentValue != null )
                    m_CurrentValue.Set( m_fValueNotched, true, this );

                if ( m_CurrentVelocity != null )
                    m_CurrentVelocity.Set( m_hVelocityAverage.Get(), true, this );

                if ( m_CurrentNotch != null )
                    m_CurrentNotch.SetValue( nNotch, true, this );

                // Measured from where the drag began: with a threshold of 10, sweeping more than
                // 10 degrees from the grab angle accepts, regardless of endcaps or notches.
                if ( Mathf.Abs( FyTypes.AngleRelativeTo( fInputCurrent, m_fInputInitial ) ) > m_AcceptThreshold )
                {
                    // We need to check this explicit flag because otherwise, due to the nature of how the movement event worked out, could possibly cause this to be invoked every cycle (if Max Stack was similar to this), and that's not very efficient nor intuitive for the consumer.

                    if ( m_CurrentInputAccepted == false )
                        m_Accepted.Invoke( this );

                    eReturnStatus = FyInputController.EventStatus.ACCEPT;

                    m_CurrentInputAccepted = true;
                }
                else
                {
                    // Dropping back under the threshold clears the flag, so crossing it again
                    // raises Accepted again.
                    m_CurrentInputAccepted = false;
                }
            }
            break;
        }

        return  eReturnStatus;
    }

    //              ---              //
    //             internal          //
    //              ---              //


    // ------------------
    void
    SetInitialNotch()
    {
        // A saved notch asset takes precedence over the inspector value and is copied into
        // m_InitialNotch.
        if ( m_SavedNotch != null )
            m_InitialNotch = m_SavedNotch.m_Value;

        // Notch indices run 0..NotchCount inclusive, one per segment boundary.
        m_InitialNotch = Mathf.Clamp( m_InitialNotch, 0, m_NotchCount ); 

        int nNotch = m_InitialNotch;

        // Example: endcaps [-180,180] and 4 notches give 90 degrees per notch, so notch 2 lands on
        // 0 and notch 4 on 180.
        float fUnit = ( ( m_Endcaps.y - m_Endcaps.x ) / m_NotchCount );

        // Linear and notched values are set together so the next drag or release starts exactly on
        // the notch.
        m_fValueLinear = m_fValueNotched = m_Endcaps.x + fUnit * m_InitialNotch;

        if ( m_CurrentValue != null )
            m_CurrentValue.Set( m_fValueNotched, true, this );

        if ( m_CurrentNotch != null )
            m_CurrentNotch.SetValue( nNotch, true, this );

        UpdateTargetTransform( m_fValueNotched );
    }

    // ------------------
    void
    GetAlignmentAxiis( Transform hTransform, FyMath.Axis eRotationAxis, ref Vector3 vRotation, ref Vector3 vFacing )
    {
        // Each case pairs the rotation axis with a perpendicular axis used as the angle zero:
        // right with up, up with forward, forward with right.
        if ( eRotationAxis == FyMath.Axis.RIGHT )
        {
            vRotation = hTransform.right;
            vFacing = hTransform.up;
        }
        else if ( eRotationAxis == FyMath.Axis.UP )
        {
            vRotation = hTransform.up;
            vFacing = hTransform.forward;
        }
        else if ( eRotationAxis == FyMath.Axis.FORWARD )
        {
            vRotation = hTransform.forward;
            vFacing = hTransform.right;
        }

        // Everything needs to be local to the parent
        if ( hTransform.parent != null )
        {
            // Collision points are converted into this same parent space by
            // GetAngleFromCollisionPoint, so both sides of the angle agree.
            Quaternion qParent = Quaternion.Inverse( hTransform.parent.rotation );
            vRotation = qParent * vRotation;
            vFacing = qParent * vFacing;
        }
    }

    // ------------------
    float
    GetAngleFromCollisionPoint( Vector3 vPoint )
    {
        Transform hTransform = m_TargetTransform.Get<Transform>();

        // Point needs to be calculated in local space to the parent transform.
        Vector3 vCursorOffset = hTransform.parent == null ? vPoint :
                                Quaternion.Inverse( hTransform.parent.rotation )
                              * ( vPoint - hTransform.parent.position );

        // Offset of the pointer from the target's pivot, in parent space.
        Vector3 vPlanarPoint = ( vCursorOffset - hTransform.localPosition );
        // Removing the component along the rotation axis projects the offset onto the plane of
        // rotation, so pointer height along the axis does not change the angle.
        Vector3 vPlanarOffset = ( vPlanarPoint - m_vAnchorRotationAxis * Vector3.Dot( m_vAnchorRotationAxis, vPlanarPoint ) ).normalized;

        // The result is signed in [-180,180]: for an UP axis with forward as zero, an offset
        // toward the right gives +90 and toward the left -90.
        return Vector3.SignedAngle( m_vAnchorFacingAxis, vPlanarOffset, m_vAnchorRotationAxis );
    }

    // ------------------
    void
    UpdateTargetTransform( float fRotation )
    {
        Transform hTransform = m_TargetTransform.Get<Transform>();

        Quaternion qNewRotation = Quaternion.AngleAxis( fRotation, m_RotationAxisVector );
        // Rotation is applied after the anchor, so the axis is the transform's own local axis.
        hTransform.localRotation = m_qAnchorRotation * qNewRotation;
    }

    // ------------------
    System.Collections.IEnumerator
    UpdateValue()
    {
        float fVelocity = .0f;
        float fStartingVelocity = .0f;
        // Endcaps and behaviour are copied so PrepareUpdateValue can redirect them to a notch
        // target without changing the inspector settings.
        Vector2 vEndcaps = m_Endcaps;
        FyMath.EndcapBehavior eEndcapBehavior = m_EndcapBehavior;
        PrepareUpdateValue( ref fVelocity, ref fStartingVelocity, ref vEndcaps, ref eEndcapBehavior );

        // One step per frame, waiting for end of frame, until DoFrameValueUpdate reports that the
        // value has settled.
        while ( DoFrameValueUpdate( ref fVelocity, fStartingVelocity, vEndcaps, ref eEndcapBehavior ) )
            yield return m_iWaitForFrame;

        m_Stopped.Invoke( this );
        // Clearing the reference tells the next grab there is no motion left to interrupt.
        m_UpdateRoutine = null;
    }

    // ------------------
    void
    UpdateNotchInstantly()
    {
        // Snaps to the nearest notch of the endcap range, as SetInitialNotch counts them: indices
        // run 0..NotchCount inclusive. Example: endcaps 0..120, 3 notches and linear 70 give
        // notch 2 at 80.
        float fUnit = ( m_Endcaps.y - m_Endcaps.x ) / m_NotchCount;

        int nNotch = Mathf.Clamp( Mathf.RoundToInt( ( m_fValueLinear - m_Endcaps.x ) / fUnit ), 0, m_NotchCount );

        m_fValueLinear = m_fValueNotched = m_Endcaps.x + nNotch * fUnit;
        UpdateTargetTransform( m_fValueNotched );

        if ( m_CurrentValue != null )
            m_CurrentValue.Set( m_fValueNotched, true, this );

        // The snap ends any release motion, so velocity is published as zero.
        if ( m_CurrentVelocity != null )
            m_CurrentVelocity.Set( 0.0f, true, this );

        if ( m_CurrentNotch != null )
            m_CurrentNotch.SetValue( nNotch, true, this );
    }

    // ------------------
    void
    PrepareUpdateValue( ref float fVelocity, ref float fStartingVelocity, ref Vector2 vEndcaps, ref FyMath.EndcapBehavior eEndcapBehavior )
    {
        // Release speed is the averaged drag speed in degrees per second.
        fVelocity = m_hVelocityAverage.Get();

        // At or past an endcap the speed is dropped, so a release there does not carry the value
        // further out.
        bool bIsOutsideEndcaps = ( m_fValueLinear <= m_Endcaps.x || m_fValueLinear >= m_Endcaps.y );

        if ( bIsOutsideEndcaps )
            fVelocity = 0.0f;

        fStartingVelocity = fVelocity;

        vEndcaps = m_Endcaps;

        // Check to see if there is any notches ahead or behind, because if there are, we need to force the 'SPRING' endcap behavior to pull us into a notch. Further increasing our target velocity or spring pull if we have any left over velocity, or if we're actually outside of the endcaps.

        float fTargetLinear = 0.0f;

        // When FyMath.NotchTarget reports a target, the endcaps collapse onto that single point
        // and SPRING with zero velocity pulls the value into it.
        if ( FyMath.NotchTarget( ref fTargetLinear, m_fValueLinear, fVelocity, vEndcaps.x, vEndcaps.y, m_NotchCount ) )
        {
            eEndcapBehavior = FyMath.EndcapBehavior.SPRING;

            vEndcaps.x = vEndcaps.y = fTargetLinear;
            fVelocity = 0.0f;
        }
    }

    // ------------------
    bool
    DoFrameValueUpdate( ref float fVelocity, float fStartingVelocity, Vector2 vEndcaps, ref FyMath.EndcapBehavior eEndcapBehavior )
    {
        // The speed is scaled by a factor from FyMath.VelocityDampen, based on the starting speed,
        // the chosen behaviour and the frame time.
        fVelocity = fVelocity * FyMath.VelocityDampen( fStartingVelocity, fVelocity, m_VelocityDampeningBehavior, m_VelocityDampeningAmount, Time.deltaTime );

        // Endcap handling
        bool bContinueLooping = false;

        // EndcapDynamic updates the linear value and velocity in place under the possibly
        // collapsed endcaps; its return value alone decides whether another frame follows.
        bContinueLooping = bContinueLooping || FyMath.EndcapDynamic( ref m_fValueLinear, ref fVelocity, vEndcaps.x, vEndcaps.y, eEndcapBehavior, m_EndcapTensionCorrection.x, m_EndcapTensionCorrection.y );

        int nCurrentNotch = 0;
        // Notch shaping still uses the real endcaps, not the collapsed ones.
        m_fValueNotched = FyMath.NotchTransition( out nCurrentNotch, m_fValueLinear, m_Endcaps.x, m_Endcaps.y, m_NotchCount, m_NotchTransition );

        if ( m_CurrentValue != null )
            m_CurrentValue.Set( m_fValueNotched, true, this );

        if ( m_CurrentVelocity != null )
            m_CurrentVelocity.Set( fVelocity, true, this );

        if ( m_CurrentNotch != null )
            m_CurrentNotch.SetValue( nCurrentNotch, true, this );

        UpdateTargetTransform( m_fValueNotched );

        return bContinueLooping;
    }
}
