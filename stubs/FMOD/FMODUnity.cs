// Stand-in for FMOD for Unity (namespace FMODUnity): RuntimeManager over the silent Studio stand-in (any
// non-empty event path exists; a test may give an event its length and kind), RuntimeUtils, the
// StudioEventEmitter component and the inspector attributes.
using System;
using System.Collections.Generic;
using System.Linq;
using FMOD;
using FMOD.Studio;
using UnityEngine;

namespace FMODUnity
{
	[AttributeUsage(AttributeTargets.Field)] public class EventRefAttribute : PropertyAttribute { }
	[AttributeUsage(AttributeTargets.Field)] public class ParamRefAttribute : PropertyAttribute { }
	[AttributeUsage(AttributeTargets.Field)] public class BankRefAttribute : PropertyAttribute { }

	public class EventNotFoundException : Exception
	{
		public string Path;
		public EventNotFoundException(string path) : base("[FMOD] Event not found '" + path + "'") { Path = path; }
	}

	public class RuntimeManager : MonoBehaviour
	{
		/// <summary>The low-level system the Studio system runs on.</summary>
		public static FMOD.System LowlevelSystem { get { return new FMOD.System(FMOD.LowLevel.SystemHandle); } }
		public static bool IsInitialized { get { return true; } }

		/// <summary>An instance of the event; an empty path finds no event and gives an invalid handle.</summary>
		public static EventInstance CreateInstance(string path)
		{
			StudioState.Description d = StudioState.Describe(path);
			if (d == null) { Debug.LogWarning("[FMOD] Event not found '" + path + "'"); return default; }
			return StudioState.Create(d);
		}

		public static EventDescription GetEventDescription(string path)
		{
			StudioState.Description d = StudioState.Describe(path);
			if (d == null) Debug.LogWarning("[FMOD] Event not found '" + path + "'");
			return d == null ? default : new EventDescription(d.Handle);
		}

		public static Bus GetBus(string path) { return StudioState.GetBus(path); }

		/// <summary>Creates, places, starts and releases an instance of the event.</summary>
		public static void PlayOneShot(string path, Vector3 position = default)
		{
			EventInstance i = CreateInstance(path);
			i.set3DAttributes(RuntimeUtils.To3DAttributes(position));
			i.start();
			i.release();
		}

		/// <summary>The instance follows the transform's position and orientation each frame. (FMOD for
		/// Unity takes a Rigidbody for the velocity; this stand-in has no physics bodies, so any component.)</summary>
		public static void AttachInstanceToGameObject(EventInstance instance, Transform transform, Component rigidBody)
		{
			StudioState.Instance s = instance.State;
			if (s == null) return;
			s.Attached = transform;
			if (transform) instance.set3DAttributes(RuntimeUtils.To3DAttributes(transform));
		}

		public static void DetachInstanceFromGameObject(EventInstance instance)
		{
			StudioState.Instance s = instance.State;
			if (s != null) s.Attached = null;
		}

		// --- for tests and the example: what FMOD Studio's banks would hold, and what is playing ---

		/// <summary>Gives the event its timeline length in ms, whether it is a one-shot (a one-shot of known
		/// length stops by itself when its timeline reaches the end) and whether it is 3D. Unknown events
		/// have length 0 and loop until stopped.</summary>
		public static void DefineEvent(string path, int lengthMs, bool oneshot = true, bool is3D = false)
		{
			StudioState.Description d = StudioState.Describe(path);
			if (d == null) throw new EventNotFoundException(path);
			d.Length = lengthMs; d.Oneshot = oneshot; d.Is3D = is3D;
		}

		/// <summary>The instances alive now (created and not yet freed), oldest first.</summary>
		public static IReadOnlyList<EventInstance> Instances { get { StudioState.Touch(); return StudioState.Live.Select(s => new EventInstance(s.Handle)).ToList(); } }

		/// <summary>The live instances of one event path.</summary>
		public static IReadOnlyList<EventInstance> InstancesOf(string path)
		{
			StudioState.Touch();
			return StudioState.Live.Where(s => string.Equals(s.Description.Path, path, StringComparison.OrdinalIgnoreCase)).Select(s => new EventInstance(s.Handle)).ToList();
		}

		/// <summary>Every event path started since the engine's start, in order, once per start().</summary>
		public static IReadOnlyList<string> StartedEvents { get { StudioState.Touch(); return StudioState.Started.ToList(); } }

		/// <summary>Whether some live instance of the path is playing.</summary>
		public static bool IsPlaying(string path)
		{
			return InstancesOf(path).Any(i => i.getPlaybackState(out PLAYBACK_STATE p) == FMOD.RESULT.OK && p == PLAYBACK_STATE.PLAYING);
		}
	}

