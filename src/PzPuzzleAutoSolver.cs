using UnityEngine;

//
// The puzzle auto solver is an invokable component (IFyInvoke) that can be
// placed anywhere, for instance triggered by a trigger zone in the level.
//

public class PzPuzzleAutoSolver : MonoBehaviour, IFyInvoke
{
    //
    // Force the auto-solve of any active puzzle.
    //
    public void AutoSolve()
    {
        // This solves every puzzle active at the time of the call, not only one near this
        // component.
        PzPuzzleAsset.AutoSolveActivePuzzles();
    }

    //
    // Implements IFyInvoke::OnInvoke.
    // 
    public void OnInvoke(Component hFrom)
    {
        AutoSolve();
    }
}
