// Stand-in for Unity's Playables API (UnityEngine.Playables) and exposed references (UnityEngine): graphs of
// playables that hold the game's PlayableBehaviours; the PlayableDirector (PlayableDirector.cs) evaluates them.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public struct PropertyName : IEquatable<PropertyName>
	{
		readonly string m_Name;
		public PropertyName(string name) { m_Name = name ?? ""; }
		public static bool IsNullOrEmpty(PropertyName prop) { return string.IsNullOrEmpty(prop.m_Name); }
		public static implicit operator PropertyName(string name) { return new PropertyName(name); }
		public static bool operator ==(PropertyName a, PropertyName b) { return a.Equals(b); }
		public static bool operator !=(PropertyName a, PropertyName b) { return !a.Equals(b); }
		public bool Equals(PropertyName other) { return (m_Name ?? "") == (other.m_Name ?? ""); }
		public override bool Equals(object other) { return other is PropertyName p && Equals(p); }
		public override int GetHashCode() { return (m_Name ?? "").GetHashCode(); }
		public override string ToString() { return m_Name ?? ""; }
	}

	public interface IExposedPropertyTable
	{
		void SetReferenceValue(PropertyName id, Object value);
		Object GetReferenceValue(PropertyName id, out bool idValid);
		void ClearReferenceValue(PropertyName id);
	}

	/// <summary>A reference resolved through the director's table by name, else its default value.</summary>
	[Serializable]
	public struct ExposedReference<T> where T : Object
	{
		public PropertyName exposedName;
		public Object defaultValue;

		public T Resolve(IExposedPropertyTable resolver)
		{
			if (resolver != null)
			{
				Object value = resolver.GetReferenceValue(exposedName, out bool valid);
				if (valid) return value as T;
			}
			return defaultValue as T;
		}
	}
}

namespace UnityEngine.Playables
{
	public enum PlayState { Paused, Playing, Delayed }
	public enum DirectorWrapMode { Hold, Loop, None }
	public enum DirectorUpdateMode { DSPClock, GameTime, UnscaledGameTime, Manual }

	public interface IPlayableBehaviour
	{
		void OnGraphStart(Playable playable);
		void OnGraphStop(Playable playable);
		void OnPlayableCreate(Playable playable);
		void OnPlayableDestroy(Playable playable);
		void OnBehaviourPlay(Playable playable, FrameData info);
		void OnBehaviourPause(Playable playable, FrameData info);
		void PrepareFrame(Playable playable, FrameData info);
		void ProcessFrame(Playable playable, FrameData info, object playerData);
	}

	[Serializable]
	public abstract class PlayableBehaviour : IPlayableBehaviour, ICloneable
	{
		public virtual void OnGraphStart(Playable playable) { }
		public virtual void OnGraphStop(Playable playable) { }
		public virtual void OnPlayableCreate(Playable playable) { }
		public virtual void OnPlayableDestroy(Playable playable) { }
		public virtual void OnBehaviourPlay(Playable playable, FrameData info) { }
		public virtual void OnBehaviourPause(Playable playable, FrameData info) { }
		public virtual void PrepareFrame(Playable playable, FrameData info) { }
		public virtual void ProcessFrame(Playable playable, FrameData info, object playerData) { }
		/// <summary>ScriptPlayable.Create copies a template through this, a field-by-field copy as in Unity.</summary>
		public virtual object Clone() { return MemberwiseClone(); }
	}

	public interface IPlayableAsset
	{
		double duration { get; }
		Playable CreatePlayable(PlayableGraph graph, GameObject owner);
	}

	public abstract class PlayableAsset : ScriptableObject, IPlayableAsset
	{
		public abstract Playable CreatePlayable(PlayableGraph graph, GameObject owner);
		public virtual double duration { get { return double.PositiveInfinity; } }
	}

	public struct FrameData
	{
		public enum EvaluationType { Evaluate, Playback }

