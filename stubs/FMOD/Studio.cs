// Stand-in for FMOD's Studio API (namespace FMOD.Studio): no sound; event instances keep their state
// (playing, paused, parameters, 3D attributes, properties, timeline position in ms, which runs while
// playing and ends a one-shot of known length), buses keep their volume and stop their events.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace FMOD.Studio
{
	public enum STOP_MODE { ALLOWFADEOUT, IMMEDIATE }
	public enum PLAYBACK_STATE { PLAYING, SUSTAINING, STOPPED, STARTING, STOPPING }

	public enum EVENT_PROPERTY { CHANNELPRIORITY, SCHEDULE_DELAY, SCHEDULE_LOOKAHEAD, MINIMUM_DISTANCE, MAXIMUM_DISTANCE, MAX }

	public struct EventDescription
	{
		public IntPtr handle;
		internal EventDescription(IntPtr h) { handle = h; }
		internal StudioState.Description State { get { StudioState.Descriptions.TryGetValue(handle, out StudioState.Description d); return d; } }

		public bool isValid() { return State != null; }
		public bool hasHandle() { return handle != IntPtr.Zero; }
		public void clearHandle() { handle = IntPtr.Zero; }

		public RESULT getPath(out string path)
		{
			StudioState.Description d = State;
			path = d?.Path;
			return d == null ? RESULT.ERR_INVALID_HANDLE : RESULT.OK;
		}
		/// <summary>Length of the event's timeline in milliseconds.</summary>
		public RESULT getLength(out int length)
		{
			StudioState.Description d = State;
			length = d?.Length ?? 0;
			return d == null ? RESULT.ERR_INVALID_HANDLE : RESULT.OK;
		}
		public RESULT isOneshot(out bool oneshot)
		{
			StudioState.Description d = State;
			oneshot = d != null && d.Oneshot;
			return d == null ? RESULT.ERR_INVALID_HANDLE : RESULT.OK;
		}
		public RESULT is3D(out bool is3D)
		{
			StudioState.Description d = State;
			is3D = d != null && d.Is3D;
			return d == null ? RESULT.ERR_INVALID_HANDLE : RESULT.OK;
		}
		public RESULT createInstance(out EventInstance instance)
		{
			StudioState.Description d = State;
			instance = d == null ? default : StudioState.Create(d);
			return d == null ? RESULT.ERR_INVALID_HANDLE : RESULT.OK;
		}
		public RESULT getInstanceCount(out int count)
		{
			StudioState.Description d = State;
			count = d == null ? 0 : StudioState.Live.Count(i => i.Description == d);
			return d == null ? RESULT.ERR_INVALID_HANDLE : RESULT.OK;
		}
	}

	public struct EventInstance
	{
		public IntPtr handle;
		internal EventInstance(IntPtr h) { handle = h; }
		internal StudioState.Instance State { get { StudioState.Instances.TryGetValue(handle, out StudioState.Instance s); return s; } }

		public bool isValid() { return State != null; }
		public bool hasHandle() { return handle != IntPtr.Zero; }
		public void clearHandle() { handle = IntPtr.Zero; }

		public RESULT getDescription(out EventDescription description)
		{
			StudioState.Instance s = State;
			description = s == null ? default : new EventDescription(s.Description.Handle);
			return s == null ? RESULT.ERR_INVALID_HANDLE : RESULT.OK;
		}

		/// <summary>Starts from the beginning, also when already playing.</summary>
		public RESULT start()
		{
			StudioState.Instance s = State;
			if (s == null) return RESULT.ERR_INVALID_HANDLE;
			// The state becomes PLAYING at once here. In FMOD it reads STARTING until the next
			// system update.
			s.Playback = PLAYBACK_STATE.PLAYING;
			s.Position = 0f;
			StudioState.Started.Add(s.Description.Path);
			return RESULT.OK;
		}
		public RESULT stop(STOP_MODE mode)
		{
			StudioState.Instance s = State;
			if (s == null) return RESULT.ERR_INVALID_HANDLE;
			StudioState.Stop(s, mode);
			return RESULT.OK;
		}
		/// <summary>An invalid handle reads as STOPPED.</summary>
		public RESULT getPlaybackState(out PLAYBACK_STATE state)
		{
			StudioState.Instance s = State;
			state = s?.Playback ?? PLAYBACK_STATE.STOPPED;
			return s == null ? RESULT.ERR_INVALID_HANDLE : RESULT.OK;
		}
		/// <summary>Frees the instance once it has stopped (at once when it is not playing).</summary>
		public RESULT release()
		{
			StudioState.Instance s = State;
			if (s == null) return RESULT.ERR_INVALID_HANDLE;
			s.Released = true;
			StudioState.Collect(s);
			return RESULT.OK;
		}

		public RESULT setPaused(bool paused) { return With(s => s.Paused = paused); }
		public RESULT getPaused(out bool paused)
		{
			StudioState.Instance s = State;
			paused = s != null && s.Paused;
			return s == null ? RESULT.ERR_INVALID_HANDLE : RESULT.OK;
		}

		/// <summary>
		/// Any name is stored here, even one the event does not define. FMOD fails such a call with
		/// ERR_EVENT_NOTFOUND.
		/// </summary>
		public RESULT setParameterValue(string name, float value) { return With(s => s.Parameters[name] = value); }
		public RESULT getParameterValue(string name, out float value, out float finalvalue)
		{
			StudioState.Instance s = State;
			value = 0f;
			if (s != null) s.Parameters.TryGetValue(name, out value);
			// The final value is just the set value here. In FMOD it also includes automation and
			// modulation.
			finalvalue = value;
			return s == null ? RESULT.ERR_INVALID_HANDLE : RESULT.OK;
		}

		public RESULT setVolume(float volume) { return With(s => s.Volume = volume); }
		public RESULT getVolume(out float volume, out float finalvolume)
		{
			StudioState.Instance s = State;
			volume = s?.Volume ?? 0f;
			// The final volume is just the set volume here. In FMOD it is the combined volume
			// after automation and modulation.
			finalvolume = volume;
			return s == null ? RESULT.ERR_INVALID_HANDLE : RESULT.OK;
		}

		public RESULT set3DAttributes(ATTRIBUTES_3D attributes) { return With(s => s.Attributes = attributes); }
		public RESULT get3DAttributes(out ATTRIBUTES_3D attributes)
		{
			StudioState.Instance s = State;
			attributes = s?.Attributes ?? default;
			return s == null ? RESULT.ERR_INVALID_HANDLE : RESULT.OK;
		}

		/// <summary>Position in milliseconds.</summary>
		public RESULT setTimelinePosition(int position) { return With(s => s.Position = Math.Max(0, position)); }
		public RESULT getTimelinePosition(out int position)
		{
			StudioState.Instance s = State;
			position = s == null ? 0 : (int)s.Position;
			return s == null ? RESULT.ERR_INVALID_HANDLE : RESULT.OK;
		}

		public RESULT setProperty(EVENT_PROPERTY index, float value) { return With(s => s.Properties[index] = value); }
		public RESULT getProperty(EVENT_PROPERTY index, out float value)
		{
			StudioState.Instance s = State;
			value = -1f;
			if (s != null) s.Properties.TryGetValue(index, out value);
			return s == null ? RESULT.ERR_INVALID_HANDLE : RESULT.OK;
		}

		public RESULT getChannelGroup(out ChannelGroup group)
		{
			StudioState.Instance s = State;
			// Every live instance has a group here. In FMOD the call fails until the instance has
			// been created and loaded after start.
			group = s == null ? default : new ChannelGroup(s.ChannelGroup);
			return s == null ? RESULT.ERR_INVALID_HANDLE : RESULT.OK;
		}

		RESULT With(Action<StudioState.Instance> change)
		{
			StudioState.Instance s = State;
			if (s == null) return RESULT.ERR_INVALID_HANDLE;
			change(s);
			return RESULT.OK;
		}

		public override string ToString()
		{
			StudioState.Instance s = State;
			return s == null ? "EventInstance (invalid)" : "EventInstance " + s.Description.Path + " " + s.Playback;
		}
	}

	public struct Bus
	{
		public IntPtr handle;
		internal Bus(IntPtr h) { handle = h; }
		internal StudioState.BusState State { get { StudioState.Buses.TryGetValue(handle, out StudioState.BusState b); return b; } }

		public bool isValid() { return State != null; }
		public bool hasHandle() { return handle != IntPtr.Zero; }
		public void clearHandle() { handle = IntPtr.Zero; }

		public RESULT getPath(out string path)
		{
			StudioState.BusState b = State;
			path = b?.Path;
			return b == null ? RESULT.ERR_INVALID_HANDLE : RESULT.OK;
		}
		public RESULT setVolume(float volume) { return With(b => b.Volume = volume); }
		public RESULT getVolume(out float volume, out float finalvolume)
		{
			StudioState.BusState b = State;
			volume = b?.Volume ?? 0f;
			finalvolume = b == null || b.Mute ? 0f : volume;
			return b == null ? RESULT.ERR_INVALID_HANDLE : RESULT.OK;
		}
		public RESULT setMute(bool mute) { return With(b => b.Mute = mute); }
		public RESULT getMute(out bool mute)
		{
			StudioState.BusState b = State;
			mute = b != null && b.Mute;
			return b == null ? RESULT.ERR_INVALID_HANDLE : RESULT.OK;
		}
		public RESULT setPaused(bool paused) { return With(b => b.Paused = paused); }
		public RESULT getPaused(out bool paused)
		{
			StudioState.BusState b = State;
			paused = b != null && b.Paused;
			return b == null ? RESULT.ERR_INVALID_HANDLE : RESULT.OK;
		}
		/// <summary>Stops every event routed through this bus: those whose path lies under the bus's path
		/// ("bus:/Music" holds "event:/Music/..."); the master bus "bus:/" holds all.</summary>
		public RESULT stopAllEvents(STOP_MODE mode)
		{
			StudioState.BusState b = State;
			if (b == null) return RESULT.ERR_INVALID_HANDLE;
			// Membership is read from the event's path here. In FMOD an event's bus is the one it
			// is routed to in the Studio mixer, whatever folder its path names.
			foreach (StudioState.Instance s in StudioState.Live.ToArray())
				if (StudioState.OnBus(s.Description.Path, b.Path)) StudioState.Stop(s, mode);
			return RESULT.OK;
		}

		RESULT With(Action<StudioState.BusState> change)
		{
			StudioState.BusState b = State;
			if (b == null) return RESULT.ERR_INVALID_HANDLE;
			change(b);
			return RESULT.OK;
		}
	}

	// The Studio system's state: event descriptions by path, live instances, buses. It starts anew with
	// EngineDriver.Reset (a hidden asset's OnDestroy tells it) and advances once a frame.
	internal static class StudioState
	{
		internal sealed class Description
		{
			internal IntPtr Handle; internal string Path; internal int Length; internal bool Oneshot; internal bool Is3D;
		}

		internal sealed class Instance
		{
			internal IntPtr Handle; internal Description Description;
			internal PLAYBACK_STATE Playback = PLAYBACK_STATE.STOPPED;
			internal bool Paused, Released;
			internal float Position, Volume = 1f;
			internal ATTRIBUTES_3D Attributes;
			internal readonly Dictionary<string, float> Parameters = new Dictionary<string, float>();
			internal readonly Dictionary<EVENT_PROPERTY, float> Properties = new Dictionary<EVENT_PROPERTY, float>();
			internal IntPtr ChannelGroup = LowLevel.NewHandle();
			internal Transform Attached;
		}

		internal sealed class BusState { internal string Path; internal float Volume = 1f; internal bool Mute, Paused; }

		internal static readonly Dictionary<IntPtr, Description> Descriptions = new Dictionary<IntPtr, Description>();
		internal static readonly Dictionary<string, Description> DescriptionsByPath = new Dictionary<string, Description>(StringComparer.OrdinalIgnoreCase);
		internal static readonly Dictionary<IntPtr, Instance> Instances = new Dictionary<IntPtr, Instance>();
		internal static readonly List<Instance> Live = new List<Instance>();
		internal static readonly Dictionary<IntPtr, BusState> Buses = new Dictionary<IntPtr, BusState>();
		internal static readonly Dictionary<string, IntPtr> BusesByPath = new Dictionary<string, IntPtr>(StringComparer.OrdinalIgnoreCase);
		internal static readonly List<string> Started = new List<string>();
		static Session s_Session;

		static StudioState() { Engine.OnFrame += Advance; }

		sealed class Session : ScriptableObject { void OnDestroy() { if (s_Session == this) Clear(); } }

		// Called on every entry from the game: makes sure the state belongs to the current engine start.
		internal static void Touch()
		{
			if (s_Session != null) return;
			s_Session = ScriptableObject.CreateInstance<Session>();
			s_Session.name = "FMOD Studio System";
			s_Session.hideFlags = HideFlags.HideAndDontSave;
		}

		static void Clear()
		{
			s_Session = null;
			Descriptions.Clear(); DescriptionsByPath.Clear(); Instances.Clear(); Live.Clear();
			Buses.Clear(); BusesByPath.Clear(); Started.Clear();
		}

		internal static Description Describe(string path)
		{
			Touch();
			if (string.IsNullOrEmpty(path)) return null;
			if (!DescriptionsByPath.TryGetValue(path, out Description d))
			{
				d = new Description { Handle = LowLevel.NewHandle(), Path = path };
				DescriptionsByPath[path] = d;
				Descriptions[d.Handle] = d;
			}
			return d;
		}

		internal static EventInstance Create(Description d)
		{
			Touch();
			var s = new Instance { Handle = LowLevel.NewHandle(), Description = d };
			Instances[s.Handle] = s;
			Live.Add(s);
			return new EventInstance(s.Handle);
		}

		internal static Bus GetBus(string path)
		{
			Touch();
			// Any path yields a bus here, created on first use. FMOD's getBus fails for a path
			// that no loaded bank holds.
			if (!BusesByPath.TryGetValue(path, out IntPtr h))
			{
				h = LowLevel.NewHandle();
				BusesByPath[path] = h;
				Buses[h] = new BusState { Path = path };
			}
			return new Bus(h);
		}

		static string Tail(string path)
		{
			int i = path.IndexOf(":/", StringComparison.Ordinal);
			return (i < 0 ? path : path.Substring(i + 2)).Trim('/');
		}

		internal static bool OnBus(string eventPath, string busPath)
		{
			string bus = Tail(busPath);
			return bus.Length == 0 || (Tail(eventPath) + "/").StartsWith(bus + "/", StringComparison.OrdinalIgnoreCase);
		}

		internal static void Stop(Instance s, STOP_MODE mode)
		{
			// Both modes stop at once here. In FMOD, ALLOWFADEOUT first passes through STOPPING
			// while fades and releases play out, and even IMMEDIATE takes effect on the next
			// update.
			s.Playback = PLAYBACK_STATE.STOPPED;
			Collect(s);
		}

		internal static void Collect(Instance s)
		{
			if (!s.Released || s.Playback != PLAYBACK_STATE.STOPPED) return;
			Instances.Remove(s.Handle);
			Live.Remove(s);
		}

		static bool BusPaused(Instance s)
		{
			foreach (BusState b in Buses.Values) if (b.Paused && OnBus(s.Description.Path, b.Path)) return true;
			return false;
		}

		// FMOD runs on the wall clock, so the timeline follows unscaled time.
		static void Advance()
		{
			if (s_Session == null || !s_Session) return;
			foreach (Instance s in Live.ToArray())
			{
				if (s.Attached != null)
				{
					if (!s.Attached) s.Attached = null;
					else
					{
						Vector3 p = s.Attached.position, f = s.Attached.forward, u = s.Attached.up;
						s.Attributes.position = new VECTOR { x = p.x, y = p.y, z = p.z };
						s.Attributes.forward = new VECTOR { x = f.x, y = f.y, z = f.z };
						s.Attributes.up = new VECTOR { x = u.x, y = u.y, z = u.z };
					}
				}
				if (s.Playback != PLAYBACK_STATE.PLAYING || s.Paused || BusPaused(s)) continue;
				s.Position += Time.unscaledDeltaTime * 1000f;
				if (s.Description.Oneshot && s.Description.Length > 0 && s.Position >= s.Description.Length)
				{
					s.Position = s.Description.Length;
					Stop(s, STOP_MODE.IMMEDIATE);
				}
			}
		}
	}
}
