using UnityEngine;

/// <summary>
/// 
/// Enables a 'button'-like interaction where the user 
/// can trigger the 'Complete' event where none of the 
/// other inputs match the 'Script Stages' of a component.
/// 
/// </summary>

public class FyInteractionPress : FyInteraction
{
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

    [Tooltip("Invoked when the interaction has been completed.")]
    public FyEvent m_Complete;

    [Tooltip("Invoked when a single cycle is completed")]
    public FyEvent m_PressCounted;

    /*----------------------------------------------------------------------------------------------------
        Variables
     *--------------------------------------------------------------------------------------------------*/
    [Header("Variables"), Space]

    [Tooltip("The current amount of consecutive presses (from 'Press Count') that have been tracked successfully, up until the 'Triggered' event occurs")]
    public FyIntegerAsset m_PressesTracked;

    [Tooltip("Will be populated with the world position where the press occurred, whenever the press count is incremented")]
    public FyVector3Asset m_PressPosition;

    /*----------------------------------------------------------------------------------------------------
        Interaction Properties
     *--------------------------------------------------------------------------------------------------*/
    [Header("Interaction Properties"), Space]

    [Tooltip("The number of consecutive presses that need to be detected in order for the 'Triggered' event to get invoked")]
    public uint m_PressCount = 1;

    [Tooltip("The maximum amount of time (in seconds) between the 'Began' and 'Ended' events, to count it as a press")]
    public float m_PressReactionTime = 0.15f;

    [Tooltip("The maximum amount of time (in seconds) that is allowed between consecutive presses")]
    public float m_PressSpanTime = 0.3f;

    [Tooltip("A delay time (in seconds) after a 'Triggered' event is invoked, which can help prevent event spamming for individual press interactions")]
    public float m_TriggerDelay = 1.0f;



    /// <summary>
    /// Time of the last BEGAN; only compared against on ENDED, so a press is measured from
    /// touch-down to release.
    /// </summary>
    float m_fStartPressTime;
    /// <summary>
    /// Time of the last counted press, pushed forward by 'Trigger Delay' after a completion so the
    /// next press looks too far apart and restarts the count.
    /// </summary>
    float m_fLastPressTime;
    int m_nTrackedPresses;



    // ------------------
    void
    OnValidate()
    {
        // A press count of zero could never be matched by the tracked count, which is at least one
        // after any counted press, so 'Complete' would never fire.
        if ( m_PressCount < 1 )
            m_PressCount = 1;
    }

    // ------------------
    protected override FyInputController.EventStatus
    OnInput( FyInputController.EventData hEvent )
    {
        if ( hEvent.m_eCategory != FyInputController.InputCategory.PRIMARY )
            return FyInputController.EventStatus.MAINTAIN;

        // This interaction doesn't logically need 'BEGAN' and 'ENDED' explicit - and depending on the device and collider, a drag motion might trigger an 'ENDED' state quickly due to a the input collission being lost.
        // Instead, we will simply wait as long as there is any sort of input that collides with the interaction collider, until either 'Press Reaction Time' has ellapsed (a press), or 'Press Span Time' has between presses - a loss of input return.

        // NOTE: In the case of XR devices, 'ENDED' ALWAYS gets invoked when the press has completed ( pressing the button down, then upt )
        // so here we just move forward with calculating the press checks - which would allow for the interaction to complete but still be different from XR.

        if ( hEvent.m_eState == FyInputController.InputState.CANCELED || ! hEvent.m_bColliding )
        {
            m_Released.Invoke( this );
            // Any cancel or loss of collision drops the interaction at once, even in the middle of
            // a multi-press sequence; the tracked count is kept until the span check on the next
            // ENDED.
            return FyInputController.EventStatus.CANCEL;
        }

        FyInputController.EventStatus eReturnStatus = FyInputController.EventStatus.MAINTAIN;

        switch ( hEvent.m_eState )
        {
            case FyInputController.InputState.BEGAN:
            {
                // Reset the timer.
                m_fStartPressTime = hEvent.m_fTime;

                m_Interacting = true;

                m_Grabbed.Invoke( this );
            }
            break;

            case FyInputController.InputState.ENDED:
            {
                m_Interacting = false;
                m_Released.Invoke( this );

                // If we've exceeded the maximum amount of time allowed between consecutive press check events, reset the counter.
                if ( ( hEvent.m_fTime - m_fLastPressTime ) > m_PressSpanTime )
                    m_nTrackedPresses = 0;

                // Since we don't know how long this controller has been colliding for as an event, it's doesn't make sense to evaluate the timing of the event over every press cycle - only when it has ended, does the time of collision actually matter.

                float fReactionTime = Mathf.Max( ( Time.deltaTime + 0.01f ), m_PressReactionTime );

                // If this is within the accepted reaction time, consider it a valid press.
                if ( ( hEvent.m_fTime - m_fStartPressTime ) <= fReactionTime )
                {
                    if ( m_PressPosition != null )
                        m_PressPosition.Set( hEvent.m_vCollisionPosition, true, null );

                    m_fLastPressTime = hEvent.m_fTime;
                    m_nTrackedPresses++;

                    if ( m_PressesTracked != null )
                        m_PressesTracked.Set( m_nTrackedPresses, true, null );

                    m_PressCounted.Invoke( this );
                }

                // Check the press count completion requirements.
                if ( m_nTrackedPresses == m_PressCount )
                {
                    m_nTrackedPresses = 0;

                    // Set a cooldown for the next completion to avoid event spamming.
                    m_fLastPressTime += m_TriggerDelay;

                    m_Complete.Invoke( this );
                    eReturnStatus = FyInputController.EventStatus.COMPLETE;
                }

                // If this is the first press (after a possible reset), we *could* assume that the press is potentially going to be a multi-press type interaction - so we could go ahead and tell the interaction system to take control - it's up to the user to decide when and how that works. We can control that here with the 'Accepted' event.
                if ( m_nTrackedPresses == 1 )
                {
                    m_Accepted.Invoke( this );
                    eReturnStatus = FyInputController.EventStatus.ACCEPT;
                }
            }
            break;
        }

        return eReturnStatus;
    }
}
