// Stand-in for Unity's Timeline package (UnityEngine.Timeline): timeline assets holding tracks of clips, built by
// the example or a test through CreateTrack / CreateClip; the PlayableDirector plays them.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Playables;

namespace UnityEngine.Timeline
{
	[Flags] public enum ClipCaps { None = 0, Looping = 1, Extrapolation = 2, ClipIn = 4, SpeedMultiplier = 8, Blending = 16, AutoScale = 32, All = ~None }

	public interface ITimelineClipAsset { ClipCaps clipCaps { get; } }

	[AttributeUsage(AttributeTargets.Class)]
	public class TrackColorAttribute : Attribute
	{
		public Color color { get; private set; }
		public TrackColorAttribute(float r, float g, float b) { color = new Color(r, g, b); }
	}

	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public class TrackClipTypeAttribute : Attribute
	{
		public readonly Type inspectedType;
		public readonly bool allowAutoCreate;
		public TrackClipTypeAttribute(Type clipClass) : this(clipClass, true) { }
		public TrackClipTypeAttribute(Type clipClass, bool allowAutoCreate) { inspectedType = clipClass; this.allowAutoCreate = allowAutoCreate; }
	}

	[AttributeUsage(AttributeTargets.Class)]
	public class TrackBindingTypeAttribute : Attribute
	{
		public readonly Type type;
		public TrackBindingTypeAttribute(Type type) { this.type = type; }
	}

	[Serializable]
	public class TimelineClip
	{
		public const double kDefaultClipDurationInSeconds = 5;

		[SerializeField] double m_Start, m_Duration, m_ClipIn, m_TimeScale = 1;
		[SerializeField] string m_DisplayName = "";
		[SerializeField] Object m_Asset;
		[SerializeField] TrackAsset m_ParentTrack;

		public double start { get { return m_Start; } set { m_Start = value; } }
		public double duration { get { return m_Duration; } set { m_Duration = value; } }
		public double end { get { return m_Start + m_Duration; } }
		public double clipIn { get { return m_ClipIn; } set { m_ClipIn = value; } }
		public double timeScale { get { return m_TimeScale; } set { m_TimeScale = value; } }
		public string displayName { get { return m_DisplayName; } set { m_DisplayName = value; } }
		public Object asset { get { return m_Asset; } set { m_Asset = value; } }
		public TrackAsset parentTrack { get { return m_ParentTrack; } set { m_ParentTrack = value; } }
		/// <summary>Time on the timeline turned into the clip's own time (clip in and speed applied).</summary>
		public double ToLocalTime(double time) { return (time - m_Start) * m_TimeScale + m_ClipIn; }
	}

	public abstract class TrackAsset : PlayableAsset
	{
		[SerializeField] bool m_Muted;
		[SerializeField] List<TimelineClip> m_Clips = new List<TimelineClip>();
		[SerializeField] TimelineAsset m_Parent;

		public bool muted { get { return m_Muted; } set { m_Muted = value; } }
		public TimelineAsset timelineAsset { get { return m_Parent; } internal set { m_Parent = value; } }
		public bool hasClips { get { return m_Clips.Count > 0; } }
		public double start { get { return m_Clips.Count == 0 ? 0 : m_Clips.Min(c => c.start); } }
		public double end { get { return m_Clips.Count == 0 ? 0 : m_Clips.Max(c => c.end); } }
		public override double duration { get { return end - start; } }
		public IEnumerable<TimelineClip> GetClips() { return m_Clips.ToArray(); }

		/// <summary>A clip of the track's first TrackClipType, put after its last clip.</summary>
		public TimelineClip CreateDefaultClip()
		{
			var attribute = (TrackClipTypeAttribute)GetType().GetCustomAttributes(typeof(TrackClipTypeAttribute), true).FirstOrDefault();
			if (attribute == null || !typeof(ScriptableObject).IsAssignableFrom(attribute.inspectedType))
				throw new InvalidOperationException("Track " + GetType().Name + " has no TrackClipType to create a default clip from.");
			return AddClip(ScriptableObject.CreateInstance(attribute.inspectedType));
		}

		public TimelineClip CreateClip<T>() where T : ScriptableObject, IPlayableAsset { return AddClip(ScriptableObject.CreateInstance<T>()); }

