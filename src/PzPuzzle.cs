using System;
using UnityEngine;

//
// A PzPuzzle is the base MonoBehaviour to inherit for all puzzle-related features.
// 
// A puzzle manages actions on puzzle asset state changes.
//

public class PzPuzzle : MonoBehaviour, IFyEventListener
{
    //
    // _Header: Puzzle Asset Reference
    //
    [Header("Puzzle Asset Reference")]
    [Space]

    //
    // The puzzle asset this object is associated with.
    //
    public PzPuzzleAsset m_PuzzleAsset;

    //
    // _Header: Puzzle State Modifiers
    //
    [Header("Puzzle State Changes")]
    [Space]

    //
    // Collection of components to invoke on object activation
    //
    public FyCollection m_OnActivate = new FyCollection(typeof(IFyInvoke), false);

    //
    // Colleciton of components to invoke on object deactivation
    //
    [Space]
    public FyCollection m_OnDeactivate = new FyCollection(typeof(IFyInvoke), false);

    //
    // Collection of componente to invoke on object completion
    //
    [Space]
    public FyCollection m_OnCompleted = new FyCollection(typeof(IFyInvoke), false);

    //
    // Collection of components to invoke on puzzle auto solve
    //
    [Space]
    public FyCollection m_OnAutoSolved = new FyCollection(typeof(IFyInvoke), false);

    //
    // Collection of components to invoke on puzzle reset
    //
    [Space]
    public FyCollection m_OnReset = new FyCollection(typeof(IFyInvoke), false);

    //---

    //
    // Register to puzzle events on enable. - Overwritable
    //
    protected virtual void OnEnable()
    {
        // Overrides must call base, or the puzzle asset keeps a listener for a disabled component.
        Register();
    }

    //
    // Deregister from puzzle events on disable. - Overwritable
    //
    protected virtual void OnDisable()
    {
        Deregister();
    }

    //
    // Register to puzzle events
    //
    private void Register()
    {
        // m_PuzzleAsset must be assigned before enable. The state assets use callbacks and the
        // event assets use this OnEvent, so Deregister has to mirror all four.
        m_PuzzleAsset.ActiveStateAsset.Register(OnActiveStateChanged);
        m_PuzzleAsset.CompletionStateAsset.Register(OnCompletionStateChanged);
        m_PuzzleAsset.AutoSolveEventAsset.Register(this);
        m_PuzzleAsset.ResetEventAsset.Register(this);
    }

    //
    // Deregister to puzzle events
    //
    private void Deregister()
    {
        m_PuzzleAsset.ActiveStateAsset.Deregister(OnActiveStateChanged);
        m_PuzzleAsset.CompletionStateAsset.Deregister(OnCompletionStateChanged);
        m_PuzzleAsset.AutoSolveEventAsset.Deregister(this);
        m_PuzzleAsset.ResetEventAsset.Deregister(this);
    }

    //
    // Implements IFyEventListener::OnEvent.
    //
    public void OnEvent(FyEventAsset hAsset, Component hTriggeredBy)
    {
        // One listener receives both events, so the sender is told apart by reference. Any other
        // asset is ignored.
        if (object.ReferenceEquals(hAsset, m_PuzzleAsset.AutoSolveEventAsset))
        {
            OnAutoSolved();
        }
        else if (object.ReferenceEquals(hAsset, m_PuzzleAsset.ResetEventAsset))
        {
            OnReset();
        }
    }

    //
    // Callback when the active state changed.
    //
    private void OnActiveStateChanged(object bNewValue, object bOldValue, UnityEngine.Object changedBy)
    {
        // The cast assumes the state asset reports boxed bools.
        bool bState = (bool)bNewValue;
        if (bState)
        {
            OnActivated();
        }
        else
        {
            // Completing a puzzle sets completion before clearing the active state. m_OnCompleted
            // therefore runs before m_OnDeactivate.
            OnDeactivated();
        }
    }

    //
    // Callback when the completion state changed.
    //
    private void OnCompletionStateChanged(object bNewValue, object bOldValue, UnityEngine.Object changedBy)
    {
        // Only the change to true is handled. Clearing completion invokes nothing.
        bool bState = (bool)bNewValue;
        if (bState)
        {
            OnCompleted();
        }
    }

    //
    // Signal state changes - Overwritable
    //
    protected virtual void OnActivated()
    {
        InvokeCollection(m_OnActivate);
    }

    protected virtual void OnDeactivated()
    {
        InvokeCollection(m_OnDeactivate);
    }

    protected virtual void OnCompleted()
    {
        InvokeCollection(m_OnCompleted);
    }

    protected virtual void OnReset()
    {
        InvokeCollection(m_OnReset);
    }

    protected virtual void OnAutoSolved()
    {
        InvokeCollection(m_OnAutoSolved);
    }

    // 
    // Invoke collection helper
    //
    private void InvokeCollection(FyCollection collection)
    {
        // Each element is cast to IFyInvoke, matching the collection's declared element type.
        foreach (IFyInvoke comp in collection)
        {
            comp.OnInvoke(this);
        }
    }
}
