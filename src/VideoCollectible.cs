/*
 * Video collectible asset that holds a video path, an FMOD audio event and subtitles. Selecting it
 * asks the collectible system to play it. The system's end callback is passed on to
 * m_OnPlayBackEnded only when it names this asset.
 */
using UnityEngine;
using UnityEngine.Video;
using FMODUnity;
using FMOD.Studio;

[CreateAssetMenu(menuName = "Studio Example/Collectibles/Video Collectible", order = 1020)]
public class VideoCollectible : Collectible
{
	[SerializeField, FMODUnity.EventRef] private string m_AudioEvent = null;
	[SerializeField] FySubtitlesAsset m_SubtitlesAsset = null;
	[SerializeField] string m_VideoPath = "Videos/";

	public string VideoPath
	{
		get
		{
			return m_VideoPath;
		}
	}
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
		// Unlike AudioCollectible, world selection passes true here and UI selection passes false.
		m_CollectibleSystem.PlayVideo(this, true, OnEndedCallback);
	}

	public override void OnSelectedUI(Transform location)
	{
		m_CollectibleSystem.PlayVideo(this, false, OnEndedCallback);
	}

	public override void OnDeselected()
	{
		m_CollectibleSystem.StopAllMedia();
	}

	public bool IsVideoPlaying()
	{
		// Asks the full-screen player whether this asset is the one playing.
		return m_CollectibleSystem.FullScreenVideoPlayer.IsPlayingVideoCollectible(this);
	}

	private void OnEndedCallback(VideoCollectible videoCollectible)
	{
		if (videoCollectible == this && m_OnPlayBackEnded != null)
		{
			m_OnPlayBackEnded();
		}
	}
}
