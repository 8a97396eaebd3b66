/*
 * Wraps one pressable piece of a rotating puzzle: it keeps a notch counter for the owning puzzle
 * and forwards interaction, rotation, fade and sequence requests to its serialized components. The
 * owning puzzle sets MaxNotches and the starting notch, then advances the notch with IncreaseNotch
 * on each press that affects this piece.
 */
using UnityEngine;

public class CheeseWheelPiece : MonoBehaviour
{
    [SerializeField]
    FyInteractionPress m_InteractionPress;

    [SerializeField]
    FySequence m_RotatorSequence;

    [SerializeField]
    FySequence[] m_PressSequences;

    [SerializeField]
    Transform m_RotatorRoot;

    [SerializeField]
    FresnelAnimator m_FresnelAnimator;

    int m_CurrentNotch;

    int m_MaxNotches;

    public int CurrentNotch
    {
        get
        {
            return m_CurrentNotch;
        }

        set
        {
            m_CurrentNotch = value;
        }
    }

    public int MaxNotches
    {
        get
        {
            return m_MaxNotches;
        }

        set
        {
            m_MaxNotches = value;
        }
    }

    /// <summary>
    /// Counts 0 through MaxNotches inclusive and then wraps; with MaxNotches 2 the notch goes 0, 1,
    /// 2, 0.
    /// </summary>
    public void IncreaseNotch()
    {
        m_CurrentNotch++;

        if (m_CurrentNotch > m_MaxNotches)
        {
            m_CurrentNotch = 0;
        }
    }

    public void EnableInteraction(bool isEnabled)
    {
        m_InteractionPress.enabled = isEnabled;
    }

    public void SetLocalRotation(Quaternion localRotation)
    {
        m_RotatorRoot.localRotation = localRotation;
    }

    /// <summary>
    /// Both fade setters do nothing when no FresnelAnimator is assigned.
    /// </summary>
    public void SetLeafFadedOut()
    {
        if (m_FresnelAnimator != null)
        {
            m_FresnelAnimator.SetFadedOut();
        }
    }

    public void SetLeafFadedIn()
    {
        if (m_FresnelAnimator != null)
        {
            m_FresnelAnimator.SetFadedIn();
        }
    }

    [ContextMenu("Play Rotation Sequences")]
    public void PlayRotationSequence() {
        m_RotatorSequence.Replay();
    }

    /// <summary>
    /// Every press sequence is restarted in the same call, so they play together.
    /// </summary>
    [ContextMenu("Play Press Sequences")]
    public void PlayPressSequences()
    {
        for (int i = 0; i < m_PressSequences.Length; i++)
        {
            m_PressSequences[i].Replay();
        }
    }
}
