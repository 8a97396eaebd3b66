/*
 * Forwards a button's press and the end of its sequence to the PuzzleUntangleWires found on this
 * object or a parent, which holds all puzzle state.
 */
using UnityEngine;

public class PuzzleUntangleButton : MonoBehaviour
{
    private PuzzleUntangleWires m_PuzzleManager;
    public GameObject[] m_ConnectionPoints;
    public SphereCollider m_Collider;
    void Awake()
    {
        m_PuzzleManager = transform.GetComponentInParent<PuzzleUntangleWires>();
    }

    public void OnPress ()
    {
        m_PuzzleManager.PlayerPressedButton (this);
    }

    public void SequenceEnded ()
    {
        m_PuzzleManager.SequenceEnded ();
    }
}
