/*
 * Drives a maze on a hex grid where a follower moves from hexagon to hexagon, opening the shared
 * border it crosses, and the run is judged when it reaches the end hexagon. Activate registers for
 * the hexagon-selected event and resets borders. A click on a highlighted neighbour starts the
 * follower sequence, and OnFollowerReachedTarget handles arrival by opening borders, following
 * teleports, verifying at the end or reverting. m_IsReverting routes the arrival after a revert's
 * teleport to OnRevertComplete, which reselects the start and highlights the next moves.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class HexagonDoorMazePuzzle : MonoBehaviour, IFyEventListener
{
    [Header("Grid setup")]
    [Tooltip("A collection asset containing all hexagons in the puzzle")]
    public PzHexagonCollection m_HexagonCollection;

    [Tooltip("The hexagon at which the puzzle begins")]
    public DoorMazeHexagon m_StartingHex;
    [Tooltip("The hexagon at which the puzzle ends")]
    public DoorMazeHexagon m_EndHex;
    [Tooltip("The hexagons that are relevant to identifying whether the puzzle has been solved or not")]
    public FyCollection m_SolutionRelevantHexes = new FyCollection(typeof(PzHexagon), false);

    public FySequence m_FollowerSequence;
    public FySequence m_FollowerTeleportSequence;

    [Header("Events")]
    [Tooltip("The event hexagons belonging to this puzzle will call when they are selected")]
    public FyEventAsset m_OnHexSelected;
   
    [Tooltip("Event to invoke when the player has reached the end of the maze but with an incorrect solution")]
    public FyEventAsset m_InvokeOnInvalidSolution;

    public FyBooleanAsset m_CompletionState;

    // internals
    DoorMazeHexagon m_CurrentlySelected;
    /// <summary>
    /// Destination of the current follower move.
    /// </summary>
    DoorMazeHexagon m_CurrentTarget;
    /// <summary>
    /// Indexed by border; an entry is null where there is no neighbour or where the pair's borders
    /// do not allow a move.
    /// </summary>
    DoorMazeHexagon[] m_PossibleTransitions = new DoorMazeHexagon[6];

    bool m_IsReverting;
    bool m_InitialSetup;

    // Use this for initialization
    void Start()
    {
        // Runs once: hides the follower and applies the reverted borders to the border objects.
        if (!m_InitialSetup)
        {
            m_FollowerSequence.transform.parent.gameObject.SetActive(false);

            foreach (DoorMazeHexagon hex in m_HexagonCollection)
            {
                hex.RevertBorders();
            }

            foreach (DoorMazeHexagon hex in m_HexagonCollection)
            {
                hex.UpdateBorders();
            }

            m_InitialSetup = true;
        }
    }

    public void Activate()
    {
        m_OnHexSelected.Register(this);
        m_FollowerSequence.transform.parent.gameObject.SetActive(true);

        m_FollowerSequence.transform.parent.position = m_StartingHex.transform.position;

        foreach (DoorMazeHexagon hex in m_HexagonCollection)
        {
            hex.RevertBorders();
        }

        // Activation involves no teleport, so the revert is finished directly.
        OnRevertComplete();
    }

    public void Deactivate()
    {
        UnhighlightTransitions();
       
        m_FollowerSequence.transform.parent.gameObject.SetActive(false);

        // Deregister for OnSelected state - independent of whether it has been registered or not
        m_OnHexSelected.Deregister(this);
    }

    public void OnEvent(FyEventAsset hAsset, Component hTriggeredBy)
    {
        // Get the source of the selection - if it's the puzzle's OnHexSelected FyEvent and the sender is a
        // DoorMazeHexagon type, call the handling function
        if (ReferenceEquals(hAsset, m_OnHexSelected))
        {
            OnHexagonClicked(hTriggeredBy as DoorMazeHexagon);
        }
    }

    public void Revert()
    {
        foreach (DoorMazeHexagon hex in m_HexagonCollection)
        {
            // Hexagons that still have an active border get their incorrect feedback before the
            // borders are reset.
            if (hex.AnyBordersActive())
            {
                hex.m_OnIncorrect.Invoke(null);
            }
            hex.RevertBorders();
        }

        m_CurrentlySelected.Deselect();

        // The follower teleports back to the start. The revert then finishes in
        // OnFollowerReachedTarget through m_IsReverting.
        TeleportFollower(m_StartingHex);

        if (m_InvokeOnInvalidSolution != null)
        {
            m_InvokeOnInvalidSolution.Invoke(this);
        }

        m_IsReverting = true;
    }

    public void OnRevertComplete()
    {
        foreach (DoorMazeHexagon hex in m_HexagonCollection)
        {
            hex.UpdateBorders();
        }

        m_CurrentlySelected = m_StartingHex;
        m_StartingHex.Select();
        UpdatePossibleTransitions();

        m_IsReverting = false;
    }

    void OnHexagonClicked(DoorMazeHexagon hex)
    {
        // Only the highlighted neighbours of the current hexagon are accepted.
        if (m_PossibleTransitions.Contains(hex))
        {
            OnHexagonSelected(hex);
        }
    }

    void OnHexagonSelected(DoorMazeHexagon hex)
    {
        m_CurrentTarget = hex;

        if (m_CurrentlySelected != null)
        {
            m_CurrentlySelected.Deselect();
        }

        // Entry 1 of the follower sequence receives the destination position before the replay.
        m_FollowerSequence.m_Entries[1].m_TargetValue = hex.transform.position;
        m_FollowerSequence.Replay();

        // Unhighlight all possible transitions
        UnhighlightTransitions();
    }

    public void OnFollowerReachedTarget()
    {
        if (m_IsReverting)
        {
            OnRevertComplete();
            return;
        }

        if (m_CurrentlySelected != null)
        {
            // Opens the border between the hexagon left and the one reached, on each side where
            // toggling is allowed.
            m_CurrentlySelected.OnExitedTo(m_CurrentTarget);
        }

        // A teleport hexagon passes the follower straight on: its destination becomes the target,
        // and the next arrival selects it.
        if (m_CurrentTarget.m_TeleportTo != null)
        {
            m_CurrentTarget = m_CurrentTarget.m_TeleportTo;
            m_CurrentlySelected = null;
            TeleportFollower(m_CurrentTarget);
            return;
        }

        m_CurrentlySelected = m_CurrentTarget;
        m_CurrentlySelected.Select(); 

        if (ReferenceEquals(m_CurrentlySelected, m_EndHex))
        {
            VerifySolution();
            return;
        }

        // If the selected hexagon happens to have no active borders, forcibly revert
        if (!m_CurrentlySelected.AnyBordersActive())
        {
            Revert();
            return;
        }

        UpdatePossibleTransitions();

    }

    void UnhighlightTransitions()
    {
        for (int i = 0; i < m_PossibleTransitions.Length; i++)
        {
            if (m_PossibleTransitions[i] != null)
            {
                // Unhighlight the hexagon
                m_PossibleTransitions[i].Unhighlight();
            }
        }
    }

    /// <summary>
    /// The only place where hexagons are highlighted; OnHexagonSelected clears the previous set
    /// through UnhighlightTransitions before this runs again.
    /// </summary>
    void UpdatePossibleTransitions()
    {
        for (int i = 0; i < 6; i++)
        {
            m_PossibleTransitions[i] = (DoorMazeHexagon)m_HexagonCollection.GetNeighbor(m_CurrentlySelected, (PzHexagon.Border)i);

            if (m_PossibleTransitions[i] != null)
            {
                // Make sure the borders of the currently selected object allow it
                if (!PzHexagon.BorderingHexesShareState(m_CurrentlySelected, m_PossibleTransitions[i], true))
                {
                    m_PossibleTransitions[i] = null;
                }
                else
                {
                    m_PossibleTransitions[i].Highlight();
                }
            }
        }
    }

    void TeleportFollower(DoorMazeHexagon hex)
    {
        // Entry 2 of the teleport sequence receives the destination position.
        m_FollowerTeleportSequence.m_Entries[2].m_TargetValue = hex.transform.position;
        m_FollowerTeleportSequence.Replay();
    }

    void VerifySolution()
    {
        if (IsSolved())
        {
            if (m_CompletionState != null)
                m_CompletionState.Set(true, true, this);
        }
        else
        {
            // A wrong finish records false and sends the follower back to the start through
            // Revert.
            if (m_CompletionState != null)
                m_CompletionState.Set(false, true, this);
            Revert();
        }
    }

    /// <summary>
    /// Solved only when no solution-relevant hexagon still has a toggleable border switched on.
    /// Crossing a border switches it off, so every such border must have been crossed on the way to
    /// the end.
    /// </summary>
    bool IsSolved()
    {
        // Check whether all toggled hexagons have canToggle borders still active, and return accordingly
        for (IEnumerator it = m_SolutionRelevantHexes.GetEnumerator(); it.MoveNext();)
        {
            DoorMazeHexagon hex = (DoorMazeHexagon)it.Current;

            for (int i = 0; i < 6; i++)
            {
                PzHexagon.Border border = (PzHexagon.Border)i;

                if (hex.CanToggleBorder(border))
                {
                    if (hex.GetBorder(border))
                    {
                        return false;
                    }
                }
            }
        }

        return true;
    }

}