		public ulong frameId { get; internal set; }
		public float deltaTime { get; internal set; }
		public float weight { get; internal set; }
		public float effectiveWeight { get; internal set; }
		public double effectiveSpeed { get; internal set; }
		public EvaluationType evaluationType { get; internal set; }
		public bool seekOccurred { get; internal set; }
		public bool timeLooped { get; internal set; }
		public bool timeHeld { get; internal set; }
		public PlayState effectivePlayState { get; internal set; }
	}

	/// <summary>One node of a graph: the behaviour it holds, its inputs and weights, its local time.</summary>
	internal sealed class PlayableNode
	{
		internal PlayableGraph.Data m_Graph;
		internal IPlayableBehaviour m_Behaviour;
		internal readonly List<PlayableNode> m_Inputs = new List<PlayableNode>();
		internal readonly List<float> m_Weights = new List<float>();
		internal double m_Time, m_Duration = double.MaxValue, m_Speed = 1;
		internal PlayState m_State = PlayState.Playing;
		internal bool m_Destroyed;

		internal bool Valid { get { return !m_Destroyed && m_Graph != null && !m_Graph.m_Destroyed; } }

		internal static PlayableHandle Create(PlayableGraph graph, int inputCount, IPlayableBehaviour behaviour)
		{
			if (!graph.IsValid()) throw new InvalidOperationException("Cannot create a playable in an invalid PlayableGraph.");
			var node = new PlayableNode { m_Graph = graph.m_Data, m_Behaviour = behaviour };
			for (int i = 0; i < inputCount; i++) { node.m_Inputs.Add(null); node.m_Weights.Add(0f); }
			graph.m_Data.m_Nodes.Add(node);
			return new PlayableHandle { m_Node = node };
		}
	}

	public struct PlayableHandle : IEquatable<PlayableHandle>
	{
		internal PlayableNode m_Node;
		public static PlayableHandle Null { get { return default; } }
		public bool IsValid() { return m_Node != null && m_Node.Valid; }
		public bool Equals(PlayableHandle other) { return m_Node == other.m_Node; }
		public override bool Equals(object other) { return other is PlayableHandle h && Equals(h); }
		public override int GetHashCode() { return m_Node == null ? 0 : m_Node.GetHashCode(); }
		public static bool operator ==(PlayableHandle a, PlayableHandle b) { return a.Equals(b); }
		public static bool operator !=(PlayableHandle a, PlayableHandle b) { return !a.Equals(b); }
	}

	public interface IPlayable { PlayableHandle GetHandle(); }

	public struct Playable : IPlayable, IEquatable<Playable>
	{
		internal PlayableHandle m_Handle;
		internal Playable(PlayableHandle handle) { m_Handle = handle; }

		public static Playable Null { get { return default; } }
		public static Playable Create(PlayableGraph graph, int inputCount = 0) { return new Playable(PlayableNode.Create(graph, inputCount, null)); }
		public PlayableHandle GetHandle() { return m_Handle; }
		public Type GetPlayableType() { return m_Handle.m_Node?.m_Behaviour?.GetType(); }
		public bool Equals(Playable other) { return m_Handle.Equals(other.m_Handle); }
		public override bool Equals(object other) { return other is Playable p && Equals(p); }
		public override int GetHashCode() { return m_Handle.GetHashCode(); }
	}

	public struct ScriptPlayable<T> : IPlayable, IEquatable<ScriptPlayable<T>> where T : class, IPlayableBehaviour, new()
	{
		internal PlayableHandle m_Handle;

