// Stand-in for Unity's SceneManager: scenes are names with empty content (scenes are not written).
// LoadSceneAsync / UnloadSceneAsync complete over frames and honour allowSceneActivation; unloading a
// scene destroys the objects that live in it; SetActiveScene raises activeSceneChanged.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.SceneManagement
{
	public enum LoadSceneMode { Single, Additive }

	public struct Scene : IEquatable<Scene>
	{
		internal int m_Handle;
		internal string m_Name;
		public string name { get { return m_Name; } }
		/// <summary>
		/// A path built from the name alone, not the scene's real asset path as in Unity.
		/// </summary>
		public string path { get { return m_Name == null ? null : "Assets/Scenes/" + m_Name + ".unity"; } }
		public int handle { get { return m_Handle; } }
		public int buildIndex { get { return SceneManager.s_BuildList.IndexOf(m_Name); } }
		public bool IsValid() { return m_Handle != 0; }
		public bool isLoaded { get { return SceneManager.s_Loaded.Contains(this); } }
		public int rootCount { get { return GetRootGameObjects().Length; } }
		public GameObject[] GetRootGameObjects() { Scene s = this; return Engine.GameObjects.Where(g => g.transform.parent == null && g.scene == s).ToArray(); }
		public bool Equals(Scene other) { return m_Handle == other.m_Handle; }
		public override bool Equals(object o) { return o is Scene s && Equals(s); }
		public override int GetHashCode() { return m_Handle; }
		public static bool operator ==(Scene a, Scene b) { return a.m_Handle == b.m_Handle; }
		public static bool operator !=(Scene a, Scene b) { return a.m_Handle != b.m_Handle; }
	}

	public static class SceneManager
	{
		/// <summary>The build's scene list, by name; index 0 is what LoadScene(0) loads. The example or a test fills it.</summary>
		public static readonly List<string> s_BuildList = new List<string>();
		internal static readonly List<Scene> s_Loaded = new List<Scene>();
		static int s_NextHandle;
		static Scene s_Active;
		public static event Action<Scene, Scene> activeSceneChanged;
		public static event Action<Scene, LoadSceneMode> sceneLoaded;
		public static event Action<Scene> sceneUnloaded;
		/// <summary>How many frames a load or unload takes.</summary>
		public static int framesPerOperation = 2;

		internal static void Reset() { activeSceneChanged = null; sceneLoaded = null; sceneUnloaded = null; s_Queue.Clear(); Engine.OnFrame -= Tick; s_Loaded.Clear(); s_Active = default(Scene); s_NextHandle = 0; }

		public static int sceneCount { get { return s_Loaded.Count; } }
		public static Scene GetSceneAt(int index) { return s_Loaded[index]; }
		public static Scene GetActiveScene()
		{
			if (!s_Active.IsValid()) { s_Active = New(s_BuildList.Count > 0 ? s_BuildList[0] : "Boot"); s_Loaded.Add(s_Active); }
			return s_Active;
		}
		public static Scene GetSceneByName(string name) { return s_Loaded.FirstOrDefault(s => s.name == name); }
		static Scene New(string name) { return new Scene { m_Handle = ++s_NextHandle, m_Name = name }; }

		public static bool SetActiveScene(Scene scene)
		{
			if (!scene.isLoaded) return false;
			Scene old = s_Active;
			s_Active = scene;
			if (old != scene) activeSceneChanged?.Invoke(old, scene);
			return true;
		}

		public static void LoadScene(int buildIndex) { LoadScene(s_BuildList[buildIndex]); }
		/// <summary>
		/// The whole load runs at once, so sceneLoaded fires before this returns, and any name is
		/// accepted. Unity loads the scene in the next frame and fails for a scene that is not in
		/// the build settings.
		/// </summary>
		public static void LoadScene(string name, LoadSceneMode mode = LoadSceneMode.Single)
		{
			Scene scene = New(name);
			if (mode == LoadSceneMode.Single)
			{
				foreach (Scene s in s_Loaded.ToArray()) Unload(s);
				s_Loaded.Add(scene);
				SetActiveScene(scene);
			}
			else s_Loaded.Add(scene);
			sceneLoaded?.Invoke(scene, mode);
		}

		public static AsyncOperation LoadSceneAsync(int buildIndex, LoadSceneMode mode = LoadSceneMode.Single) { return LoadSceneAsync(s_BuildList[buildIndex], mode); }
		public static AsyncOperation LoadSceneAsync(string name, LoadSceneMode mode = LoadSceneMode.Single) { return Queue(() => LoadScene(name, mode), true); }
		public static AsyncOperation UnloadSceneAsync(string name) { return UnloadSceneAsync(GetSceneByName(name)); }
		/// <summary>
		/// Any loaded scene can be unloaded here, even the only one, which leaves no valid active
		/// scene. Unity refuses to unload the last loaded scene.
		/// </summary>
		public static AsyncOperation UnloadSceneAsync(Scene scene) { return scene.isLoaded ? Queue(() => Unload(scene), false) : null; }

		// Operations run one at a time, as Unity's loading queue does: the queued one with the highest
		// priority starts first, and a load waiting for allowSceneActivation holds the queue.
		class Pending { public AsyncOperation op; public Action finish; public bool load; public int frames; }
		static readonly List<Pending> s_Queue = new List<Pending>();
		static AsyncOperation Queue(Action finish, bool load)
		{
			var p = new Pending { op = new AsyncOperation(), finish = finish, load = load };
			if (s_Queue.Count == 0) Engine.OnFrame += Tick;
			s_Queue.Add(p);
			return p.op;
		}
		static void Tick()
		{
			Pending p = s_Queue.FirstOrDefault(x => x.frames > 0) ?? s_Queue.OrderByDescending(x => x.op.priority).First();
			p.frames++;
			if (p.load) p.op.progress = Math.Min(0.9f, 0.9f * p.frames / Math.Max(1, framesPerOperation));
			if (p.frames < framesPerOperation || p.load && !p.op.allowSceneActivation) return;
			s_Queue.Remove(p);
			if (s_Queue.Count == 0) Engine.OnFrame -= Tick;
			p.finish();
			p.op.Complete();
		}

		static void Unload(Scene scene)
		{
			foreach (GameObject go in scene.GetRootGameObjects())
				if (!go.m_DontDestroy) go.DestroyNow();
			s_Loaded.Remove(scene);
			if (s_Active == scene)
			{
				Scene old = s_Active;
				s_Active = s_Loaded.FirstOrDefault();
				activeSceneChanged?.Invoke(old, s_Active);
			}
			sceneUnloaded?.Invoke(scene);
		}
	}
}
