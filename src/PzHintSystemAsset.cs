/*
 * Chooses the hint to show. An override set from outside wins, then the current hint of the first
 * active puzzle, then a random default hint, with a humorous one taking its place on every
 * m_HumorousThreshold-th consecutive default pick.
 */
using UnityEngine;

[CreateAssetMenu(menuName = "Weldalia/System Assets/Hint System")]
public class PzHintSystemAsset : ScriptableObject
{
    [SerializeField]
    private FyStringKeyValueAsset[] m_DefaultHints;
    [SerializeField]
    private FyStringKeyValueAsset[] m_DefaultHumorousHints;
    [SerializeField]
    private int m_HumorousThreshold = 5;

    private FyStringKeyValueAsset m_OverrideHint = null;
    private int m_ConsecutiveNoHints = 0;

    public void SetOverrideHint(FyStringKeyValueAsset hint)
    {
        m_OverrideHint = hint;
    }

    public void ClearOverrideHint()
    {
        m_OverrideHint = null;
    }

    public FyStringKeyValueAsset GetCurrentHint(out bool bIsPuzzleHint)
    {
        if(m_OverrideHint != null)
        {
            bIsPuzzleHint = false;
            m_ConsecutiveNoHints = 0;
            return m_OverrideHint;
        }
        else if(PzPuzzleAsset.ActivePuzzleCount > 0)
        {
            bIsPuzzleHint = true;
            return PzPuzzleAsset.GetActivePuzzle(0).GetCurrentHint();
        }
        
        bIsPuzzleHint = false;
        // With the threshold of 5, calls one to four return default hints, and the fifth returns a
        // humorous one and resets the count. Puzzle hints leave the count unchanged.
        ++m_ConsecutiveNoHints;
        if (m_ConsecutiveNoHints < m_HumorousThreshold)
        {
            var hintindex = Random.Range(0, m_DefaultHints.Length);
            return m_DefaultHints[hintindex];
        }
        else
        {
            m_ConsecutiveNoHints = 0;
            var hintindex = Random.Range(0, m_DefaultHumorousHints.Length);
            return m_DefaultHumorousHints[hintindex];
        }
    }
}
