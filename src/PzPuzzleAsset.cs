using System;
using System.Collections.Generic;
using UnityEngine;

//
// PzPuzzleAsset defines the main asset driving a puzzle.
//
// A puzzle can either be running or not with a state to determine if a puzzle is completed.
// Events handle activating and deactivating puzzle as well as performing custom actions
// during a puzzle. An auto-solve event can also be triggered to attempt to solve an active
// puzzle. A reset event allows to reset any ongoing puzzle state.
//
// A puzzle can also define a series of hints that are provided, in order, on demand.
//

[CreateAssetMenu(menuName = "Game Tools/Pz Framework/Puzzles/Puzzle Asset", order = 1020)]
public class PzPuzzleAsset : ScriptableObject, IFyEventListener
{
    //
    // Events hit when a puzzle is activated, deactivated, completed, or auto
    // solved. Puzzle completion automatically deactivates the puzzle.
    //
    public static event System.Action<PzPuzzleAsset> OnAnyPuzzleActivated;
    public static event System.Action<PzPuzzleAsset> OnAnyPuzzleDeactivated;
    /// <summary>
    /// On completion, OnAnyPuzzleDeactivated fires before OnAnyPuzzleSolved, but only if the puzzle
    /// was active.
    /// </summary>
    public static event System.Action<PzPuzzleAsset> OnAnyPuzzleSolved;

    //
    // List of active puzzles for auto-solving, etc.
    //
    private static List<PzPuzzleAsset> s_ActivePuzzles = new List<PzPuzzleAsset>();

    //
    // Number of puzzles currently active.
    //
    public static int ActivePuzzleCount => s_ActivePuzzles.Count;

    //
    // Index into the list of active puzzles.
    //
    public static PzPuzzleAsset GetActivePuzzle(int iPuzzle)
    {
        // iPuzzle must be below ActivePuzzleCount. Entries are in activation order and move down
        // as puzzles deactivate.
        return s_ActivePuzzles[iPuzzle];
    }

    //
    // Boolean state defining when a puzzle is active.
    //
    [SerializeField, FyReadOnly]
    private FyBooleanAsset m_ActiveState;
    public FyBooleanAsset ActiveStateAsset => m_ActiveState;

    //
    // Boolean state defining when a puzzle has been completed.
    //
    [SerializeField, FyReadOnly]
    private FyBooleanAsset m_CompletionState;
    public FyBooleanAsset CompletionStateAsset => m_CompletionState;

    //
    // Event dispatched when activating a puzzle.
    // 
    [SerializeField, FyReadOnly]
    private FyEventAsset m_ActivateEvent;
    public FyEventAsset ActivateEventAsset => m_ActivateEvent;

    //
    // Event dispatched when deactivating a puzzle.
    //
    [SerializeField, FyReadOnly]
    private FyEventAsset m_DeactivateEvent;
    public FyEventAsset DeactivateEventAsset => m_DeactivateEvent;

    //
    // Event dispatched when completing a puzzle.
    //
    [SerializeField, FyReadOnly]
    private FyEventAsset m_CompleteEvent;
    public FyEventAsset CompleteEventAsset => m_CompleteEvent;

    //
    // Event dispatched when attempting to auto-solve a puzzle.
    //
    [SerializeField, FyReadOnly]
    private FyEventAsset m_AutoSolveEvent;
    public FyEventAsset AutoSolveEventAsset => m_AutoSolveEvent;

    //
    // Event dispatched when resetting a puzzle.
    //
    [SerializeField, FyReadOnly]
    private FyEventAsset m_ResetEvent;
    public FyEventAsset ResetEventAsset => m_ResetEvent;

    //
    // Returns whether a puzzle has been completed.
    //
    public bool IsCompleted => m_CompletionState.Get();

    //
    // Returns whether a puzzle is active.
    //
    public bool IsActive => m_ActiveState.Get();

    //---

    //
    // First hint for that puzzle if available.
    //
    [SerializeField]
    private FyStringKeyValueAsset m_FirstHintKey;
    public FyStringKeyValueAsset FirstHint => m_FirstHintKey;

    //
    // Second hint for that puzzle if available. So far, second hint is optional.
    //
    [SerializeField]
    private FyStringKeyValueAsset m_SecondHintKey;
    public FyStringKeyValueAsset SecondHint => m_SecondHintKey;

