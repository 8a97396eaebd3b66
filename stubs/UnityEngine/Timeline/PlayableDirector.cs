// Stand-in for Unity's PlayableDirector (UnityEngine.Playables): plays its TimelineAsset frame by frame from
// Time.deltaTime, creating the clips' playables and calling the game's PlayableBehaviours as clips are entered,
// played through and left.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Timeline;

namespace UnityEngine.Playables
{
	public class PlayableDirector : Behaviour, IExposedPropertyTable
	{
		[Serializable] class Binding { public Object key; public Object value; }
		[Serializable] class Reference { public string name = ""; public Object value; }

		/// <summary>A clip's playable on the timeline, or a track's mixer (inside at every time).</summary>
		sealed class Element
		{
			internal Playable playable, mixer;
			internal int input;
			internal TrackAsset track;
			internal TimelineClip clip;
			internal double start, end;
			internal bool active;
			internal IPlayableBehaviour Script { get { return playable.m_Handle.m_Node?.m_Behaviour; } }
		}

		[SerializeField] PlayableAsset m_PlayableAsset;
		[SerializeField] bool m_PlayOnAwake = true;
		[SerializeField] DirectorWrapMode m_WrapMode = DirectorWrapMode.Hold;
		[SerializeField] DirectorUpdateMode m_UpdateMode = DirectorUpdateMode.GameTime;
		[SerializeField] double m_InitialTime;
		[SerializeField] List<Binding> m_Bindings = new List<Binding>();
		[SerializeField] List<Reference> m_References = new List<Reference>();

		PlayableGraph m_Graph;
		readonly List<Element> m_Elements = new List<Element>();
		PlayState m_State = PlayState.Paused;
		double m_Time, m_LastEvaluated;
		bool m_Fresh, m_Commanded;
		ulong m_FrameId;

		public event Action<PlayableDirector> played;
		public event Action<PlayableDirector> paused;
		public event Action<PlayableDirector> stopped;

		/// <summary>Changing it drops the graph built for the previous asset.</summary>
		public PlayableAsset playableAsset
		{
			get { return m_PlayableAsset; }
			set
			{
				if (ReferenceEquals(value, m_PlayableAsset)) return;
				DestroyGraph();
				m_PlayableAsset = value;
				m_Fresh = true;
			}
		}
		public PlayableGraph playableGraph { get { return m_Graph; } }
		public PlayState state { get { return m_State; } }
		/// <summary>Setting it seeks: the next evaluation happens at this time.</summary>
		public double time { get { return m_Time; } set { m_Time = value; m_Fresh = true; } }
		public double initialTime { get { return m_InitialTime; } set { m_InitialTime = value; } }
		public double duration { get { return m_PlayableAsset != null ? m_PlayableAsset.duration : 0; } }
		public DirectorWrapMode extrapolationMode { get { return m_WrapMode; } set { m_WrapMode = value; } }
		public DirectorUpdateMode timeUpdateMode { get { return m_UpdateMode; } set { m_UpdateMode = value; } }
		public bool playOnAwake { get { return m_PlayOnAwake; } set { m_PlayOnAwake = value; } }

		public void Play()
		{
			m_Commanded = true;
			if (m_PlayableAsset == null || m_State == PlayState.Playing) return;
			EnsureGraph();
			m_State = PlayState.Playing;
			m_Fresh = true;
			played?.Invoke(this);
		}
		public void Play(PlayableAsset asset) { playableAsset = asset; Play(); }
		public void Play(PlayableAsset asset, DirectorWrapMode mode) { extrapolationMode = mode; Play(asset); }

		/// <summary>Leaves the clips being played (OnBehaviourPause); Resume or Play enters them again.</summary>
		public void Pause()
		{
			m_Commanded = true;
			if (m_State != PlayState.Playing) return;
			m_State = PlayState.Paused;
			LeaveAll();
			paused?.Invoke(this);
		}

		public void Resume()
		{
			if (m_State == PlayState.Playing || !m_Graph.IsValid()) return;
			m_State = PlayState.Playing;
			m_Fresh = true;
		}

		/// <summary>Leaves the clips, stops and destroys the graph, goes back to the initial time.</summary>
		public void Stop()
		{
			m_Commanded = true;
			bool hadGraph = m_Graph.IsValid();
			m_State = PlayState.Paused;
			DestroyGraph();
			m_Time = m_InitialTime;
			m_Fresh = false;
			if (hadGraph) stopped?.Invoke(this);
		}

		/// <summary>Evaluates the timeline at the current time now, playing or not (the way Manual mode advances).</summary>
		public void Evaluate()
		{
			if (m_PlayableAsset == null) return;
			EnsureGraph();
			EvaluateAt((float)Math.Max(0, m_Time - m_LastEvaluated), FrameData.EvaluationType.Evaluate, true, false, false);
			m_Fresh = false;
		}

