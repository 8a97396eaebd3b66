using UnityEngine;
using UnityEngine.Video;

/* Sets up a VideoPlayer component according to the given settings. */
public class FyVideoPlayer : MonoBehaviour, IFyInvoke
{
	//
	// PUBLIC ACCESSORS
	//
	
	/* Get the duration of the video. */
	public float Duration
	{
		// Frame count divided by frames per second gives seconds, e.g. 300 frames at 30 fps is 10
		// seconds. This reads the component directly, so it is only valid after
		// InitializeVideoPlayer has run.
		get { return m_hVideoPlayer.frameCount / m_hVideoPlayer.frameRate; }
	}

	/* Get whether the video is currently playing. */
	public bool IsPlaying
	{
		// Returns false instead of reading the component when Awake has not created the player
		// yet.
		get { return m_hVideoPlayer != null ? m_hVideoPlayer.isPlaying : false; }
	}


	//
	// VARS
	//
	
	/* Reference to the video player component of this object (if any). */
	VideoPlayer m_hVideoPlayer;
	
	/* Reference to the video player component's audio source (if any). */
	AudioSource m_hAudioSource;
	
	/* The current index for the next subtitle entry to be displayed. */
	int m_nSubtitleIndex;
	
	/* If TRUE, refresh the subtitles when the video clip has passed the start time again. */
	bool m_bRefreshSubtitles;

	/* If TRUE, the video player is initialized. */
	bool isInitialized;


	//
	// EDITOR INSPECTOR VARS - VIDEO
	//
	
	/* See VideoPlayer.source. */
	[SerializeField] VideoSource m_VideoSource;

	/* Asset path for the file to be played. */
	[SerializeField] VideoClip m_VideoClip;

	/* See VideoPlayer.url. */
	[SerializeField] string m_VideoStreamingAssetPath;
	
	/* See VideoPlayer.renderMode. */
	[SerializeField] VideoRenderMode m_RenderMode = VideoRenderMode.CameraNearPlane;
	
	/* Texture to render to if the mode is set to render to a texture. */
	[SerializeField] RenderTexture m_VideoRenderTexture;

	/* If this is set to true, the render texture is released and recreated on Play. */
	[SerializeField, FyToggle("Yes", "No")] bool m_ClearRenderTexture = true;
	
	/* Camera to render to if the mode is set to render to a camera. */
	[SerializeField] Camera m_FullscreenCamera;
	
	/* The renderer that the properties from this VideoPlayer will be applied to, if any, when the mode is set to render to a material. */
	[SerializeField] Renderer m_VideoRenderer;
	
	/* See VideoPlayer.targetMaterialProperty. */
	[SerializeField] string m_VideoMaterialProperty = "_MainTex";
	
	/* Holds the optional subtitles asset for this video. */
	[SerializeField] FySubtitlesAsset m_Subtitles;


	//
	// EDITOR INSPECTOR VARS - AUDIO
	//

	/* The volume modifier. */
	[SerializeField] float m_VolumeMultiplier = 1.0f;

	/* The volume asset that can be used to control volume in real-time. */
	[SerializeField] FyFloatAsset m_Volume;

	/* See VideoPlayer.audioOutputMode and .SetDirectAudioMute(). */
	[SerializeField] bool m_MuteVideoAssetAudio = false;
	
	/* The optional Audio Asset to be played with this video. */
	[SerializeField] FyAudioAsset m_AudioAsset;
	
	
	//
	// EDITOR INSPECTOR VARS - EVENTS
	//
	
	/* The events triggered by this video player. */
	[Header("Event Triggers")]
	[Space]
	[SerializeField] FyEvent m_OnPrepared;
	[SerializeField] FyEvent m_OnPlayed;
	[SerializeField] FyEvent m_OnSubtitleChanged;
	[SerializeField] FyEvent m_OnStopped;
	[SerializeField] FyEvent m_OnEndReached;
	
	
	