    //---

    [SerializeField, FyReadOnly]
    private string m_GUID = string.Empty;
    public string GUID => m_GUID;

    [ContextMenu("Regenerate GUID")]
    public void RegenerateGUID()
    {
        FyIdentifierHelper.RegenerateGUID(ref m_GUID);
    }

    private void OnValidate()
    {
    }

    //---

    //
    // Register to puzzle events.
    //
    private void OnEnable()
    {
        if (m_DeactivateEvent != null)
        {
            m_DeactivateEvent.Register(this);
        }

        if (m_ActivateEvent != null)
        {
            m_ActivateEvent.Register(this);
        }

        if (m_CompleteEvent != null)
        {
            m_CompleteEvent.Register(this);
        }

        if (m_AutoSolveEvent != null)
        {
            m_AutoSolveEvent.Register(this);
        }

        if (m_ResetEvent != null)
        {
            m_ResetEvent.Register(this);
        }
    }

    //
    // Deregister from puzzle events.
    //
    private void OnDisable()
    {
        if (m_ActivateEvent != null)
        {
            m_ActivateEvent.Deregister(this);
        }

        if (m_DeactivateEvent != null)
        {
            m_DeactivateEvent.Deregister(this);
        }

        if (m_CompleteEvent != null)
        {
            m_CompleteEvent.Deregister(this);
        }

        if (m_AutoSolveEvent != null)
        {
            m_AutoSolveEvent.Deregister(this);
        }

        if (m_ResetEvent != null)
        {
            m_ResetEvent.Deregister(this);
        }
    }

    //
    // Implements IFyEventListener::OnEvent.
    // 
    public void OnEvent(FyEventAsset hAsset, Component hTriggeredBy)
    {
        // The Do* methods run the private step first and then raise the same event, which loops
        // back here. The guards in Activate, Deactivate and Complete turn that echo into a no-op.
        if (object.ReferenceEquals(hAsset, m_ActivateEvent))
        {
            Activate();
        }
        else if (object.ReferenceEquals(hAsset, m_DeactivateEvent))
        {
            Deactivate();
        }
        else if (object.ReferenceEquals(hAsset, m_CompleteEvent))
        {
            Complete();
        }
        else if (object.ReferenceEquals(hAsset, m_AutoSolveEvent))
        {
            AutoSolve();
        }
        else if (object.ReferenceEquals(hAsset, m_ResetEvent))
        {
            ResetPuzzle();
        }
    }

    //
    // Activates the puzzle then raises a generic event handled by PzPuzzle
    // to handle context-sensitive activation events.
    //
    public void DoActivate()
    {
        // These repeat the checks in Activate so the event is not raised when nothing changes.
        if (IsCompleted)
        {
            return;
        }

        if (IsActive)
        {
            return;
        }

        Activate();        
        // The event is raised after the state change, so the echo through OnEvent hits the
        // IsActive guard.
        m_ActivateEvent.Invoke(null);
    }

    //
    // Deactivates the puzzle without completing it and raises the deactivate event.
    //
    public void DoDeactivate()
    {
        if (!IsActive)
        {
            return;
        }

        Deactivate();
        m_DeactivateEvent.Invoke(null);
    }

    //
    // Completes the puzzle and raises the complete event.
    //
    public void DoComplete()
    {
        if (IsCompleted)
        {
            return;
        }

        Complete();
        m_CompleteEvent.Invoke(null);
    }

    //
    // The puzzle is reported to be failed, reset the state of the puzzle.
    //
    public void DoReset()
    {
        ResetPuzzle();
        m_ResetEvent.Invoke(null);
    }

    //
    // AutoSolve will attempt to finish a puzzle when activation fails.
    // Allows for puzzle robustness in case a puzzle cannot recover and
    // forces the player to finish pulling levers or pressing buttons.
    //
    public void DoAutoSolve()
    {
        // Activity is not required. An inactive, unsolved puzzle is completed too, and its
        // Deactivate then returns early.
        if (IsCompleted)
        {
            return;
        }

        AutoSolve();
        m_AutoSolveEvent.Invoke(null);
    }