		public void RebuildGraph()
		{
			DestroyGraph();
			EnsureGraph();
			m_Fresh = true;
		}

		public void SetGenericBinding(Object key, Object value)
		{
			foreach (Binding b in m_Bindings) if (ReferenceEquals(b.key, key)) { b.value = value; return; }
			m_Bindings.Add(new Binding { key = key, value = value });
		}
		public Object GetGenericBinding(Object key)
		{
			foreach (Binding b in m_Bindings) if (ReferenceEquals(b.key, key)) return b.value;
			return null;
		}
		public void ClearGenericBinding(Object key) { m_Bindings.RemoveAll(b => ReferenceEquals(b.key, key)); }

		public void SetReferenceValue(PropertyName id, Object value)
		{
			foreach (Reference r in m_References) if (r.name == id.ToString()) { r.value = value; return; }
			m_References.Add(new Reference { name = id.ToString(), value = value });
		}
		public Object GetReferenceValue(PropertyName id, out bool idValid)
		{
			foreach (Reference r in m_References) if (r.name == id.ToString()) { idValid = true; return r.value; }
			idValid = false;
			return null;
		}
		public void ClearReferenceValue(PropertyName id) { m_References.RemoveAll(r => r.name == id.ToString()); }

		void Update()
		{
			// Play on awake only takes effect on the first Update, and Play's seek flag means time
			// does not advance on that frame. Unity starts playing when the director awakes.
			if (!m_Commanded)
			{
				m_Commanded = true;
				if (m_PlayOnAwake && m_PlayableAsset != null) Play();
			}
			if (m_State != PlayState.Playing || m_UpdateMode == DirectorUpdateMode.Manual || m_PlayableAsset == null) return;
			EnsureGraph();
			float dt = 0f;
			bool seek = m_Fresh;
			if (m_Fresh) m_Fresh = false;
			else
			{
				// DSPClock is driven by Time.unscaledDeltaTime here, the same as UnscaledGameTime,
				// whereas Unity drives it from the audio DSP clock.
				dt = m_UpdateMode == DirectorUpdateMode.GameTime ? Time.deltaTime : Time.unscaledDeltaTime;
				m_Time += dt;
			}
			double dur = duration;
			bool looped = false, held = false, ended = false;
			if (m_Time >= dur)
			{
				if (m_WrapMode == DirectorWrapMode.Loop && dur > 0) { m_Time %= dur; looped = true; }
				else if (m_WrapMode == DirectorWrapMode.None) { m_Time = dur; ended = true; }
				else { m_Time = dur; held = true; }
			}
			PlayableGraph.Data graph = m_Graph.m_Data;
			EvaluateAt(dt, FrameData.EvaluationType.Playback, seek, looped, held);
			// With wrap mode None the last frame is evaluated, then the director stops.
			if (ended && m_Graph.m_Data == graph) Stop();
		}

		void OnDestroy() { DestroyGraph(); }

		void EnsureGraph()
		{
			if (m_Graph.IsValid() || m_PlayableAsset == null) return;
			m_Graph = PlayableGraph.Create(name);
			m_Graph.SetResolver(this);
			m_Elements.Clear();
			m_FrameId = 0;
			m_LastEvaluated = m_Time;
			// The graph holds only track mixers and clip playables, with no timeline root playable
			// and no outputs as Unity builds them. This director walks its clips itself instead of
			// the graph being evaluated.
			if (m_PlayableAsset is TimelineAsset timeline)
			{
				// Muted tracks are left out of the graph, as Unity does when it builds it.
				foreach (TrackAsset track in timeline.GetOutputTracks())
				{
					if (track == null || track.muted) continue;
					TimelineClip[] clips = track.GetClips().ToArray();
					Playable mixer = track.CreateTrackMixer(m_Graph, gameObject, clips.Length);
					for (int i = 0; i < clips.Length; i++)
					{
						if (!(clips[i].asset is IPlayableAsset asset)) continue;
						Playable playable = asset.CreatePlayable(m_Graph, gameObject);
						if (!playable.IsValid()) continue;
						playable.SetDuration(clips[i].duration);
						playable.Pause();
						if (mixer.IsValid()) m_Graph.Connect(playable, 0, mixer, i);
						m_Elements.Add(new Element { playable = playable, mixer = mixer, input = i, track = track, clip = clips[i] });
					}
					if (mixer.IsValid()) m_Elements.Add(new Element { playable = mixer, track = track, start = double.NegativeInfinity, end = double.PositiveInfinity });
				}
			}
			else
			{
				Playable playable = m_PlayableAsset.CreatePlayable(m_Graph, gameObject);
				if (playable.IsValid()) m_Elements.Add(new Element { playable = playable, start = 0, end = m_PlayableAsset.duration });
			}
			PlayableGraph.Data data = m_Graph.m_Data;
			foreach (PlayableNode node in data.m_Nodes.ToArray())
				if (m_Graph.m_Data == data) node.m_Behaviour?.OnGraphStart(new Playable(new PlayableHandle { m_Node = node }));
		}