		TimelineClip AddClip(ScriptableObject asset)
		{
			double length = asset is IPlayableAsset playable ? playable.duration : 0;
			if (double.IsInfinity(length) || double.IsNaN(length) || length <= 0) length = TimelineClip.kDefaultClipDurationInSeconds;
			asset.name = asset.GetType().Name;
			var clip = new TimelineClip { start = end, duration = length, asset = asset, displayName = asset.GetType().Name, parentTrack = this };
			m_Clips.Add(clip);
			return clip;
		}

		public bool DeleteClip(TimelineClip clip) { return m_Clips.Remove(clip); }

		/// <summary>The playable the clips' playables are inputs of; by default one that does nothing itself.</summary>
		public virtual Playable CreateTrackMixer(PlayableGraph graph, GameObject go, int inputCount) { return Playable.Create(graph, inputCount); }
		public override Playable CreatePlayable(PlayableGraph graph, GameObject owner) { return Playable.Null; }
	}

	/// <summary>A track for any PlayableAsset clips, bound to nothing.</summary>
	public class PlayableTrack : TrackAsset { }

	public class TimelineAsset : PlayableAsset, ITimelineClipAsset
	{
		public enum DurationMode { BasedOnClips, FixedLength }

		[SerializeField] List<TrackAsset> m_Tracks = new List<TrackAsset>();
		[SerializeField] DurationMode m_DurationMode;
		[SerializeField] double m_FixedDuration;

		public DurationMode durationMode { get { return m_DurationMode; } set { m_DurationMode = value; } }
		public double fixedDuration { get { return m_FixedDuration; } set { m_FixedDuration = Math.Max(0, value); } }
		/// <summary>The end of the last clip, or the fixed length.</summary>
		public override double duration
		{
			get
			{
				if (m_DurationMode == DurationMode.FixedLength) return m_FixedDuration;
				double last = 0;
				foreach (TrackAsset track in m_Tracks) if (track != null) last = Math.Max(last, track.end);
				return last;
			}
		}
		public ClipCaps clipCaps { get { return ClipCaps.All; } }
		/// <summary>
		/// Both counts and both track lists come from one flat list, so here they are always equal.
		/// In Unity, root tracks are only the top-level ones, and output tracks include nested
		/// tracks but leave out group tracks.
		/// </summary>
		public int outputTrackCount { get { return m_Tracks.Count; } }
		public int rootTrackCount { get { return m_Tracks.Count; } }

		public IEnumerable<TrackAsset> GetOutputTracks() { return m_Tracks.ToArray(); }
		public IEnumerable<TrackAsset> GetRootTracks() { return m_Tracks.ToArray(); }
		public TrackAsset GetOutputTrack(int index) { return m_Tracks[index]; }
		public TrackAsset GetRootTrack(int index) { return m_Tracks[index]; }

		public T CreateTrack<T>(string name) where T : TrackAsset, new() { return (T)CreateTrack(typeof(T), null, name); }
		public T CreateTrack<T>(TrackAsset parent, string name) where T : TrackAsset, new() { return (T)CreateTrack(typeof(T), parent, name); }
		/// <summary>Tracks are kept in one flat list: a parent is accepted but not kept.</summary>
		public TrackAsset CreateTrack(Type type, TrackAsset parent, string name)
		{
			if (type == null || !typeof(TrackAsset).IsAssignableFrom(type) || type.IsAbstract) throw new InvalidOperationException("Cannot create a track of type " + type);
			var track = (TrackAsset)ScriptableObject.CreateInstance(type);
			track.name = string.IsNullOrEmpty(name) ? type.Name : name;
			track.timelineAsset = this;
			m_Tracks.Add(track);
			return track;
		}
		public bool DeleteTrack(TrackAsset track)
		{
			if (!m_Tracks.Remove(track)) return false;
			track.timelineAsset = null;
			return true;
		}

		/// <summary>The PlayableDirector builds and evaluates a timeline's graph itself; this is the graph's root.</summary>
		public override Playable CreatePlayable(PlayableGraph graph, GameObject owner) { return Playable.Create(graph); }
	}
}
