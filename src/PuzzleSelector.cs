/*
 * Chooses which puzzle is active from a notch count and a crystal-inserted flag, and drives a
 * rotation sound from a speed value. ChangeActivePuzzle is rerun whenever either value changes,
 * whenever any registered evaluation event fires, or when Evaluate is called. While the crystal is
 * inserted, exactly one entry of m_PuzzleActiveBooleans is true; otherwise all are false. Update
 * starts and stops the rotation sound and writes the normalized speed to m_AudioRotationSpeed.
 */
using UnityEngine;

public class PuzzleSelector : MonoBehaviour,
	IFyEventListener
{
	[SerializeField]
	private FyBooleanAsset m_IsCrystalInsertedBoolean;
	[SerializeField]
	private FyIntegerAsset m_NotchCountInteger;
	[SerializeField]
	private FyFloatAsset m_RotationSpeed;
	[SerializeField]
	private FyBooleanAsset[] m_PuzzleActiveBooleans;
	[SerializeField]
	private FyEventAsset[] m_EvaluationEvents;
    [Header("Audio")]
    [SerializeField]
    private FyAudioPlayer m_RotationAudioPlayer;
    [SerializeField]
    private FyFloatAsset m_AudioRotationSpeed;
    [SerializeField]
    private float m_AudioMaxRotationSpeed;

    private void Awake()
    {
        if (m_IsCrystalInsertedBoolean != null)
        {
            m_IsCrystalInsertedBoolean.Register(OnCrystalInsertedStateChanged);
        }

        if (m_NotchCountInteger != null)
        {
            m_NotchCountInteger.Register(OnNotchCountChanged);
        }

        for (int i = 0; i < m_EvaluationEvents.Length; i++)
        {
            m_EvaluationEvents[i].Register(this);
        }
    }

    /// <summary>
    /// Removes each registration made in Awake so the assets stop calling back into a destroyed
    /// component.
    /// </summary>
    private void OnDestroy()
    {
        if (m_IsCrystalInsertedBoolean != null)
        {
            m_IsCrystalInsertedBoolean.Deregister(OnCrystalInsertedStateChanged);
        }

        if (m_NotchCountInteger != null)
        {
            m_NotchCountInteger.Deregister(OnNotchCountChanged);
        }

        for (int i = 0; i < m_EvaluationEvents.Length; i++)
        {
            m_EvaluationEvents[i].Deregister(this);
        }
    }

    private void Update()
    {
        // Any nonzero speed, in either direction, counts as rotating.
        if (Mathf.Abs(m_RotationSpeed.Get()) > 0.0f)
        {
            if (!m_RotationAudioPlayer.IsPlaying)
            {
                m_RotationAudioPlayer.Play();
            }

            // For example, a speed of -3 with a maximum of 6 gives 0.5, and a speed of 9 clamps to
            // 1.
            m_AudioRotationSpeed.Set(Mathf.Clamp01(Mathf.Abs(m_RotationSpeed.Get()) / m_AudioMaxRotationSpeed));
        }
        else
        {
            if (m_RotationAudioPlayer.IsPlaying)
            {
                m_RotationAudioPlayer.Stop();
            }

            // Written only when the value is not already zero, so listeners are not set to zero
            // every frame.
            if (m_AudioRotationSpeed.Get() != 0.0f)
            {
                m_AudioRotationSpeed.Set(0.0f);
            }
        }
    }

    private void OnCrystalInsertedStateChanged(object iNewValue, object iOldValue, Object hChangedBy)
    {
        ChangeActivePuzzle(m_NotchCountInteger.Get(), (bool)iNewValue);
    }

    private void OnNotchCountChanged(object iNewValue, object iOldValue, Object hChangedBy)
    {
        ChangeActivePuzzle((int)iNewValue, m_IsCrystalInsertedBoolean.Get());
    }

    private void ChangeActivePuzzle(int newActivePuzzleId, bool crystalInserted)
    {
        // Out-of-range counts pick the nearest end: with 3 puzzles, a count of 5 becomes 2 and -1
        // becomes 0.
        newActivePuzzleId = Mathf.Clamp(newActivePuzzleId, 0, m_PuzzleActiveBooleans.Length-1);
        for (int j = 0; j < m_PuzzleActiveBooleans.Length; j++)
        {
            // All entries are set on each call, so the previously active puzzle is switched off in
            // the same pass.
            m_PuzzleActiveBooleans[j].SetValue(m_IsCrystalInsertedBoolean.GetValue() && j == newActivePuzzleId);
        }
    }

    public void OnEvent(FyEventAsset eventAsset, Component component)
    {
        ChangeActivePuzzle(m_NotchCountInteger.Get(), m_IsCrystalInsertedBoolean.Get());
    }

    public void Evaluate()
    {
        ChangeActivePuzzle(m_NotchCountInteger.Get(), m_IsCrystalInsertedBoolean.Get());
    }
}
