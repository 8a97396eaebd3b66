/*
 * Scene object that plays an audio collectible when pressed and shows a visualizer during
 * playback. When the collectible reports playback ended, it restarts ambience audio and hides the
 * visualizer.
 */
using UnityEngine;

public class AudioObjectCollectible : BaseObjectCollectible
{
	[Header("Audio Collectible Specific")]
	[SerializeField] GameObject m_AudioVisualizer = null;
	[SerializeField] AudioCollectible m_AudioCollectible = null;

	protected override void Awake()
	{
		base.Awake();

		if (m_AudioCollectible != null)
		{
			m_AudioCollectible.m_OnPlayBackEnded += OnAudioEnded;
		}
	}
	private void OnDestroy()
	{
		if (m_AudioCollectible != null)
		{
			// Pairs with the Awake subscription so the asset's delegate stops calling a destroyed
			// object.
			m_AudioCollectible.m_OnPlayBackEnded -= OnAudioEnded;
		}
	}

	void OnAudioEnded()
	{
		PlayAmbienceAudio();
		m_AudioVisualizer.SetActive(false);
	}

	public override void OnPressed()
	{
		if (m_AudioCollectible == null)
		{
			return;
		}

		// Presses during playback are ignored, so the audio cannot restart mid-play.
		if (m_AudioCollectible.IsAudioPlaying())
		{
			return;
		}

		base.OnPressed();
		m_AudioCollectible.OnSelected(transform);
		m_AudioVisualizer.SetActive(true);
	}
}
