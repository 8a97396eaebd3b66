/*
 * Tracks two primary inputs and turns the change in their separation into a signed offset, raising
 * pinch or zoom events when set thresholds are crossed. A mouse wheel event can raise either one
 * directly. In OnInput, BEGAN stores up to two inputs by id, and the second one fixes the anchor
 * distance. HELD or MOVED updates the moving input and recomputes the scaled offset from the
 * anchor. ENDED or CANCELED lowers the count and stops tracking. m_nUniqueInputs, m_bInitialized
 * and m_bTracking together decide whether a new input is refused and whether moves are processed.
 */
using UnityEngine;

public class FyInteractionPinchZoom : FyInteraction
{
    [Header("Interaction Properties")]
    [Space]

    [Tooltip("This determines how to calculate the offsets, given the user input.\n\nSCREEN: Offsets will be calculated by determining the 'pixel' movement across the screen.\n\nCOLLISION: Offsets will be relative to the collision point on the interaction colliders.\n\nPROJECTION: Offsets will be determined by the angle difference of the ray emitting outward from the camera.")]
    public FyMath.InputCalculationSpace m_InputCalculationSpace = FyMath.InputCalculationSpace.SCREEN;

    /// <summary>
    /// For example, inputs going from 300 px apart to 200 px apart with a scalar of 0.01 give an
    /// offset of -1.
    /// </summary>
    [Tooltip("The scalar will be multiplied to the input offset, so that you can adjust the sensitivity of user input.")]
    public float m_DistanceScalar = 1.0f;

    /// <summary>
    /// Checked as abs(offset) &gt;= threshold on every move, so ACCEPT can be returned many times.
    /// With 0 the first move accepts.
    /// </summary>
    [Tooltip("This is the amount you will need to adjust the value before it becomes the accepted interaction in the stack of possible interactions that could take control.")]
    public float m_AcceptThreshold = 0.0f;

    /// <summary>
    /// A positive value fires once the offset grows to it, and a negative value fires once it
    /// shrinks to it. Zero turns off the gesture check. For the wheel, any nonzero value lets a
    /// downward wheel delta fire it.
    /// </summary>
    [Tooltip("This is the target offset you want to reach in order to trigger a 'pinch' event.")]
    public float m_PinchThreshold = 0.0f;

    /// <summary>
    /// OnValidate keeps this at zero or below, and it fires once the offset falls to it. It is
    /// checked only when the pinch check fails, so a negative pinch threshold closer to zero takes
    /// precedence.
    /// </summary>
    [Tooltip("This is the target offset you want to reach in order to trigger a 'zoom' event.")]
    public float m_ZoomThreshold = 0.0f;

    [Header("Events")]
    [Space]

    [Tooltip("Invoked when the user first grabs the object.")]
    public FyEvent m_Grabbed;

    [Tooltip("Invoked when the user releases the object.")]
    public FyEvent m_Released;

    [Tooltip("Invoked when the interaction becomes the accepted one in the stack.")]
    public FyEvent m_Accepted;

    [Tooltip("The event which gets triggered when the user input reaches the pinch threshold.")]
    public FyEvent m_PinchComplete;

    [Tooltip("The event which gets triggered when the user input reaches the zoom threshold.")]
    public FyEvent m_ZoomComplete;

    [Header("Variables")]
    [Space]

    [Tooltip("Stores the active offset, which you can use to modify other camera or player parameters.")]
    public FyFloatAsset m_CurrentValue;

    /// <summary>
    /// Slot 0 holds the first input to begin and slot 1 the second. The positions are kept in the
    /// same order.
    /// </summary>
    private int[] m_aInputId = new int[2];
    private Vector3[] m_aInputValue = new Vector3[2];
    private int m_nUniqueInputs = 0;
    /// <summary>
    /// Separation at the moment the second input begins. Offsets are measured from it.
    /// </summary>
    private float m_fDistanceAnchor = 0.0f;
    private float m_fDistanceDelta = 0.0f;
    /// <summary>
    /// Set once a pair exists. It blocks every new BEGAN until the count drops back to zero.
    /// </summary>
    private bool m_bInitialized = false;
    /// <summary>
    /// True only while a pair is live. It is cleared on completion or when either input ends.
    /// </summary>
    private bool m_bTracking = false;

    protected override void Reset()
    {
        base.Reset();
        // Sets the base class to handle up to two inputs with the MULTIPLE behavior.
        m_MaxInputs = 2;
        m_InputBehavior = FyInputController.InputBehavior.MULTIPLE;
    }

    private void OnValidate()
    {
        m_ZoomThreshold = Mathf.Min(0.0f, m_ZoomThreshold);
    }