		/// <summary>Inside from the clip's start to its end; at exactly the timeline's end, clips ending there still count.</summary>
		static bool IsInside(Element e, double t, double dur)
		{
			double start = e.clip != null ? e.clip.start : e.start, end = e.clip != null ? e.clip.end : e.end;
			return t >= start && (t < end || (t == dur && end >= dur && end > start));
		}

		FrameData Frame(float dt, FrameData.EvaluationType type, bool seek, bool looped, bool held)
		{
			// weight and effectiveWeight are fixed at 1, and effectiveSpeed is 1 or 0 for every
			// playable, ignoring mixer input weights and playable speeds. Unity derives these
			// values from the graph.
			return new FrameData
			{
				frameId = m_FrameId, deltaTime = dt, weight = 1f, effectiveWeight = 1f, effectiveSpeed = m_State == PlayState.Playing ? 1 : 0,
				evaluationType = type, seekOccurred = seek, timeLooped = looped, timeHeld = held, effectivePlayState = m_State
			};
		}

		static void SetWeight(Element e, float weight) { if (e.mixer.IsValid()) e.mixer.SetInputWeight(e.input, weight); }

		static void Leave(Element e, FrameData data)
		{
			e.active = false;
			if (!e.playable.IsValid()) return;
			e.playable.Pause();
			SetWeight(e, 0f);
			e.Script?.OnBehaviourPause(e.playable, data);
		}

		/// <summary>Leaves the clips that are inside, enters the ones now inside, then PrepareFrame and ProcessFrame each.</summary>
		void EvaluateAt(float dt, FrameData.EvaluationType type, bool seek, bool looped, bool held)
		{
			PlayableGraph.Data graph = m_Graph.m_Data;
			if (graph == null) return;
			double t = m_Time, dur = duration;
			FrameData data = Frame(dt, type, seek, looped, held);
			m_FrameId++;
			m_LastEvaluated = t;
			Element[] elements = m_Elements.ToArray();
			bool[] inside = elements.Select(e => IsInside(e, t, dur)).ToArray();
			for (int i = 0; i < elements.Length; i++)
			{
				Element e = elements[i];
				if (inside[i]) e.playable.SetTime(e.clip != null ? e.clip.ToLocalTime(t) : double.IsInfinity(e.start) ? t : t - e.start);
			}
			// A behaviour may stop or rebuild this director from any callback: then this evaluation ends there.
			for (int i = 0; i < elements.Length; i++)
			{
				if (!elements[i].active || inside[i]) continue;
				Leave(elements[i], data);
				if (m_Graph.m_Data != graph) return;
			}
			for (int i = 0; i < elements.Length; i++)
			{
				Element e = elements[i];
				if (e.active || !inside[i]) continue;
				e.active = true;
				e.playable.Play();
				SetWeight(e, 1f);
				e.Script?.OnBehaviourPlay(e.playable, data);
				if (m_Graph.m_Data != graph) return;
			}
			foreach (Element e in elements)
			{
				if (!e.active) continue;
				e.Script?.PrepareFrame(e.playable, data);
				if (m_Graph.m_Data != graph) return;
			}
			foreach (Element e in elements)
			{
				if (!e.active) continue;
				e.Script?.ProcessFrame(e.playable, data, e.track != null ? GetGenericBinding(e.track) : null);
				if (m_Graph.m_Data != graph) return;
			}
		}

		void LeaveAll()
		{
			PlayableGraph.Data graph = m_Graph.m_Data;
			FrameData data = Frame(0f, FrameData.EvaluationType.Playback, false, false, false);
			foreach (Element e in m_Elements.ToArray())
			{
				if (!e.active) continue;
				Leave(e, data);
				if (m_Graph.m_Data != graph) return;
			}
		}

		/// <summary>Leaves the clips, then OnGraphStop and OnPlayableDestroy on every behaviour of the graph.</summary>
		void DestroyGraph()
		{
			PlayableGraph graph = m_Graph;
			Element[] elements = m_Elements.ToArray();
			m_Graph = default;
			m_Elements.Clear();
			if (!graph.IsValid()) return;
			FrameData data = Frame(0f, FrameData.EvaluationType.Playback, false, false, false);
			data.effectivePlayState = PlayState.Paused;
			foreach (Element e in elements) if (e.active) Leave(e, data);
			foreach (PlayableNode node in graph.m_Data.m_Nodes.ToArray())
				node.m_Behaviour?.OnGraphStop(new Playable(new PlayableHandle { m_Node = node }));
			graph.Destroy();
		}
	}
}