		public static ScriptPlayable<T> Null { get { return default; } }
		public static ScriptPlayable<T> Create(PlayableGraph graph, int inputCount = 0) { return Create(graph, null, inputCount); }
		public static ScriptPlayable<T> Create(PlayableGraph graph, T template, int inputCount = 0)
		{
			T behaviour = template == null ? new T() : template is ICloneable c ? (T)c.Clone() : template;
			var playable = new ScriptPlayable<T> { m_Handle = PlayableNode.Create(graph, inputCount, behaviour) };
			behaviour.OnPlayableCreate(playable);
			return playable;
		}
		public T GetBehaviour() { return m_Handle.m_Node?.m_Behaviour as T; }
		public PlayableHandle GetHandle() { return m_Handle; }
		public static implicit operator Playable(ScriptPlayable<T> playable) { return new Playable(playable.m_Handle); }
		public static explicit operator ScriptPlayable<T>(Playable playable)
		{
			if (playable.m_Handle.m_Node != null && !(playable.m_Handle.m_Node.m_Behaviour is T)) throw new InvalidCastException("Incompatible playable cast to ScriptPlayable<" + typeof(T).Name + ">.");
			return new ScriptPlayable<T> { m_Handle = playable.m_Handle };
		}
		public bool Equals(ScriptPlayable<T> other) { return m_Handle.Equals(other.m_Handle); }
		public override bool Equals(object other) { return other is ScriptPlayable<T> p && Equals(p); }
		public override int GetHashCode() { return m_Handle.GetHashCode(); }
	}

	public static class PlayableExtensions
	{
		static PlayableNode Node<U>(U playable) where U : struct, IPlayable
		{
			PlayableNode node = playable.GetHandle().m_Node;
			if (node == null || !node.Valid) throw new InvalidOperationException("This playable is not valid.");
			return node;
		}
		public static bool IsValid<U>(this U playable) where U : struct, IPlayable { return playable.GetHandle().IsValid(); }
		public static PlayableGraph GetGraph<U>(this U playable) where U : struct, IPlayable { return new PlayableGraph { m_Data = Node(playable).m_Graph }; }
		public static int GetInputCount<U>(this U playable) where U : struct, IPlayable { return Node(playable).m_Inputs.Count; }
		public static void SetInputCount<U>(this U playable, int value) where U : struct, IPlayable
		{
			PlayableNode n = Node(playable);
			while (n.m_Inputs.Count < value) { n.m_Inputs.Add(null); n.m_Weights.Add(0f); }
			if (n.m_Inputs.Count > value) { n.m_Inputs.RemoveRange(value, n.m_Inputs.Count - value); n.m_Weights.RemoveRange(value, n.m_Weights.Count - value); }
		}
		public static Playable GetInput<U>(this U playable, int inputIndex) where U : struct, IPlayable
		{
			PlayableNode n = Node(playable);
			return inputIndex >= 0 && inputIndex < n.m_Inputs.Count ? new Playable(new PlayableHandle { m_Node = n.m_Inputs[inputIndex] }) : Playable.Null;
		}
		public static float GetInputWeight<U>(this U playable, int inputIndex) where U : struct, IPlayable
		{
			PlayableNode n = Node(playable);
			return inputIndex >= 0 && inputIndex < n.m_Weights.Count ? n.m_Weights[inputIndex] : 0f;
		}
		public static void SetInputWeight<U>(this U playable, int inputIndex, float weight) where U : struct, IPlayable
		{
			PlayableNode n = Node(playable);
			if (inputIndex >= 0 && inputIndex < n.m_Weights.Count) n.m_Weights[inputIndex] = weight;
		}
		public static double GetTime<U>(this U playable) where U : struct, IPlayable { return Node(playable).m_Time; }
		public static void SetTime<U>(this U playable, double value) where U : struct, IPlayable { Node(playable).m_Time = value; }
		public static double GetDuration<U>(this U playable) where U : struct, IPlayable { return Node(playable).m_Duration; }
		public static void SetDuration<U>(this U playable, double value) where U : struct, IPlayable { Node(playable).m_Duration = value; }
		/// <summary>
		/// Speed, time and play state are only stored. Nothing in these graphs advances a
		/// playable's local time, whereas Unity advances each playing playable's time by deltaTime
		/// times speed when the graph evaluates, so here only PlayableDirector's SetTime calls move
		/// it.
		/// </summary>
		public static double GetSpeed<U>(this U playable) where U : struct, IPlayable { return Node(playable).m_Speed; }
		public static void SetSpeed<U>(this U playable, double value) where U : struct, IPlayable { Node(playable).m_Speed = value; }
		public static PlayState GetPlayState<U>(this U playable) where U : struct, IPlayable { return Node(playable).m_State; }
		public static void Play<U>(this U playable) where U : struct, IPlayable { Node(playable).m_State = PlayState.Playing; }
		public static void Pause<U>(this U playable) where U : struct, IPlayable { Node(playable).m_State = PlayState.Paused; }
		public static void Destroy<U>(this U playable) where U : struct, IPlayable { Node(playable).m_Graph.DestroyNode(playable.GetHandle().m_Node); }
	}

