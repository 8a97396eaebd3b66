/*
 * Runs a press puzzle over every CheeseWheelPiece below this object, solved when the notches of
 * all pieces sum to zero. Pieces are gathered in Awake and given their notch limit and starting
 * rotation in Start. Each accepted press runs MoveSequenceCO, which advances the other pieces
 * through HandlePressRules and checks for a win after the sequence duration. Subclasses change the
 * layout and the press rule by overriding SetInitialRotations and HandlePressRules.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class CheeseWheelPuzzle : MonoBehaviour
{

    #region Setup
    protected List<CheeseWheelPiece> m_AllPieces;

    [Header("SetUp")]
    [SerializeField]
    protected int[] m_StartingRotations;

    public FyAudioPlayer m_AudioOnPressed;

    public FyEvent m_InvokeOnCompleted;

    bool m_IsMoving;

    bool m_IsSolved;

    #endregion


    #region Timing

    [Header("Timing")]
    [SerializeField]
    protected float m_SequenceDuration = 0.8f;


    [SerializeField]
    protected int m_MaxNotches = 2;

    #endregion


    protected virtual void Awake()
    {
        m_AllPieces = GetComponentsInChildren<CheeseWheelPiece>().ToList();
    }

    void Start()
    {
        for (int i = 0; i < m_AllPieces.Count; i++)
        {
            m_AllPieces[i].MaxNotches = m_MaxNotches;
        }

        SetInitialRotations();
    }

    protected virtual void SetInitialRotations()
    {
        for (int i = 0; i < m_AllPieces.Count; i++)
        {
            // 120 degrees about Y per notch, so the notches 0, 1 and 2 of the default limit cover
            // a full turn.
            m_AllPieces[i].SetLocalRotation(Quaternion.Euler(Vector3.up * 120.0f * m_StartingRotations[i]));
            m_AllPieces[i].CurrentNotch = m_StartingRotations[i];
        }
    }


    #region Logic
    public void CheesePartPressed(int index)
    {
        // Presses are ignored while a move is still playing or once solved.
        if (CheckWin() || m_IsMoving) { return; }

        if (m_AudioOnPressed != null)
        {
            m_AudioOnPressed.Play();
        }

        StartCoroutine(MoveSequenceCO(index));
    }

    void SetAllInput(bool status)
    {
        for (int i = 0; i < m_AllPieces.Count; i++)
        {
            m_AllPieces[i].EnableInteraction(status);
        }
    }

    IEnumerator MoveSequenceCO(int index)
    {
        // Set before the first yield, so a second press in the same frame is already rejected.
        m_IsMoving = true;

        yield return 0;
        m_AllPieces[index].PlayPressSequences();
        
        // Example: with notches 1, 2, 0 and piece 2 pressed, the result is 2, 0, 0, since 2 wraps
        // to 0 with MaxNotches 2.
        for (int i = 0; i < m_AllPieces.Count; i++)
        {
            HandlePressRules(i, index);
        }

        yield return new WaitForSeconds(m_SequenceDuration);
        CheckWin();

        m_IsMoving = false;

    }

    protected virtual void HandlePressRules(int currentIndex, int pressedIndex)
    {
        if (pressedIndex == currentIndex) { return;  }
        m_AllPieces[currentIndex].PlayRotationSequence();

        m_AllPieces[currentIndex].IncreaseNotch();
    }

    bool CheckWin()
    {
        int added = 0;
        for (int i = 0; i < m_AllPieces.Count; i++)
        {
            added += m_AllPieces[i].CurrentNotch;
        }

        // m_IsSolved limits the completion event to a single invocation, even though CheckWin runs
        // again on later presses.
        if (added == 0)
        {
            // Won
            if (!m_IsSolved)
            {
                m_InvokeOnCompleted.Invoke(null);
            }
            m_IsSolved = true;
            
            return true;
        }

        return false;
    }

    #endregion

}
