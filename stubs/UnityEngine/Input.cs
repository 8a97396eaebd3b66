// Stand-in for Unity's Input: mouse, touches, keys, axes and scroll are state that the example or a test
// sets with the Set* calls; it takes effect at the next frame, and the Down / Up calls compare that frame
// with the one before, as Unity's do.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	/// <summary>
	/// Only some of Unity's key codes are listed here, each with the same number Unity gives it:
	/// for example, A is 97, UpArrow is 273 and Mouse0 is 323.
	/// </summary>
	public enum KeyCode { None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32, Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9, A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z, UpArrow = 273, DownArrow, RightArrow, LeftArrow, LeftShift = 304, LeftControl = 306, Mouse0 = 323, Mouse1, Mouse2 }
	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

	public struct Touch
	{
		public int fingerId { get; set; }
		public Vector2 position { get; set; }
		public Vector2 deltaPosition { get; set; }
		public TouchPhase phase { get; set; }
		public int tapCount { get; set; }
	}

	public static class Input
	{
		static Vector3 s_NextMouse, s_Mouse;
		static Vector2 s_NextScroll, s_Scroll;
		static readonly HashSet<int> s_NextButtons = new HashSet<int>(), s_Buttons = new HashSet<int>(), s_PrevButtons = new HashSet<int>();
		static readonly HashSet<KeyCode> s_NextKeys = new HashSet<KeyCode>(), s_Keys = new HashSet<KeyCode>(), s_PrevKeys = new HashSet<KeyCode>();
		static readonly Dictionary<string, float> s_NextAxes = new Dictionary<string, float>(), s_Axes = new Dictionary<string, float>();
		static Touch[] s_NextTouches = new Touch[0], s_Touches = new Touch[0];

		// --- set by the example or a test, for the next frame ---
		public static void SetMousePosition(Vector3 position) { s_NextMouse = position; }
		public static void SetMouseButton(int button, bool down) { if (down) s_NextButtons.Add(button); else s_NextButtons.Remove(button); }
		public static void SetMouseScroll(Vector2 delta) { s_NextScroll = delta; }
		public static void SetKey(KeyCode key, bool down) { if (down) s_NextKeys.Add(key); else s_NextKeys.Remove(key); }
		public static void SetAxis(string axis, float value) { s_NextAxes[axis] = value; }
		public static void SetTouches(params Touch[] touches) { s_NextTouches = touches ?? new Touch[0]; }

		internal static void BeginFrame()
		{
			s_Mouse = s_NextMouse; s_Scroll = s_NextScroll; s_NextScroll = Vector2.zero;
			s_PrevButtons.Clear(); s_PrevButtons.UnionWith(s_Buttons); s_Buttons.Clear(); s_Buttons.UnionWith(s_NextButtons);
			s_PrevKeys.Clear(); s_PrevKeys.UnionWith(s_Keys); s_Keys.Clear(); s_Keys.UnionWith(s_NextKeys);
			s_Axes.Clear(); foreach (var p in s_NextAxes) s_Axes[p.Key] = p.Value;
			s_Touches = s_NextTouches.ToArray();
		}
		internal static void Reset()
		{
			s_NextMouse = s_Mouse = Vector3.zero; s_NextScroll = s_Scroll = Vector2.zero;
			s_NextButtons.Clear(); s_Buttons.Clear(); s_PrevButtons.Clear(); s_NextKeys.Clear(); s_Keys.Clear(); s_PrevKeys.Clear();
			s_NextAxes.Clear(); s_Axes.Clear(); s_NextTouches = s_Touches = new Touch[0];
		}

		/// <summary>
		/// This property can be set in this stub, whereas Unity's mousePresent is read-only; it
		/// stays true until a test changes it.
		/// </summary>
		public static bool mousePresent { get; set; } = true;
		public static bool multiTouchEnabled { get; set; } = true;
		public static bool simulateMouseWithTouches { get; set; } = true;
		public static Vector3 mousePosition { get { return s_Mouse; } }
		public static Vector2 mouseScrollDelta { get { return s_Scroll; } }
		public static bool GetMouseButton(int button) { return s_Buttons.Contains(button); }
		public static bool GetMouseButtonDown(int button) { return s_Buttons.Contains(button) && !s_PrevButtons.Contains(button); }
		public static bool GetMouseButtonUp(int button) { return !s_Buttons.Contains(button) && s_PrevButtons.Contains(button); }
		public static bool GetKey(KeyCode key) { return s_Keys.Contains(key); }
		public static bool GetKeyDown(KeyCode key) { return s_Keys.Contains(key) && !s_PrevKeys.Contains(key); }
		public static bool GetKeyUp(KeyCode key) { return !s_Keys.Contains(key) && s_PrevKeys.Contains(key); }
		/// <summary>
		/// An axis that was never set gives 0 in this stub, whereas Unity throws an
		/// ArgumentException for an axis missing from its input settings. No smoothing is applied,
		/// so GetAxisRaw gives the same value as GetAxis, unlike Unity, where only GetAxisRaw skips
		/// smoothing.
		/// </summary>
		public static float GetAxis(string axis) { return s_Axes.TryGetValue(axis, out float v) ? v : 0f; }
		public static float GetAxisRaw(string axis) { return GetAxis(axis); }
		public static int touchCount { get { return s_Touches.Length; } }
		public static Touch[] touches { get { return s_Touches.ToArray(); } }
		public static Touch GetTouch(int index) { return s_Touches[index]; }
	}
}
