/*
 * Handles one tile's input and visuals for MirroredPattern. Each press is forwarded to the
 * pattern, and the on or off sequence is replayed according to the toggle state it returns.
 * Activate and Deactivate enable or disable pressing.
 */
using UnityEngine;

public class MirroredTile : MonoBehaviour
{
    public MirroredPattern m_PatternPuzzle;

    public FySequence m_TurnOnSequence;
    public FySequence m_TurnOffSequence;
    public FySequence m_RevertSequence;
    public FySequence m_IncorrectSequence;
    public FySequence m_CorrectSequence;

    public FyInteractionPress m_Press;

    public void Activate(bool bHighlight)
    {
        m_Press.enabled = true;

        if (bHighlight)
        {
            Revert(true);
        }
        else
        {
            m_RevertSequence.Replay();
        }
    }

    public void Deactivate()
    {
        m_Press.enabled = false;
    }

    public void OnPressed()
    {
        bool bOn = m_PatternPuzzle.OnTilePressed(this);

        if (bOn)
        {
            m_TurnOnSequence.Replay();
        }
        else
        {
            m_TurnOffSequence.Replay();
        }
    }

    /// <summary>
    /// Plays either the incorrect or the turn-on sequence, then always replays the revert sequence.
    /// </summary>
    public void Revert(bool bCorrect)
    {
        if (!bCorrect)
        {
            m_IncorrectSequence.Replay();
        }
        else
        {
            m_TurnOnSequence.Replay();
        }

        m_RevertSequence.Replay();
    }

    public void Completed()
    {
        m_CorrectSequence.Replay();
    }
}