	/* Initializes all VideoPlayer's settings. */
	public void InitializeVideoPlayer()
	{
		// Guards against adding a second VideoPlayer component when this is called again after
		// Awake.
		if (isInitialized)
			return;

		isInitialized = true;
		
		// Set up the player values.
		m_hVideoPlayer = gameObject.AddComponent<VideoPlayer>();
		// Playback starts only through Play, so the subtitle index and refresh flag are always
		// reset first.
		m_hVideoPlayer.playOnAwake = false;
		m_hVideoPlayer.skipOnDrop = true;
		m_hVideoPlayer.timeReference = VideoTimeReference.InternalTime;
		m_hVideoPlayer.aspectRatio = VideoAspectRatio.FitInside;
		m_hVideoPlayer.source = m_VideoSource;

		if (m_VideoSource == VideoSource.VideoClip)
		{
			// The clip and the url are exclusive sources, so the clip is cleared below when
			// streaming from a url.
			m_hVideoPlayer.clip = m_VideoClip;
		}
		else
		{
			m_hVideoPlayer.clip = null;
			m_hVideoPlayer.url = GetStreamingAssetURL(m_VideoStreamingAssetPath);
		}
		
		m_hVideoPlayer.renderMode = m_RenderMode;
			
		if (m_RenderMode == VideoRenderMode.CameraFarPlane || m_RenderMode == VideoRenderMode.CameraNearPlane)
		{
			// Falls back to the main camera when no fullscreen camera is assigned in the
			// inspector.
			m_hVideoPlayer.targetCamera = m_FullscreenCamera ? m_FullscreenCamera : Camera.main;
			m_hVideoPlayer.targetTexture = null;
			m_hVideoPlayer.targetMaterialRenderer = null;
		}
		else if (m_RenderMode == VideoRenderMode.RenderTexture)
		{
			m_hVideoPlayer.targetTexture = m_VideoRenderTexture;
			m_hVideoPlayer.targetCamera = null;
			m_hVideoPlayer.targetMaterialRenderer = null;
		}
		else if (m_RenderMode == VideoRenderMode.MaterialOverride)
		{
			m_hVideoPlayer.targetMaterialRenderer = m_VideoRenderer;
			m_hVideoPlayer.targetMaterialProperty = m_VideoMaterialProperty;
			m_hVideoPlayer.targetTexture = null;
			m_hVideoPlayer.targetCamera = null;
		}
			
		if (m_MuteVideoAssetAudio)
		{
			// Only tracks that are already known at setup time are muted, and output is then
			// disabled entirely.
			for (ushort i = 0; i < m_hVideoPlayer.audioTrackCount; ++i)
			{
				m_hVideoPlayer.SetDirectAudioMute(i, true);
			}
			
			m_hVideoPlayer.audioOutputMode = VideoAudioOutputMode.None;
		}
		else
		{
			m_hVideoPlayer.audioOutputMode = VideoAudioOutputMode.AudioSource;
			m_hAudioSource = gameObject.AddComponent<AudioSource>();
			m_hVideoPlayer.SetTargetAudioSource(0, m_hAudioSource);
		}
			
		// Setup function calls on certain events.
		m_hVideoPlayer.prepareCompleted += OnPrepared;
		m_hVideoPlayer.started += OnPlayed;
		m_hVideoPlayer.loopPointReached += OnEndReached;
	}
	
	/* On Awake, we initialize the video player. */
	void Awake()
	{
		InitializeVideoPlayer();
	}
	
	/* On Update, poll the subtitles and send them to the SubtitleManager singleton. */
	void Update()
	{
		// Exit if the Video is no longer playing.
		if(!m_hVideoPlayer.isPlaying)
			return;

		// The routed audio follows the volume asset, scaled by the multiplier.
		if (m_hAudioSource != null)
			m_hAudioSource.volume = m_VolumeMultiplier * (m_Volume != null ? m_Volume.Get() : 1f);
		
		if (m_hVideoPlayer == null || m_Subtitles == null || m_Subtitles.m_Entries.Length == 0 || SubtitleManager.Instance == null)
			return;
			
		double dTimePosition = m_hVideoPlayer.time;
		
		var aEntries = m_Subtitles.m_Entries;
		// When the index runs past the last entry it wraps to 0, so a looping video shows its
		// subtitles again.
		if (m_nSubtitleIndex >= aEntries.Length)
			m_nSubtitleIndex = 0;
		
		// The entry is shown only once per pass through its window. The refresh flag is raised
		// again only after the entry's hide time has passed.
		if (m_bRefreshSubtitles && dTimePosition >= aEntries[m_nSubtitleIndex].m_TimeShow && dTimePosition < aEntries[m_nSubtitleIndex].m_TimeHide)
		{
			SubtitleManager.Instance.SetSubtitle(aEntries[m_nSubtitleIndex].m_KeyValueAsset);
			m_bRefreshSubtitles = false;
			
			m_OnSubtitleChanged.Invoke(null);
		}
		else if (dTimePosition >= aEntries[m_nSubtitleIndex].m_TimeHide)
		{
			SubtitleManager.Instance.SetSubtitle(null);
			m_bRefreshSubtitles = true;
			m_nSubtitleIndex++;
		}
	}


