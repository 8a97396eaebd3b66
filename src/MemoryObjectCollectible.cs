/*
 * Pressable object that plays a video collectible, raising an optional transition event first. It
 * resumes ambience audio when the video reports it has ended.
 */
using UnityEngine;

public class MemoryObjectCollectible : BaseObjectCollectible
{
	[Header("Memory Specific")]
	[SerializeField] FyEventAsset m_TriggerTransitionEvent = null;
	[SerializeField] VideoCollectible m_VideoCollectible = null;
	protected override void Awake()
	{
		base.Awake();


		if (m_VideoCollectible != null)
		{
			m_VideoCollectible.m_OnPlayBackEnded += OnVideoEnded;
		}
	}

	private void OnDestroy()
	{
		if (m_VideoCollectible != null)
		{
			m_VideoCollectible.m_OnPlayBackEnded -= OnVideoEnded;
		}
	}

	void OnVideoEnded()
	{
		PlayAmbienceAudio();
	}

	public override void OnPressed()
	{
		if (m_VideoCollectible == null)
		{
			return;
		}

		// Presses while this video plays are ignored, so it cannot restart.
		if (m_VideoCollectible.IsVideoPlaying())
		{
			return;
		}

		base.OnPressed();

		if (m_TriggerTransitionEvent != null)
		{
		m_TriggerTransitionEvent.Invoke(this);
		}
		m_VideoCollectible.OnSelected(transform);
	}
}