	public static class RuntimeUtils
	{
		public static FMOD.VECTOR ToFMODVector(this Vector3 vec) { return new FMOD.VECTOR { x = vec.x, y = vec.y, z = vec.z }; }
		public static Vector3 ToVector3(this FMOD.VECTOR vec) { return new Vector3(vec.x, vec.y, vec.z); }

		public static ATTRIBUTES_3D To3DAttributes(this Vector3 pos)
		{
			return new ATTRIBUTES_3D { position = pos.ToFMODVector(), forward = Vector3.forward.ToFMODVector(), up = Vector3.up.ToFMODVector() };
		}
		public static ATTRIBUTES_3D To3DAttributes(this Transform transform)
		{
			return new ATTRIBUTES_3D { position = transform.position.ToFMODVector(), forward = transform.forward.ToFMODVector(), up = transform.up.ToFMODVector() };
		}
		public static ATTRIBUTES_3D To3DAttributes(this GameObject go) { return go.transform.To3DAttributes(); }
	}

	public enum EmitterGameEvent { None, ObjectStart, ObjectDestroy, TriggerEnter, TriggerExit, TriggerEnter2D, TriggerExit2D, CollisionEnter, CollisionExit, CollisionEnter2D, CollisionExit2D, ObjectEnable, ObjectDisable, ObjectMouseEnter, ObjectMouseExit, ObjectMouseDown, ObjectMouseUp }

	[Serializable]
	public class ParamRef
	{
		public string Name;
		public float Value;
	}

	/// <summary>A component that plays one event at its object's place.</summary>
	public class StudioEventEmitter : MonoBehaviour
	{
		[EventRef] public string Event = "";
		public EmitterGameEvent PlayEvent = EmitterGameEvent.None;
		public EmitterGameEvent StopEvent = EmitterGameEvent.None;
		public bool AllowFadeout = true;
		public bool TriggerOnce = false;
		public ParamRef[] Params = new ParamRef[0];
		public bool OverrideAttenuation = false;
		public float OverrideMinDistance = -1f;
		public float OverrideMaxDistance = -1f;

		protected EventInstance instance;
		bool m_HasTriggered;

		public EventInstance EventInstance { get { return instance; } }

		void Start() { HandleGameEvent(EmitterGameEvent.ObjectStart); }
		void OnEnable() { HandleGameEvent(EmitterGameEvent.ObjectEnable); }
		void OnDisable() { HandleGameEvent(EmitterGameEvent.ObjectDisable); }
		void OnDestroy()
		{
			HandleGameEvent(EmitterGameEvent.ObjectDestroy);
			if (!instance.isValid()) return;
			// A one-shot plays on to its end; anything else stops with its object.
			RuntimeManager.DetachInstanceFromGameObject(instance);
			instance.getDescription(out EventDescription d);
			d.isOneshot(out bool oneshot);
			if (!oneshot) instance.stop(STOP_MODE.IMMEDIATE);
			instance.release();
			instance.clearHandle();
		}

		protected void HandleGameEvent(EmitterGameEvent gameEvent)
		{
			if (PlayEvent == gameEvent) Play();
			if (StopEvent == gameEvent) Stop();
		}

		public void Play()
		{
			if (TriggerOnce && m_HasTriggered) return;
			if (string.IsNullOrEmpty(Event)) return;
			if (!instance.isValid()) instance = RuntimeManager.CreateInstance(Event);
			if (!instance.isValid()) return;
			instance.set3DAttributes(RuntimeUtils.To3DAttributes(gameObject));
			RuntimeManager.AttachInstanceToGameObject(instance, transform, null);
			foreach (ParamRef p in Params) if (p != null) instance.setParameterValue(p.Name, p.Value);
			if (OverrideAttenuation)
			{
				instance.setProperty(EVENT_PROPERTY.MINIMUM_DISTANCE, OverrideMinDistance);
				instance.setProperty(EVENT_PROPERTY.MAXIMUM_DISTANCE, OverrideMaxDistance);
			}
			instance.start();
			m_HasTriggered = true;
		}

		public void Stop()
		{
			if (!instance.isValid()) return;
			instance.stop(AllowFadeout ? STOP_MODE.ALLOWFADEOUT : STOP_MODE.IMMEDIATE);
			instance.release();
			instance.clearHandle();
		}

		public void SetParameter(string name, float value)
		{
			foreach (ParamRef p in Params) if (p != null && p.Name == name) p.Value = value;
			if (instance.isValid()) instance.setParameterValue(name, value);
		}

		public bool IsPlaying()
		{
			if (!instance.isValid()) return false;
			instance.getPlaybackState(out PLAYBACK_STATE state);
			return state != PLAYBACK_STATE.STOPPED;
		}
	}
}
