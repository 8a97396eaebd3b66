// Stand-in for Unity's VideoPlayer and VideoClip (UnityEngine.Video): nothing is decoded or drawn; a player
// prepares on the next frame, then plays by advancing its time by Time.deltaTime up to the clip's length.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine.Video
{
	public enum VideoSource { VideoClip, Url }
	public enum VideoRenderMode { CameraFarPlane, CameraNearPlane, RenderTexture, MaterialOverride, APIOnly }
	public enum VideoAudioOutputMode { None, AudioSource, Direct, APIOnly }
	public enum VideoTimeReference { Freerun, InternalTime, ExternalTime }
	public enum VideoAspectRatio { NoScaling, FitVertically, FitInside, FitOutside, Stretch, FitHorizontally }

	/// <summary>A video's facts only: a test or the example makes one with the length and size it needs.</summary>
	public class VideoClip : Object
	{
		public VideoClip() : this("", 0) { }
		/// <summary>
		/// Unity's VideoClip has no public constructor and reads its length, size, frame rate and
		/// audio tracks from an imported file. Here they come straight from the arguments, so
		/// frameCount is just length times frameRate rounded: a clip of 10 s at 30 fps gives 300.
		/// </summary>
		public VideoClip(string name, double length, uint width = 1920, uint height = 1080, double frameRate = 30, ushort audioTrackCount = 1)
		{
			this.name = name;
			this.length = length;
			this.width = width;
			this.height = height;
			this.frameRate = frameRate;
			this.audioTrackCount = audioTrackCount;
			originalPath = name;
		}

		public double length { get; private set; }
		public uint width { get; private set; }
		public uint height { get; private set; }
		public double frameRate { get; private set; }
		public ulong frameCount { get { return (ulong)Math.Round(length * frameRate); } }
		public ushort audioTrackCount { get; private set; }
		/// <summary>
		/// Unity's originalPath is read-only and holds the imported file's path. Here it can be
		/// set, and it starts as the name.
		/// </summary>
		public string originalPath { get; set; }
	}

	public class VideoPlayer : Behaviour
	{
		public delegate void EventHandler(VideoPlayer source);
		public delegate void ErrorEventHandler(VideoPlayer source, string message);

		/// <summary>What a url plays: the example or a test fills it, by url or by file name.</summary>
		public static readonly Dictionary<string, VideoClip> urlClips = new Dictionary<string, VideoClip>();

		[SerializeField] VideoSource m_Source = VideoSource.VideoClip;
		[SerializeField] VideoClip m_Clip;
		[SerializeField] string m_Url = "";
		[SerializeField] VideoRenderMode m_RenderMode = VideoRenderMode.RenderTexture;
		[SerializeField] RenderTexture m_TargetTexture;
		[SerializeField] Camera m_TargetCamera;
		[SerializeField] Renderer m_TargetMaterialRenderer;
		[SerializeField] string m_TargetMaterialProperty = "_MainTex";
		[SerializeField] VideoAudioOutputMode m_AudioOutputMode = VideoAudioOutputMode.Direct;
		[SerializeField] ushort m_ControlledAudioTrackCount = 1;
		[SerializeField] bool m_PlayOnAwake = true;
		[SerializeField] bool m_IsLooping;
		[SerializeField] bool m_SkipOnDrop = true;
		[SerializeField] bool m_WaitForFirstFrame = true;
		[SerializeField] float m_PlaybackSpeed = 1f;
		/// <summary>
		/// timeReference, skipOnDrop and waitForFirstFrame are stored but never read. Time always
		/// advances by Time.deltaTime times playbackSpeed, whereas Unity can follow an external
		/// time reference and skip or wait for frames.
		/// </summary>
		[SerializeField] VideoTimeReference m_TimeReference = VideoTimeReference.Freerun;
		[SerializeField] VideoAspectRatio m_AspectRatio = VideoAspectRatio.FitHorizontally;

		readonly Dictionary<ushort, AudioSource> m_AudioSources = new Dictionary<ushort, AudioSource>();
		readonly Dictionary<ushort, float> m_Volumes = new Dictionary<ushort, float>();
		readonly HashSet<ushort> m_Muted = new HashSet<ushort>();
		readonly HashSet<ushort> m_DisabledTracks = new HashSet<ushort>();
		VideoClip m_Media;
		bool m_Preparing, m_Prepared, m_Playing, m_Paused, m_Commanded;
		double m_Time;
		int m_StartFrame = -1;

		public event EventHandler prepareCompleted;
		public event EventHandler started;
		public event EventHandler loopPointReached;
		public event ErrorEventHandler errorReceived;

		public VideoSource source { get { return m_Source; } set { m_Source = value; } }
		public VideoClip clip { get { return m_Clip; } set { if (!ReferenceEquals(m_Clip, value)) { m_Clip = value; if (m_Source == VideoSource.VideoClip) Unload(); } } }
		public string url { get { return m_Url; } set { if (m_Url != value) { m_Url = value ?? ""; if (m_Source == VideoSource.Url) Unload(); } } }
		public VideoRenderMode renderMode { get { return m_RenderMode; } set { m_RenderMode = value; } }
		public RenderTexture targetTexture { get { return m_TargetTexture; } set { m_TargetTexture = value; } }
		public Camera targetCamera { get { return m_TargetCamera; } set { m_TargetCamera = value; } }
		public Renderer targetMaterialRenderer { get { return m_TargetMaterialRenderer; } set { m_TargetMaterialRenderer = value; } }
		public string targetMaterialProperty { get { return m_TargetMaterialProperty; } set { m_TargetMaterialProperty = value; } }
		public VideoAudioOutputMode audioOutputMode { get { return m_AudioOutputMode; } set { m_AudioOutputMode = value; } }
		public ushort controlledAudioTrackCount { get { return m_ControlledAudioTrackCount; } set { m_ControlledAudioTrackCount = value; } }
		public bool playOnAwake { get { return m_PlayOnAwake; } set { m_PlayOnAwake = value; } }
		public bool isLooping { get { return m_IsLooping; } set { m_IsLooping = value; } }
		public bool skipOnDrop { get { return m_SkipOnDrop; } set { m_SkipOnDrop = value; } }
		public bool waitForFirstFrame { get { return m_WaitForFirstFrame; } set { m_WaitForFirstFrame = value; } }
		public float playbackSpeed { get { return m_PlaybackSpeed; } set { m_PlaybackSpeed = value; } }
		public VideoTimeReference timeReference { get { return m_TimeReference; } set { m_TimeReference = value; } }
		public VideoAspectRatio aspectRatio { get { return m_AspectRatio; } set { m_AspectRatio = value; } }

		public bool isPrepared { get { return m_Prepared; } }
		/// <summary>True once playback has really begun, that is after preparation.</summary>
		public bool isPlaying { get { return m_Playing && m_Prepared; } }
		public bool isPaused { get { return m_Paused; } }
		public double time { get { return m_Time; } set { m_Time = Math.Max(0, Math.Min(value, length)); } }
		public long frame { get { return (long)Math.Floor(m_Time * frameRate + 1e-9); } set { time = frameRate > 0 ? value / (double)frameRate : 0; } }

		/// <summary>The media's facts: from the clip, or from the url once prepared.</summary>
		VideoClip Media { get { return m_Media ?? (m_Source == VideoSource.VideoClip ? m_Clip : null); } }
		public double length { get { return Media != null ? Media.length : 0; } }
		public ulong frameCount { get { return Media != null ? Media.frameCount : 0; } }
		public float frameRate { get { return Media != null ? (float)Media.frameRate : 0f; } }
		public uint width { get { return Media != null ? Media.width : 0; } }
		public uint height { get { return Media != null ? Media.height : 0; } }
		public ushort audioTrackCount { get { return Media != null ? Media.audioTrackCount : (ushort)0; } }

		/// <summary>
		/// Target audio sources, direct volumes, mutes and disabled tracks are only recorded here
		/// and change nothing, whereas Unity applies them to the video's audio output.
		/// </summary>
		public void SetTargetAudioSource(ushort trackIndex, AudioSource source) { m_AudioSources[trackIndex] = source; }
		public AudioSource GetTargetAudioSource(ushort trackIndex) { return m_AudioSources.TryGetValue(trackIndex, out AudioSource s) ? s : null; }
		public void SetDirectAudioVolume(ushort trackIndex, float volume) { m_Volumes[trackIndex] = Mathf.Clamp01(volume); }
		public float GetDirectAudioVolume(ushort trackIndex) { return m_Volumes.TryGetValue(trackIndex, out float v) ? v : 1f; }
		public void SetDirectAudioMute(ushort trackIndex, bool mute) { if (mute) m_Muted.Add(trackIndex); else m_Muted.Remove(trackIndex); }
		public bool GetDirectAudioMute(ushort trackIndex) { return m_Muted.Contains(trackIndex); }
		public void EnableAudioTrack(ushort trackIndex, bool enabled) { if (enabled) m_DisabledTracks.Remove(trackIndex); else m_DisabledTracks.Add(trackIndex); }
		public bool IsAudioTrackEnabled(ushort trackIndex) { return !m_DisabledTracks.Contains(trackIndex); }

		/// <summary>Prepares on the next frame, then raises prepareCompleted (or errorReceived for a url with no video).</summary>
		public void Prepare()
		{
			m_Commanded = true;
			if (!m_Prepared) m_Preparing = true;
		}

		/// <summary>Prepares first when needed; started is raised when playback begins.</summary>
		public void Play()
		{
			m_Commanded = true;
			if (m_Playing) return;
			m_Playing = true;
			m_Paused = false;
			if (!m_Prepared) { Prepare(); return; }
			Begin();
		}

		public void Pause()
		{
			m_Commanded = true;
			if (!m_Prepared) Prepare();
			m_Playing = false;
			m_Paused = true;
		}

		/// <summary>Stops, goes back to time 0 and releases the media (isPrepared is false after).</summary>
		public void Stop()
		{
			m_Commanded = true;
			m_Playing = m_Paused = false;
			m_Time = 0;
			Unload();
		}

		void Unload() { m_Prepared = m_Preparing = false; m_Media = null; }

		void Begin()
		{
			if (m_Time >= length) m_Time = 0;
			m_StartFrame = Time.frameCount;
			started?.Invoke(this);
		}

		VideoClip FindUrlClip()
		{
			if (string.IsNullOrEmpty(m_Url)) return null;
			if (urlClips.TryGetValue(m_Url, out VideoClip c)) return c;
			string file = Path.GetFileName(m_Url.Replace('\\', '/'));
			return urlClips.TryGetValue(file, out c) ? c : null;
		}

		void FinishPrepare()
		{
			m_Preparing = false;
			VideoClip media = m_Source == VideoSource.VideoClip ? m_Clip : FindUrlClip();
			if (media == null)
			{
				m_Playing = false;
				if (m_Source == VideoSource.Url && !string.IsNullOrEmpty(m_Url)) errorReceived?.Invoke(this, "VideoPlayer cannot play url : " + m_Url);
				return;
			}
			m_Media = media;
			m_Prepared = true;
			prepareCompleted?.Invoke(this);
			if (m_Playing && m_Prepared) Begin();
		}

		void Update()
		{
			if (!m_Commanded)
			{
				m_Commanded = true;
				if (m_PlayOnAwake && (m_Source == VideoSource.VideoClip ? m_Clip != null : !string.IsNullOrEmpty(m_Url))) Play();
			}
			if (m_Preparing) { FinishPrepare(); return; }
			if (!m_Playing || !m_Prepared) return;
			// Time runs from the frame after playback began.
			if (m_StartFrame == Time.frameCount) return;
			m_Time += Time.deltaTime * m_PlaybackSpeed;
			double end = length;
			if (m_Time < end) return;
			if (m_IsLooping) m_Time = end > 0 ? m_Time % end : 0;
			else { m_Time = end; m_Playing = false; }
			loopPointReached?.Invoke(this);
		}
	}
}
