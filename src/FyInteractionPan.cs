/*
 * Turns primary pointer drags into a two-axis value that is limited by per-axis endcaps, can be
 * notched, and keeps moving on its own momentum after release. OnInput saves an anchor when a grab
 * begins. On each later move it measures the total drag since the grab, applies the endcap rules,
 * then notching, and publishes value, velocity and notch to the optional shared assets. On release
 * it starts the UpdateValue coroutine, which moves m_vValueLinear each frame from the averaged
 * velocity until FyMath.EndcapDynamic reports rest on both axes. External writes to m_CurrentValue
 * reseed the value through ValueInitialize.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class FyInteractionPan : FyInteraction
{
    /// <summary>
    /// Determines which axis has been identified as primary.
    /// </summary>
    private enum LockedAxis
    {
        NONE,
        X,
        Y
    }

    [Header("Interaction Properties")]
    [Space]

    [Tooltip("This determines how to calculate the offsets, given the user input.\n\nSCREEN: Offsets will be calculated by determining the 'pixel' movement across the screen.\n\nCOLLISION: Offsets will be relative to the collision point on the interaction colliders.\n\nPROJECTION: Offsets will be determined by the angle difference of the ray emitting outward from the camera.")]
    public FyMath.InputCalculationSpace m_InputCalculationSpace = FyMath.InputCalculationSpace.SCREEN;

    /// <summary>
    /// In SCREEN space each scalar is first divided by the screen size, so a 960 px horizontal drag
    /// on a 1920 px wide screen with x = 360 moves the value by 180.
    /// </summary>
    [Tooltip("The scalars can be used to adjust the 'amount' of input from the calculation behavior above.")]
    public Vector2 m_AxisScalars = Vector2.one;

    /// <summary>
    /// Compared per axis against the absolute drag since the grab, not against the endcapped value;
    /// passing either axis is enough. OnValidate keeps both components at zero or above.
    /// </summary>
    [Tooltip("This is the amount you will need to adjust the value before it becomes the accepted interaction in the stack of possible interactions that could take control.")]
    public Vector2 m_AxisAcceptThreshold = Vector2.zero;

    /// <summary>
    /// The axis with the larger absolute drag at the moment of acceptance wins; a tie goes to Y.
    /// </summary>
    [Tooltip("The interaction will determine which axis has been moved the most and automatically lock onto that one as soon as the threshold is passed.")]
    [FyToggle]
    public bool m_AxisLockToPrimary;

    [Tooltip("Allows you to create segments within the endcaps. The value will auto-correct to one of the appropriate endpoints of the segements.")]
    public Vector2Int m_AxisNotchCount;

    [Tooltip("A custom curve which can be used when dragging the value across the notch segments, if you want to have some 'fake' tension between the steps.")]
    public AnimationCurve m_AxisXNotchTransition;

    [Tooltip("A custom curve which can be used when dragging the value across the notch segments, if you want to have some 'fake' tension between the steps.")]
    public AnimationCurve m_AxisYNotchTransition;

    [Tooltip("This determines the calculations that get used when the value reaches the min and max endcap settings.\n\nCLAMP: The value will abruptly stop, not allowing you to go past the endcap at all.\n\nREFLECT: Similar to CLAMP, except if the value has velocity when reaching the endcap, it will 'bounce' off based on the tension scalar.\n\nWRAP: When going beyond an endcap, it will wrap back around to the other without stopping.\n\nSPRING: Allows you to pull outside of the endcaps a bit (or be caried out by velocity), based on the tension and correction amounts.")]
    public FyMath.EndcapBehavior m_AxisEndcapBehaviorX = FyMath.EndcapBehavior.WRAP;

    [Tooltip("This determines the calculations that get used when the value reaches the min and max endcap settings.\n\nCLAMP: The value will abruptly stop, not allowing you to go past the endcap at all.\n\nREFLECT: Similar to CLAMP, except if the value has velocity when reaching the endcap, it will 'bounce' off based on the tension scalar.\n\nWRAP: When going beyond an endcap, it will wrap back around to the other without stopping.\n\nSPRING: Allows you to pull outside of the endcaps a bit (or be caried out by velocity), based on the tension and correction amounts.")]
    public FyMath.EndcapBehavior m_AxisEndcapBehaviorY = FyMath.EndcapBehavior.SPRING;

    /// <summary>
    /// x and y are the tension and correction for the X axis, z and w for the Y axis. OnValidate
    /// clamps both tension components to 0..1.
    /// </summary>
    [Tooltip("The tension is used in the REFLECT and SPRING endcap behaviors, to determine the amount of reflection or slack which is allowed.\n\nThe correction is used when the value is notched, or is already outside the endcaps, and will pull the value toward the target.")]
    public Vector4 m_AxisEndcapTensionCorrection = new Vector4(0.5f, 8.0f, 0.5f, 8.0f);

    /// <summary>
    /// x and y are the minimum and maximum for the X axis, z and w for the Y axis. If an axis uses
    /// CLAMP with equal minimum and maximum, CalculateAxisDelta drops all input on that axis.
    /// </summary>
    [Tooltip("The minimum and maximum which the value can reach.")]
    public Vector4 m_AxisEndcaps = new Vector4(-180.0f, 180.0f, -75.0f, 75.0f);

    [Tooltip("When the object is rotated and released with velocity, this will determine the calculation which is used when slowing the object back down to zero.\n\nLINEAR: A constant deceleration of the velocity.\n\nSCALAR: The velocity will decelerate faster as high speeds and slower at low speeds.\n\nTIMED: The velocity will always go to zero within the specified time, no matter the speed.")]
    public FyMath.DampenBehavior m_VelocityDampeningBehavior = FyMath.DampenBehavior.SCALAR;

    [Tooltip("The amount which is relative to the dampening behavior.")]
    public float m_VelocityDampeningAmount = 1.0f;

    [Header("Events")]
    [Space]

    [Tooltip("Invoked when the user first grabs the object.")]
    public FyEvent m_Grabbed;

    [Tooltip("Invoked when the user releases the object.")]
    public FyEvent m_Released;

    [Tooltip("Invoked when the object comes to a complete rest (from interolated movement).")]
    public FyEvent m_Stopped;

    [Tooltip("Invoked when the interaction becomes the accepted one in the stack.")]
    public FyEvent m_Accepted;

    [Header("Variables")]
    [Space]

    [Tooltip("The current axis values, within the endcaps.")]
    public FyVector2Asset m_CurrentValue;

    [Tooltip("The current velocity of each axis that is in affect.")]
    public FyVector2Asset m_CurrentVelocity;

    [Tooltip("The current notch targets, if notches are enabled.")]
    public FyVector2IntAsset m_CurrentNotch;

    /// <summary>
    /// Reset to NONE on every grab and set on acceptance. After release, UpdateValue reads it to
    /// give the locked-out axis no momentum.
    /// </summary>
    private LockedAxis m_eLockedAxis = LockedAxis.NONE;
    /// <summary>
    /// Makes m_Accepted fire, and ACCEPT be returned, at most once per grab.
    /// </summary>
    private bool m_bPrimaryAxisAccepted;
    /// <summary>
    /// Deltas are measured from this raw grab-time input, so the value is the anchor plus the total
    /// drag rather than a sum of per-event steps.
    /// </summary>
    private Vector2 m_vInputInitial = Vector2.zero;
    private Vector2 m_vInputPrevious = Vector2.zero;
    /// <summary>
    /// Value at grab time. A new drag continues from wherever momentum left the value.
    /// </summary>
    private Vector2 m_vValueAnchor = Vector2.zero;
    /// <summary>
    /// The value before notching, shared by the drag and momentum paths. Notching never writes back
    /// into it.
    /// </summary>
    private Vector2 m_vValueLinear = Vector2.zero;
    private Vector2 m_vValueNotched = Vector2.zero;
    /// <summary>
    /// Holds velocities in value units per second, because each sample is divided by
    /// Time.deltaTime.
    /// </summary>
    private FyMath.QueuedAverageVector2 m_hVelocityAverage = new FyMath.QueuedAverageVector2();

    private Coroutine m_UpdateRoutine;
    /// <summary>
    /// A single instance is reused for every yield in UpdateValue.
    /// </summary>
    private WaitForEndOfFrame m_iWaitForFrame = new WaitForEndOfFrame();

    protected override void OnEnable()
    {
        base.OnEnable();
        // Republishes the retained value on enable. Velocity is kept, so an external reseed is the
        // only path that clears it.
        ValueInitialize(m_vValueLinear, false);
        if (m_CurrentValue != null)
        {
            m_CurrentValue.Register(OnCurrentValueChanged);
        }
    }

    protected override void OnDisable()
    {
        base.OnDisable();
        // Stopping the coroutine here skips its own m_Stopped call, so the event is raised here
        // instead.
        if (m_UpdateRoutine != null)
        {
            StopCoroutine(m_UpdateRoutine);
            m_Stopped.Invoke(this);
        }
        if (m_CurrentValue != null)
        {
            m_CurrentValue.Deregister(OnCurrentValueChanged);
        }
    }

    private void OnValidate()
    {
        m_AxisAcceptThreshold.x = Mathf.Max(0.0f, m_AxisAcceptThreshold.x);
        m_AxisAcceptThreshold.y = Mathf.Max(0.0f, m_AxisAcceptThreshold.y);
        m_AxisEndcapTensionCorrection.x = Mathf.Clamp(m_AxisEndcapTensionCorrection.x, 0.0f, 1.0f);
        m_AxisEndcapTensionCorrection.z = Mathf.Clamp(m_AxisEndcapTensionCorrection.z, 0.0f, 1.0f);
    }

    private void OnCurrentValueChanged(object iNewValue, object iOldValue, Object hChangedBy)
    {
        // Every Set made by this component passes itself as the changer. Without this check, each
        // publish would loop back and reset the value and velocity.
        if (hChangedBy == this)
        {
            return;
        }

        // An external value is clamped to the endcaps whatever the endcap behavior, and velocity
        // is cleared.
        ValueInitialize((Vector2)iNewValue, true);
    }

    /// <summary>
    /// Aligns every stored position to vValue, so the next drag starts from it. This method neither
    /// publishes to the assets nor clears the velocity average.
    /// </summary>
    public void ForceReset(Vector2 vValue)
    {
        if (m_UpdateRoutine != null)
        {
            StopCoroutine(m_UpdateRoutine);
        }

        m_vValueLinear = vValue;
        m_vValueNotched = vValue;
        m_vInputPrevious = vValue;
        m_vInputInitial = vValue;
        m_vValueAnchor = vValue;
    }

    protected override FyInputController.EventStatus OnInput(FyInputController.EventData hEvent)
    {
        // Only PRIMARY inputs drive the pan. All other categories are left to other interactions.
        if (hEvent.m_eCategory != FyInputController.InputCategory.PRIMARY)
        {
            return FyInputController.EventStatus.MAINTAIN;
        }

        FyInputController.EventStatus eReturnStatus = FyInputController.EventStatus.MAINTAIN;

        // Leaving the colliders counts as a release, the same as ENDED or CANCELED. Momentum
        // starts from the last averaged velocity, and CANCEL hands the input back.
        if (hEvent.m_eState == FyInputController.InputState.ENDED || hEvent.m_eState == FyInputController.InputState.CANCELED || hEvent.m_bColliding == false)
        {
            m_Interacting = false;

            m_Released.Invoke(this);

            m_bPrimaryAxisAccepted = false;

            m_UpdateRoutine = StartCoroutine(UpdateValue());

            return FyInputController.EventStatus.CANCEL;
        }

        if (hEvent.m_eState == FyInputController.InputState.BEGAN)
        {
            // Stops momentum that is still running, so it cannot fight the new drag.
            if (m_UpdateRoutine != null)
            {
                StopCoroutine(m_UpdateRoutine);
            }

            // Both are set to the grab point, so the first move's velocity step is measured from
            // the grab.
            m_vInputInitial = m_vInputPrevious = GetAxisFromEvent(hEvent);
            m_vValueAnchor = m_vValueLinear;

            m_hVelocityAverage.Clear();

            m_Interacting = true;
            m_bPrimaryAxisAccepted = false;
            m_eLockedAxis = LockedAxis.NONE;

            m_Grabbed.Invoke(this);
        }
        else if (hEvent.m_eState == FyInputController.InputState.HELD || hEvent.m_eState == FyInputController.InputState.MOVED)
        {
            Vector2 vInputCurrent = GetAxisFromEvent(hEvent);
            Vector2 vScalars = m_AxisScalars;
            if (m_InputCalculationSpace == FyMath.InputCalculationSpace.SCREEN)
            {
                vScalars.x = m_AxisScalars.x / Screen.width;
                vScalars.y = m_AxisScalars.y / Screen.height;
            }

            // vDelta is the total drag since the grab and sets the position. vVelocity is only the
            // step since the previous event.
            Vector2 vDelta = CalculateAxisDelta(vInputCurrent - m_vInputInitial, vScalars);
            Vector2 vVelocity = CalculateAxisDelta(vInputCurrent - m_vInputPrevious, vScalars);

            m_vInputPrevious = vInputCurrent;
            // For example, a step of 2 units over 0.02 s adds a sample of 100 units per second.
            m_hVelocityAverage.Apply(vVelocity / Time.deltaTime);

            Vector2 vProposedValue = m_vValueAnchor + vDelta;
            // The X axis uses endcaps x and y with tension and correction x and y. The Y axis uses
            // z and w.
            FyMath.EndcapKinematic(ref m_vValueLinear.x, vProposedValue.x, m_AxisEndcaps.x, m_AxisEndcaps.y, m_AxisEndcapBehaviorX, m_AxisEndcapTensionCorrection.x, m_AxisEndcapTensionCorrection.y);
            FyMath.EndcapKinematic(ref m_vValueLinear.y, vProposedValue.y, m_AxisEndcaps.z, m_AxisEndcaps.w, m_AxisEndcapBehaviorY, m_AxisEndcapTensionCorrection.z, m_AxisEndcapTensionCorrection.w);

            float fAbsoluteDeltaX = Mathf.Abs(vDelta.x);
            float fAbsoluteDeltaY = Mathf.Abs(vDelta.y);
            if (!m_bPrimaryAxisAccepted)
            {
                // The comparison is strict, so with zero thresholds any nonzero drag on either
                // axis accepts and no drag does not.
                if (fAbsoluteDeltaX > m_AxisAcceptThreshold.x || fAbsoluteDeltaY > m_AxisAcceptThreshold.y)
                {
                    m_Accepted.Invoke(this);
                    eReturnStatus = FyInputController.EventStatus.ACCEPT;

                    // A drag of (30, 10) at acceptance locks X. A drag of (10, 10) locks Y.
                    m_eLockedAxis = m_AxisLockToPrimary ? (fAbsoluteDeltaX > fAbsoluteDeltaY ? LockedAxis.X : LockedAxis.Y) : LockedAxis.NONE;

                    m_bPrimaryAxisAccepted = true;
                }
            }

            // Before acceptance the lock is NONE, so both axes move freely. After it, the other
            // axis is put back to its anchor on every event.
            if (m_eLockedAxis == LockedAxis.X)
            {
                m_vValueLinear.y = m_vValueAnchor.y;
            }

            if (m_eLockedAxis == LockedAxis.Y)
            {
                m_vValueLinear.x = m_vValueAnchor.x;
            }

            int nCurrentNotchX;
            // The notched value is derived fresh from the linear value every event. Notching
            // therefore never changes the drag itself.
            m_vValueNotched.x = FyMath.NotchTransition(out nCurrentNotchX, m_vValueLinear.x, m_AxisEndcaps.x, m_AxisEndcaps.y, m_AxisNotchCount.x, m_AxisXNotchTransition);

            int nCurrentNotchY;
            m_vValueNotched.y = FyMath.NotchTransition(out nCurrentNotchY, m_vValueLinear.y, m_AxisEndcaps.z, m_AxisEndcaps.w, m_AxisNotchCount.y, m_AxisYNotchTransition);

            if (m_CurrentValue != null)
            {
                m_CurrentValue.Set(m_vValueNotched, true, this);
            }

            if (m_CurrentVelocity != null)
            {
                m_CurrentVelocity.Set(m_hVelocityAverage.Get(), true, this);
            }

            if (m_CurrentNotch != null)
            {
                m_CurrentNotch.Set(new Vector2Int(nCurrentNotchX, nCurrentNotchY), true, this);
            }
        }

        // ACCEPT is returned only on the event that crosses the threshold. Every other move
        // returns MAINTAIN.
        return eReturnStatus;
    }

    /// <summary>
    /// Clamps to the endcaps, recomputes notching, and publishes. The published velocity is the
    /// current average, which is cleared first only when bClearVelocity is set.
    /// </summary>
    private void ValueInitialize(Vector2 vValue, bool bClearVelocity)
    {
        m_vValueLinear.x = m_vValueNotched.x = Mathf.Clamp(vValue.x, m_AxisEndcaps.x, m_AxisEndcaps.y);
        m_vValueLinear.y = m_vValueNotched.x = Mathf.Clamp(vValue.y, m_AxisEndcaps.z, m_AxisEndcaps.w);
        
        int nCurrentNotchX;
        m_vValueNotched.x = FyMath.NotchTransition(out nCurrentNotchX, m_vValueLinear.x, m_AxisEndcaps.x, m_AxisEndcaps.y, m_AxisNotchCount.x, m_AxisXNotchTransition);

        int nCurrentNotchY;
        m_vValueNotched.y = FyMath.NotchTransition(out nCurrentNotchY, m_vValueLinear.y, m_AxisEndcaps.z, m_AxisEndcaps.w, m_AxisNotchCount.y, m_AxisYNotchTransition);

        if (bClearVelocity)
        {
            m_hVelocityAverage.Clear();
        }

        if (m_CurrentValue != null)
        {
            m_CurrentValue.Set(m_vValueNotched, true, this);
        }

        if (m_CurrentVelocity != null)
        {
            m_CurrentVelocity.Set(m_hVelocityAverage.Get(), true, this);
        }

        if (m_CurrentNotch != null)
        {
            m_CurrentNotch.Set(new Vector2Int(nCurrentNotchX, nCurrentNotchY), true, this);
        }
    }

    private Vector2 GetAxisFromEvent(FyInputController.EventData hEvent)
    {
        // PROJECTION gives yaw and pitch angles in degrees. COLLISION gives the local hit point.
        // SCREEN, the default, gives the input position.
        switch (m_InputCalculationSpace)
        {
            case FyMath.InputCalculationSpace.PROJECTION:
                return LocalDirectionAsAngles(hEvent.m_vCameraRayLocal);
            case FyMath.InputCalculationSpace.COLLISION:
                return hEvent.m_vCollisionPositionLocal;
            default:
                return hEvent.m_vInputPosition;
        }
    }

    // Determines direction as angles from relative x and y axis directions
    private Vector2 LocalDirectionAsAngles(Vector3 vLocalDirection)
    {
        // The direction is split into its XZ and YZ projections, and each is normalized on its
        // own.
        Vector3 vHorizontal = vLocalDirection, vVertical = vLocalDirection;

        vHorizontal.y = 0;
        vHorizontal.Normalize();

        vVertical.x = 0;
        vVertical.Normalize();

        Vector2 vAngles = Vector2.zero;
        // asin of the normalized x component is the signed angle from local forward, in -90..90.
        // For example, (1, 0, 1) normalizes to x ≈ 0.707, giving 45°.
        vAngles.x = Mathf.Asin(vHorizontal.x) * Mathf.Rad2Deg;
        vAngles.y = Mathf.Asin(vVertical.y) * Mathf.Rad2Deg;

        return vAngles;
    }

    private Vector2 CalculateAxisDelta(Vector2 vAxisDelta, Vector2 vScalars)
    {
        // With CLAMP and equal minimum and maximum the axis cannot move. A zero scalar then zeroes
        // its drag and velocity, so it also cannot trigger acceptance or axis locking.
        bool bIgnoreX = m_AxisEndcapBehaviorX == FyMath.EndcapBehavior.CLAMP && m_AxisEndcaps.x == m_AxisEndcaps.y;
        bool bIgnoreY = m_AxisEndcapBehaviorY == FyMath.EndcapBehavior.CLAMP && m_AxisEndcaps.z == m_AxisEndcaps.w;

        vAxisDelta.x = vAxisDelta.x * (bIgnoreX ? 0 : vScalars.x);
        vAxisDelta.y = vAxisDelta.y * (bIgnoreY ? 0 : vScalars.y);

        return vAxisDelta;
    }

    private IEnumerator UpdateValue()
    {
        bool bContinueUpdating = true;
        // Local copies, because a notch target switches an axis to SPRING for this run only.
        FyMath.EndcapBehavior eEndcapBehaviorX = m_AxisEndcapBehaviorX;
        FyMath.EndcapBehavior eEndcapBehaviorY = m_AxisEndcapBehaviorY;
        Vector2 vVelocity = m_hVelocityAverage.Get();

        // An axis already outside its endcaps, or excluded by the lock, starts with no momentum.
        if (m_vValueLinear.x < m_AxisEndcaps.x || m_vValueLinear.x > m_AxisEndcaps.y || m_eLockedAxis == LockedAxis.Y)
        {
            vVelocity.x = 0;
        }

        if (m_vValueLinear.y < m_AxisEndcaps.z || m_vValueLinear.y > m_AxisEndcaps.w || m_eLockedAxis == LockedAxis.X)
        {
            vVelocity.y = 0;
        }

        // Kept as the reference magnitude for dampening on every frame.
        Vector2 vStartingVelocity = vVelocity;
        // Local copy, so a notch can collapse an axis's range to a single target without changing
        // the inspector values.
        Vector4 vEndcaps = m_AxisEndcaps;

        float fNotchTarget = 0;
        // When FyMath.NotchTarget reports a target, the axis range collapses to that point and
        // uses SPRING with zero velocity. EndcapDynamic then pulls the value onto the notch using
        // the correction amount.
        if (FyMath.NotchTarget(ref fNotchTarget, m_vValueLinear.x, vVelocity.x, vEndcaps.x, vEndcaps.y, m_AxisNotchCount.x))
        {
            eEndcapBehaviorX = FyMath.EndcapBehavior.SPRING;
            vEndcaps.x = vEndcaps.y = fNotchTarget;
            vVelocity.x = 0;
        }

        if (FyMath.NotchTarget(ref fNotchTarget, m_vValueLinear.y, vVelocity.y, vEndcaps.z, vEndcaps.w, m_AxisNotchCount.y))
        {
            eEndcapBehaviorY = FyMath.EndcapBehavior.SPRING;
            vEndcaps.z = vEndcaps.w = fNotchTarget;
            vVelocity.y = 0;
        }

        // Ends when neither axis reports movement, or when a new grab sets m_Interacting.
        while (bContinueUpdating && !m_Interacting)
        {
            // One dampening factor comes from the magnitudes of the whole vector and scales both
            // axes equally.
            vVelocity *= FyMath.VelocityDampen(vStartingVelocity.magnitude, vVelocity.magnitude, m_VelocityDampeningBehavior, m_VelocityDampeningAmount, Time.deltaTime);

            bContinueUpdating = false;
            // True from either axis keeps the loop running another frame.
            bContinueUpdating |= FyMath.EndcapDynamic(ref m_vValueLinear.x, ref vVelocity.x, vEndcaps.x, vEndcaps.y, eEndcapBehaviorX, m_AxisEndcapTensionCorrection.x, m_AxisEndcapTensionCorrection.y);
            bContinueUpdating |= FyMath.EndcapDynamic(ref m_vValueLinear.y, ref vVelocity.y, vEndcaps.z, vEndcaps.w, eEndcapBehaviorY, m_AxisEndcapTensionCorrection.z, m_AxisEndcapTensionCorrection.w);

            int nCurrentNotchX;
            // Notching uses the inspector endcaps, not the collapsed local range.
            m_vValueNotched.x = FyMath.NotchTransition(out nCurrentNotchX, m_vValueLinear.x, m_AxisEndcaps.x, m_AxisEndcaps.y, m_AxisNotchCount.x, m_AxisXNotchTransition);
            
            int nCurrentNotchY;
            m_vValueNotched.y = FyMath.NotchTransition(out nCurrentNotchY, m_vValueLinear.y, m_AxisEndcaps.z, m_AxisEndcaps.w, m_AxisNotchCount.y, m_AxisYNotchTransition);

            if (m_CurrentValue != null)
            {
                m_CurrentValue.Set(m_vValueNotched, true, this);
            }

            if (m_CurrentVelocity != null)
            {
                // Publishes the dampened local velocity, not the drag-time average.
                m_CurrentVelocity.Set(vVelocity, true, this);
            }

            if (m_CurrentNotch != null)
            {
                m_CurrentNotch.Set(new Vector2Int(nCurrentNotchX, nCurrentNotchY), true, this);
            }

            yield return m_iWaitForFrame;
        }

        m_Stopped.Invoke(this);
        // Cleared so that a later OnDisable does not raise m_Stopped a second time.
        m_UpdateRoutine = null;
    }
}
