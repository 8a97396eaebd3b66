/*
 * Subscribes to the static puzzle events for this object's lifetime. The snapshot starts when a
 * puzzle activates and it is not already playing. It stops only once the active puzzle count
 * reaches zero, so overlapping puzzles share one running snapshot.
 */
using UnityEngine;

/*
 * A simple puzzle audio system that plays an audio snapshot during puzzle active, and a sound during completion. 
 */
public class GenericPuzzleAudio : MonoBehaviour
{
    public FyAudioPlayer m_PuzzleSnapshot;
    public FyAudioPlayer m_PuzzleSolvedSound;

    private void Awake()
    {
        PzPuzzleAsset.OnAnyPuzzleActivated += OnPuzzleActivated;
        PzPuzzleAsset.OnAnyPuzzleDeactivated += OnPuzzleDeactivated;
        PzPuzzleAsset.OnAnyPuzzleSolved += OnPuzzleCompleted;
    }

    private void OnDestroy()
    {
        PzPuzzleAsset.OnAnyPuzzleActivated -= OnPuzzleActivated;
        PzPuzzleAsset.OnAnyPuzzleDeactivated -= OnPuzzleDeactivated;
        PzPuzzleAsset.OnAnyPuzzleSolved -= OnPuzzleCompleted;
    }

    private void OnPuzzleActivated(PzPuzzleAsset puzzle)
    {
        if (!m_PuzzleSnapshot.IsPlaying && PzPuzzleAsset.ActivePuzzleCount > 0)
        {
            m_PuzzleSnapshot.Play();
        }
    }

    private void OnPuzzleDeactivated(PzPuzzleAsset puzzle)
    {
        if (m_PuzzleSnapshot.IsPlaying && PzPuzzleAsset.ActivePuzzleCount == 0)
        {
            m_PuzzleSnapshot.Stop();
        }
    }

    private void OnPuzzleCompleted(PzPuzzleAsset puzzle)
    {
        // Plays for every solved puzzle, whether or not the snapshot is running.
        m_PuzzleSolvedSound.Play();
    }
}
