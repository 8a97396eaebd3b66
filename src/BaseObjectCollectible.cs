/*
 * Shared behaviour for pressable collectible objects. Ambience audio starts in Awake; pressing
 * stops it, plays the activation audio and fires the animator trigger. Subclasses call
 * PlayAmbienceAudio again when their media ends.
 */
using UnityEngine;

public class BaseObjectCollectible : MonoBehaviour
{
	[Header("Animation")]
	[SerializeField] Animator m_Animator = null;
	[SerializeField] string m_PressTriggerName = null;

	[Header("Audio")]
	[SerializeField] FyAudioPlayer m_AmbienceAudio = null;
	[SerializeField] FyAudioPlayer m_ActivationAudio = null;

	protected virtual void Awake()
	{
		PlayAmbienceAudio();
	}

	protected virtual void PlayAmbienceAudio()
	{
		if (m_AmbienceAudio != null)
		{
			m_AmbienceAudio.PlayAt(gameObject);
		}
	}

	protected virtual void StopAmbienceAudio()
	{
		if (m_AmbienceAudio != null)
		{
			m_AmbienceAudio.Stop();
		}
	}

	protected virtual void PlayActivationAudio()
	{
		if (m_ActivationAudio != null)
		{
			m_ActivationAudio.PlayAt(gameObject);
		}
	}

	public virtual void OnPressed()
	{
		StopAmbienceAudio();
		PlayActivationAudio();

		if (m_Animator != null)
		{
			m_Animator.SetTrigger(m_PressTriggerName);
		}
	}
}