	/// <summary>
	/// Unlike Unity's PlayableGraph, this one has no outputs and no Play, Stop or Evaluate, and it
	/// never evaluates its nodes. Behaviour callbacks come only from PlayableDirector, apart from
	/// OnPlayableCreate in ScriptPlayable.Create and OnPlayableDestroy on destruction.
	/// </summary>
	public struct PlayableGraph
	{
		internal sealed class Data
		{
			internal string m_Name;
			internal readonly List<PlayableNode> m_Nodes = new List<PlayableNode>();
			internal IExposedPropertyTable m_Resolver;
			internal bool m_Destroyed;

			/// <summary>
			/// A destroyed node stays in the inputs of the nodes it was connected to, where
			/// GetInput then returns a playable whose IsValid is false. Unity disconnects a
			/// playable from its neighbours when it is destroyed.
			/// </summary>
			internal void DestroyNode(PlayableNode node)
			{
				if (node.m_Destroyed) return;
				node.m_Behaviour?.OnPlayableDestroy(new Playable(new PlayableHandle { m_Node = node }));
				node.m_Destroyed = true;
				m_Nodes.Remove(node);
			}
		}

		internal Data m_Data;

		public static PlayableGraph Create() { return Create(null); }
		public static PlayableGraph Create(string name) { return new PlayableGraph { m_Data = new Data { m_Name = name ?? "" } }; }
		public bool IsValid() { return m_Data != null && !m_Data.m_Destroyed; }
		public string GetEditorName() { return m_Data?.m_Name ?? ""; }
		public IExposedPropertyTable GetResolver() { return m_Data?.m_Resolver; }
		public void SetResolver(IExposedPropertyTable value) { if (m_Data != null) m_Data.m_Resolver = value; }
		public int GetPlayableCount() { return m_Data == null ? 0 : m_Data.m_Nodes.Count; }
		/// <summary>
		/// sourceOutputPort is ignored here, and the two playables need not belong to this graph or
		/// to the same graph. Unity checks the output port and requires both playables to be in the
		/// graph.
		/// </summary>
		public bool Connect<U, V>(U source, int sourceOutputPort, V destination, int destinationInputPort) where U : struct, IPlayable where V : struct, IPlayable
		{
			PlayableNode src = source.GetHandle().m_Node, dst = destination.GetHandle().m_Node;
			if (src == null || dst == null || !src.Valid || !dst.Valid || destinationInputPort < 0) return false;
			while (dst.m_Inputs.Count <= destinationInputPort) { dst.m_Inputs.Add(null); dst.m_Weights.Add(0f); }
			dst.m_Inputs[destinationInputPort] = src;
			return true;
		}
		/// <summary>Destroys every playable (OnPlayableDestroy on each behaviour) and the graph itself.</summary>
		public void Destroy()
		{
			if (!IsValid()) return;
			foreach (PlayableNode node in m_Data.m_Nodes.ToArray()) m_Data.DestroyNode(node);
			m_Data.m_Destroyed = true;
		}
	}
}
