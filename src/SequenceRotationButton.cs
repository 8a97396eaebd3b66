/*
 * Enables or disables both direction presses together, and turns a direction flag into one of two
 * events.
 */
using UnityEngine;
public class SequenceRotationButton : MonoBehaviour
{
    public FyInteractionPress m_InteractionClockwise;
    public FyInteractionPress m_InteractionCounterclockwise;

    public FySequence[] m_Sequences;

    public FyEvent PlayerClickedClockwise;
    public FyEvent PlayerClickedCounterclockwise;

    public void SetInput(bool status)
    {
        m_InteractionClockwise.enabled = status;
        m_InteractionCounterclockwise.enabled = status;
    }

    /// <summary>
    /// True raises the clockwise event and false raises the counter-clockwise one.
    /// </summary>
    public void PlayerClickedButton(bool clockwise)
    {
        if (clockwise)
        {
            PlayerClickedClockwise.Invoke();
        }
        else
        {
            PlayerClickedCounterclockwise.Invoke();
        }
    }
}