    //
    // Activates a puzzle.
    // Will not do anything if already completed or active.
    //
    private void Activate()
    {
        if (IsCompleted)
        {
            return;
        }

        if (IsActive)
        {
            return;
        }

        // Adding to the list before setting the state, and in Deactivate removing it after, keeps
        // the puzzle listed during both state callbacks.
        m_CurrentHint = 0;
        s_ActivePuzzles.Add(this);
        m_ActiveState.Set(true, true, this);

        OnAnyPuzzleActivated?.Invoke(this);
    }

    //
    // Deactivate a puzzle. Does not check for puzzle completion.
    // 
    private void Deactivate()
    {
        if (!IsActive)
        {
            return;
        }

        m_CurrentHint = -1;
        m_ActiveState.Set(false, true, this);        
        s_ActivePuzzles.Remove(this);

        OnAnyPuzzleDeactivated?.Invoke(this);
    }

    //
    // Completes a puzzle.
    //
    private void Complete()
    {
        if (IsCompleted)
        {
            return;
        }

        // Completion is set first, so IsCompleted already blocks reactivation while the deactivate
        // callbacks run.
        m_CompletionState.Set(true, true, this);
        Deactivate();

        OnAnyPuzzleSolved?.Invoke(this);
    }

    //
    // Resets the hint progression of a puzzle.
    //
    private void ResetPuzzle()
    {
        // Only the hint counter is reset, to the first hint as on activation. Active and
        // completion states are kept.
        m_CurrentHint = 0;
    }

    //
    // Auto-solving a puzzle completes it.
    //
    private void AutoSolve()
    {
        Complete();
    }

    //---

    //
    // Provide hints, step by step when hitting puzzles with issues.
    //
    private int m_CurrentHint = -1;
    /// <summary>
    /// The counter goes up by one on every call. From 0 (just activated), calls return FirstHint,
    /// then SecondHint (may be null), then null. From -1 (inactive), the first call returns
    /// null.
    /// </summary>
    public FyStringKeyValueAsset GetCurrentHint()
    {
        ++m_CurrentHint;
        if (m_CurrentHint == 1)
        {
            return FirstHint;
        }
        else if (m_CurrentHint == 2)
        {
            return SecondHint;
        }

        return null;
    }

    //
    // When interacting with a puzzle interacts with too many failines, this can be
    // used to automatically solve the active puzzle as a progression mean.
    //
    public static void AutoSolveActivePuzzles()
    {
        // Each DoAutoSolve of an active puzzle removes it from the list. The count is taken
        // beforehand and index 0 is read each time, so the loop walks the list as it shrinks.
        int iActiveCount = s_ActivePuzzles.Count;
        for (int i = 0; i < iActiveCount; ++i)
        {
            s_ActivePuzzles[0].DoAutoSolve();
        }
    }

    //---

    [ContextMenu("Generate Sub-Assets")]
    public void GenerateSubAssets()
    {
        // Only missing sub-assets are created, so existing states and events keep their links.
        if (m_ActiveState == null) { m_ActiveState = CreateInstance<FyBooleanAsset>(); m_ActiveState.RegenerateGUID(); }
        if (m_CompletionState == null) { m_CompletionState = CreateInstance<FyBooleanAsset>(); m_CompletionState.RegenerateGUID(); }
        if (m_ActivateEvent == null) m_ActivateEvent = CreateInstance<FyEventAsset>();
        if (m_DeactivateEvent == null) m_DeactivateEvent = CreateInstance<FyEventAsset>();
        if (m_CompleteEvent == null) m_CompleteEvent = CreateInstance<FyEventAsset>();
        if (m_AutoSolveEvent == null) m_AutoSolveEvent = CreateInstance<FyEventAsset>();
        if (m_ResetEvent == null) m_ResetEvent = CreateInstance<FyEventAsset>();
        CorrectSubAssetNames();

        // Registers to the new events, as loading the asset with its sub-assets does.
        OnDisable();
        OnEnable();
    }

    [ContextMenu("Rename Sub-Assets")]
    public void CorrectSubAssetNames()
    {
        m_ActiveState.name = name + "-Active";
        m_CompletionState.name = name + "-Completed";
        m_ActivateEvent.name = name + "-Activate";
        m_DeactivateEvent.name = name + "-Deactivate";
        m_CompleteEvent.name = name + "-Complete";
        m_AutoSolveEvent.name = name + "-AutoSolve";
        m_ResetEvent.name = name + "-Reset";
    }
}