	/* Loads a video and a subtitle resource from the Resources folder. This will overwrite the settings that are set via the editor.
	 * This function does not prepare and/or play the video right away. */
	public void Load(string sVideoResource, string sSubtitleResource)
	{
		m_VideoClip = Resources.Load<VideoClip>(sVideoResource);
		m_Subtitles = Resources.Load<FySubtitlesAsset>(sSubtitleResource);

		// The player is switched to clip playback, whatever source it had.
		m_hVideoPlayer.source = VideoSource.VideoClip;
		m_hVideoPlayer.clip = m_VideoClip;
	}

	/* Ask the video player component to prepare for playback. */
	public void Prepare()
	{
		if (!m_hVideoPlayer.isPrepared)
		{
			m_hVideoPlayer.Prepare();
		}
	}

	/* Tell the video player component to play. */
	public void Play()
	{
		// Subtitles start again from the first entry each time the video is played.
		m_nSubtitleIndex = 0;
		m_bRefreshSubtitles = true;

		// Clear Render Texture
		if (m_VideoRenderTexture != null && m_ClearRenderTexture)
		{
			// Releasing and recreating the texture drops the last frame of a previous playback, so
			// it is not shown before the first new frame.
			m_VideoRenderTexture.Release();
			m_VideoRenderTexture.Create();
		}
		m_hVideoPlayer.Play();
		
		if (m_AudioAsset != null)
		{
			m_AudioAsset.Play(gameObject);
		}
	}
	
	/* Tell the video player component to pause. */
	public void Pause()
	{
		m_hVideoPlayer.Pause();
	}
	
	/* Tell the video player component to resume if paused before. */
	public void Resume()
	{
		// Raising the flag lets the current entry be shown again after a pause.
		m_bRefreshSubtitles = true;
		
		m_hVideoPlayer.Play();
	}
	
	/* Tell the video player component to stop. */
	public void Stop()
	{
		m_hVideoPlayer.Stop();
		
		// The subtitle is cleared after listeners are notified, and only when a SubtitleManager
		// exists.
		m_OnStopped.Invoke(null);
		
		if (SubtitleManager.Instance != null)
		{
			SubtitleManager.Instance.SetSubtitle(null);
		}
	}


	/* Bridge to fancy event stuff. */
	void IFyInvoke.OnInvoke(Component hFrom)
	{
		Play();
	}
	

	//
	// CALLBACKS
	//

	/* Called on video prepare completed. */
	void OnPrepared(VideoPlayer hVideoPlayer)
	{
		m_OnPrepared.Invoke(null);
	}
	
	/* Called on video play started. */
	void OnPlayed(VideoPlayer hVideoPlayer)
	{
		m_OnPlayed.Invoke(null);
	}
	
	/* Called when video has reached the end. */
	void OnEndReached(VideoPlayer hVideoPlayer)
	{
		m_OnEndReached.Invoke(null);
	}
	

	string GetStreamingAssetURL(string path)
	{
		if (Application.platform == RuntimePlatform.IPhonePlayer)
		{
			return System.IO.Path.Combine("file://" + Application.streamingAssetsPath, path);
		}
		else
		{
			return System.IO.Path.Combine(Application.streamingAssetsPath, path);
		}
	}
	
	
	/* For dynamically defining which VideoClip and SubtitlesAsset to play.
	 * 
	 * This will use the StreamingAssets file 'MyVideo.mp4' and the subtitles 'SubtitleAsset'.
	 * videoPlayer.SetAssets ("MyVideo.mp4", SubtitleAsset);
	 * videoPlayer.Play ();
	 */
	public void SetAssets (string streamingVideoPath, FySubtitlesAsset subtitlesAsset)
	{
		// The player is switched to url playback, whatever source the inspector configured.
		m_hVideoPlayer.source = VideoSource.Url;
		m_hVideoPlayer.url = GetStreamingAssetURL (streamingVideoPath);
		m_Subtitles = subtitlesAsset;
	}
}
