using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// A custom class for making puzzles while using the Puzzle system.
/// </summary>
public class CustomPuzzle : MonoBehaviour
{
    [SerializeField]protected FyEvent m_EventOnSolve;

    protected bool thisPuzzleWasSolved;

    // Use this for initialization
    public virtual void Awake()
    {

    }

    public virtual void OnActivatePuzzle()
    {

    }

    public virtual void OnDeactivatePuzzle()
    {

    }

    public virtual void OnSolvedByPlayer()
    {
        thisPuzzleWasSolved = true;
    }
}
