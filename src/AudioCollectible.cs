/*
 * Audio collectible asset that holds an FMOD event reference and subtitles. Selecting it asks the
 * shared collectible system to play that audio at a transform. The system's end callback is passed
 * on to m_OnPlayBackEnded only when it names this asset.
 */
using UnityEngine;

[CreateAssetMenu(menuName = "Studio Example/Collectibles/Audio Collectible", order = 1020)]
public class AudioCollectible : Collectible
{
	[SerializeField, FMODUnity.EventRef] private string m_AudioEvent = null;
	[SerializeField] FySubtitlesAsset m_SubtitlesAsset = null;

	public FySubtitlesAsset SubtitlesAsset
	{
		get
		{
			return m_SubtitlesAsset;
		}
	}
	public string AudioEvent
	{
		get
		{
			return m_AudioEvent;
		}
	}

	public override void OnSelected(Transform location)
	{
		// World selection passes false; UI selection below passes true.
		m_CollectibleSystem.PlayAudio(this, location, false, OnEndedCallback);
	}

	public override void OnSelectedUI(Transform location)
	{
		m_CollectibleSystem.PlayAudio(this, location, true, OnEndedCallback);
	}

	public override void OnDeselected()
	{
		m_CollectibleSystem.StopAllMedia();
	}

	public bool IsAudioPlaying()
	{
		return m_CollectibleSystem.AudioCollectiblePlayer.IsPlayingAudioCollectible(this);
	}
	/// <summary>
	/// The system reports which collectible ended, so endings of other collectibles are ignored
	/// here.
	/// </summary>
	private void OnEndedCallback(AudioCollectible audioCollectible)
	{
		if (audioCollectible == this && m_OnPlayBackEnded != null)
		{
			m_OnPlayBackEnded();
		}
	}
}