    protected override FyInputController.EventStatus OnInput(FyInputController.EventData hEvent)
    {
        // Checked before the category filter. A downward wheel delta completes a pinch and an
        // upward one completes a zoom. Any other wheel event falls through.
        if (hEvent.m_eState == FyInputController.InputState.BEGAN && hEvent.m_nId == FyInputProviderMouse.ID_WHEEL)
        {
            if (m_PinchThreshold != 0 && hEvent.m_vInputDelta.y < 0)
            {
                m_PinchComplete.Invoke(this);
                return FyInputController.EventStatus.COMPLETE;
            }

            if (m_ZoomThreshold != 0 && hEvent.m_vInputDelta.y > 0)
            {
                m_ZoomComplete.Invoke(this);
                return FyInputController.EventStatus.COMPLETE;
            }
        }

        FyInputController.EventStatus eReturnStatus = FyInputController.EventStatus.MAINTAIN;
        if (hEvent.m_eCategory != FyInputController.InputCategory.PRIMARY)
        {
            return eReturnStatus;
        }

        if (hEvent.m_eState == FyInputController.InputState.BEGAN)
        {
            // Once two inputs are tracked, or a third begins, the new input is refused. While two
            // are tracked it is not counted, and the CANCEL drops it from this interaction, so its
            // end event never reaches here.
            if (m_bInitialized || ++m_nUniqueInputs > 2)
            {
                m_Released.Invoke(this);
                return FyInputController.EventStatus.CANCEL;
            }

            if (m_nUniqueInputs > 0)
            {
                // After the increment the count is 1 or 2, so the input goes into slot 0 or slot
                // 1.
                m_aInputId[m_nUniqueInputs - 1] = hEvent.m_nId;
                m_aInputValue[m_nUniqueInputs - 1] = GetValueFromEvent(hEvent);
            }

            // With only one input down, nothing is measured yet.
            if (m_nUniqueInputs < 2)
            {
                return FyInputController.EventStatus.MAINTAIN;
            }

            // The offset starts at zero and is published, so readers see the gesture begin from 0.
            m_fDistanceAnchor = GetCurrentDistance();
            m_fDistanceDelta = 0;
            m_bInitialized = true;
            m_bTracking = true;

            m_Grabbed.Invoke(this);

            if (m_CurrentValue != null)
            {
                m_CurrentValue.Set(m_fDistanceDelta, true);
            }
        }
        else if (hEvent.m_eState == FyInputController.InputState.HELD || hEvent.m_eState == FyInputController.InputState.MOVED)
        {
            // Moves that come before a pair exists, or after a gesture has completed, are ignored.
            if (!m_bTracking)
            {
                return FyInputController.EventStatus.MAINTAIN;
            }

            if (m_nUniqueInputs != 2)
            {
                m_bInitialized = false;

                m_Released.Invoke(this);
                return FyInputController.EventStatus.CANCEL;
            }

            // Any id that does not match slot 0 is written to slot 1.
            m_aInputValue[(m_aInputId[0] == hEvent.m_nId) ? 0 : 1] = GetValueFromEvent(hEvent);
            // Uses the separation between the two latest stored positions, scaled, minus the
            // anchor.
            m_fDistanceDelta = (GetCurrentDistance() - m_fDistanceAnchor) * m_DistanceScalar;
            if (Mathf.Abs(m_fDistanceDelta) >= m_AcceptThreshold)
            {
                m_Accepted.Invoke(this);
                eReturnStatus = FyInputController.EventStatus.ACCEPT;
            }

            // Pinch fires at or past a positive threshold while spreading, or at or past a
            // negative one while closing.
            if ((m_PinchThreshold > 0 && m_fDistanceDelta >= m_PinchThreshold) || (m_PinchThreshold < 0 && m_fDistanceDelta <= m_PinchThreshold))
            {
                m_Released.Invoke(this);
                m_PinchComplete.Invoke(this);
                eReturnStatus = FyInputController.EventStatus.COMPLETE;
            }
            else if (m_ZoomThreshold < 0 && m_fDistanceDelta <= m_ZoomThreshold)
            {
                m_Released.Invoke(this);
                m_ZoomComplete.Invoke(this);
                eReturnStatus = FyInputController.EventStatus.COMPLETE;
            }

            // A completed gesture ends its tracking; the completing input is dropped by the
            // controller and sends no end event, so it leaves the count here.
            if (eReturnStatus == FyInputController.EventStatus.COMPLETE)
            {
                m_bTracking = false;
                m_nUniqueInputs--;
                m_fDistanceAnchor = m_fDistanceDelta = 0;
            }

            if (m_CurrentValue != null)
            {
                m_CurrentValue.Set(m_fDistanceDelta, true);
            }
        }
        else if (hEvent.m_eState == FyInputController.InputState.ENDED || hEvent.m_eState == FyInputController.InputState.CANCELED)
        {
            // Once the last input ends, a new pair may begin.
            if (--m_nUniqueInputs == 0)
            {
                m_bInitialized = false;
            }

            // Ending either input of a live pair stops the gesture, publishes 0, and returns
            // CANCEL.
            if (m_bTracking)
            {
                m_bTracking = false;
                m_fDistanceAnchor = m_fDistanceDelta = 0;

                m_Released.Invoke(this);

                if (m_CurrentValue != null)
                {
                    m_CurrentValue.Set(0.0f, true);
                }

                return FyInputController.EventStatus.CANCEL;
            }
        }

        return eReturnStatus;
    }

    private Vector3 GetValueFromEvent(FyInputController.EventData hEvent)
    {
        // Returns a Vector3, so PROJECTION keeps the full ray direction for the angle measure.
        switch (m_InputCalculationSpace)
        {
            case FyMath.InputCalculationSpace.PROJECTION:
                return hEvent.m_vCameraRayLocal;
            case FyMath.InputCalculationSpace.COLLISION:
                return hEvent.m_vCollisionPositionLocal;
            default:
                return hEvent.m_vInputPosition;
        }
    }

    private float GetCurrentDistance()
    {
        switch (m_InputCalculationSpace)
        {
            case FyMath.InputCalculationSpace.PROJECTION:
                // In PROJECTION space the separation is the angle in degrees between the two rays,
                // so rays 10° apart measure 10. Other spaces use straight-line distance.
                return Vector3.Angle(m_aInputValue[0], m_aInputValue[1]);
        }

        return Vector3.Distance(m_aInputValue[0], m_aInputValue[1]);
    }
}
