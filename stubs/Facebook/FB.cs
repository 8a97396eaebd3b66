// Stand-in for the Facebook SDK for Unity (namespace Facebook.Unity): a sign-in service that initialises
// locally, calls back at once and records what was called; nothing goes over the network.
using System.Collections.Generic;
using UnityEngine;

namespace Facebook.Unity
{
	public delegate void InitDelegate();
	public delegate void HideUnityDelegate(bool isUnityShown);

	public sealed class FB
	{
		static readonly List<string> s_Calls = new List<string>();
		static Session s_Session;

		sealed class Session : ScriptableObject { void OnDestroy() { if (s_Session == this) { s_Session = null; IsInitialized = false; s_Calls.Clear(); } } }

		// Ties the state to the current engine start: EngineDriver.Reset destroys the hidden asset.
		static void Touch()
		{
			if (s_Session != null) return;
			IsInitialized = false; s_Calls.Clear();
			s_Session = ScriptableObject.CreateInstance<Session>();
			s_Session.name = "Facebook SDK";
			s_Session.hideFlags = HideFlags.HideAndDontSave;
		}

		public static bool IsInitialized { get; private set; }
		public static bool IsLoggedIn { get { return false; } }
		public static string AppId { get; private set; } = "";

		/// <summary>What the game called, in order: "Init", "ActivateApp".</summary>
		public static IReadOnlyList<string> Calls { get { Touch(); return s_Calls.ToArray(); } }

		/// <summary>Initialises at once and calls onInitComplete; onHideUnity is kept for the SDK's own
		/// screens, which this stand-in never shows.</summary>
		public static void Init(InitDelegate onInitComplete = null, HideUnityDelegate onHideUnity = null, string authResponse = null)
		{
			Touch();
			s_Calls.Add("Init");
			IsInitialized = true;
			onInitComplete?.Invoke();
		}

		public static void Init(string appId, InitDelegate onInitComplete = null, HideUnityDelegate onHideUnity = null)
		{
			AppId = appId ?? "";
			Init(onInitComplete, onHideUnity);
		}

		/// <summary>Logs an app activation (recorded); the SDK must be initialised first.</summary>
		public static void ActivateApp()
		{
			Touch();
			if (!IsInitialized) { Debug.LogError("Facebook SDK: ActivateApp called before Init"); return; }
			s_Calls.Add("ActivateApp");
		}
	}
}
