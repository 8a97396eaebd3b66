// Stand-in for the Unity player loop: it calls the game's messages (Awake, OnEnable, Start, Update,
// LateUpdate, FixedUpdate, OnDisable, OnDestroy, OnApplicationPause), runs coroutines, gives serialized
// fields Unity's default values, clones hierarchies for Instantiate and destroys at the end of a frame.
// EngineDriver is the one public class that steps frames; it creates nothing by itself.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public static class EngineDriver
	{
		/// <summary>Steps one frame of dt seconds (unscaled).</summary>
		public static void Step(float dt = 1f / 60f) { Engine.Frame(dt); }
		public static void Step(int frames, float dt) { for (int i = 0; i < frames; i++) Engine.Frame(dt); }
		/// <summary>Steps frames until done() holds; false when maxFrames pass first.</summary>
		public static bool RunUntil(Func<bool> done, int maxFrames = 10000, float dt = 1f / 60f)
		{
			for (int i = 0; i < maxFrames; i++) { if (done()) return true; Engine.Frame(dt); }
			return done();
		}
		/// <summary>Sends OnApplicationPause(paused) to every active behaviour.</summary>
		public static void ApplicationPause(bool paused) { Engine.Broadcast("OnApplicationPause", paused); }
		/// <summary>Destroys every object and asset and resets time, input and scenes: a new start.</summary>
		public static void Reset() { Engine.Reset(); }
	}

	internal static class Engine
	{
		internal static readonly List<GameObject> GameObjects = new List<GameObject>();
		internal static readonly List<ScriptableObject> Assets = new List<ScriptableObject>();
		internal static readonly List<Coroutine> Coroutines = new List<Coroutine>();
		internal static event Action OnFrame;
		static readonly List<(Object obj, float time)> s_Destroys = new List<(Object, float)>();
		static readonly Dictionary<(Type, string), MethodInfo> s_Methods = new Dictionary<(Type, string), MethodInfo>();

		internal static void Reset()
		{
			// Objects created while others are destroyed (an OnDestroy reaching for a singleton) go in a later pass.
			for (int pass = 0; pass < 4 && GameObjects.Count > 0; pass++)
				foreach (GameObject go in GameObjects.ToArray()) if (go.transform.m_Parent == null) go.DestroyNow();
			foreach (ScriptableObject so in Assets.ToArray()) so.DestroyNow();
			GameObjects.Clear(); Assets.Clear(); Coroutines.Clear(); s_Destroys.Clear(); s_Started = false;
			Time.Reset(); Input.Reset(); SceneManagement.SceneManager.Reset(); PlayerPrefs.Reset(); Resources.table.Clear(); Application.Reset(); Shader.Reset(); Social.reported.Clear(); iOS.Device.generation = iOS.DeviceGeneration.Unknown;
		}

		internal static MethodInfo Find(Type type, string name)
		{
			if (s_Methods.TryGetValue((type, name), out MethodInfo m)) return m;
			for (Type t = type; t != null && t != typeof(object) && m == null; t = t.BaseType)
				m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
					.Where(x => x.Name == name && x.GetParameters().Length <= 1 && !x.IsGenericMethodDefinition)
					.OrderBy(x => x.GetParameters().Length).FirstOrDefault();
			return s_Methods[(type, name)] = m;
		}

		internal static object Call(Object target, string name, object arg = null)
		{
			MethodInfo m = Find(target.GetType(), name);
			if (m == null) return null;
			object[] args = m.GetParameters().Length == 0 ? null : new[] { arg };
			object result;
			try { result = m.Invoke(target, args); }
			catch (TargetInvocationException e) { System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw(); throw; }
			// An IEnumerator returned by Awake or OnEnable is started as a coroutine here, as one
			// from Start is; Unity runs only Start of these three as a coroutine.
			if (result is IEnumerator routine && target is MonoBehaviour mb && (name == "Start" || name == "Awake" || name == "OnEnable"))
				StartCoroutine(mb, routine);
			return result;
		}

		internal static void SendMessage(GameObject go, string name, object value)
		{
			foreach (Component c in go.m_Components.ToArray())
				if (!(c is Behaviour b) || b.enabled) Call(c, name, value);
		}

		internal static void Broadcast(string name, object arg)
		{
			foreach (Behaviour b in LiveBehaviours()) Call(b, name, arg);
			foreach (ScriptableObject so in Assets.ToArray()) Call(so, name, arg);
		}

		internal static void Activate(Component c)
		{
			if (!c.m_Awoken) { c.m_Awoken = true; Call(c, "Awake"); }
			if (c is Behaviour b && b.enabled && !c.m_Destroyed && c.m_GameObject.activeInHierarchy) Call(c, "OnEnable");
		}

		internal static void ActiveChanged(GameObject go, bool nowActive)
		{
			foreach (GameObject g in go.Hierarchy(true).ToArray())
			{
				if (g != go && !g.activeSelf) continue;
				foreach (Component c in g.m_Components.ToArray())
				{
					if (c.m_Destroyed) continue;
					if (nowActive) Activate(c);
					else
					{
						if (c is Behaviour b && b.enabled && c.m_Awoken) Call(c, "OnDisable");
						if (c is MonoBehaviour mb) StopCoroutines(mb, x => true);
					}
				}
			}
		}

		internal static void DestroyComponent(Component c, bool active)
		{
			if (c.m_Destroyed) return;
			if (active && c is Behaviour b && b.enabled && c.m_Awoken) Call(c, "OnDisable");
			if (c.m_Awoken) Call(c, "OnDestroy");
			if (c is MonoBehaviour mb) StopCoroutines(mb, x => true);
			c.m_Destroyed = true;
			c.m_GameObject.m_Components.Remove(c);
		}

		internal static void ScheduleDestroy(Object obj, float t) { s_Destroys.Add((obj, Time.time + t)); }

		static IEnumerable<Behaviour> LiveBehaviours()
		{
			foreach (GameObject go in GameObjects.ToArray())
			{
				if (go.m_Destroyed || !go.activeInHierarchy) continue;
				foreach (Component c in go.m_Components.ToArray())
					if (c is Behaviour b && !c.m_Destroyed && b.enabled && c.m_Awoken && go.activeInHierarchy) yield return b;
			}
		}

		static bool s_Started;
		static List<MethodInfo> s_Initializers;

		// The [RuntimeInitializeOnLoadMethod] methods of the game, run once a start, on its first frame.
		static void RunInitializers()
		{
			if (s_Initializers == null)
				s_Initializers = AppDomain.CurrentDomain.GetAssemblies()
					.Where(a => !a.IsDynamic && !a.FullName.StartsWith("System") && !a.FullName.StartsWith("Microsoft") && !a.FullName.StartsWith("xunit"))
					.SelectMany(a => { try { return a.GetTypes(); } catch (ReflectionTypeLoadException e) { return e.Types.Where(t => t != null).ToArray(); } })
					.SelectMany(t => t.GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					.Where(m => m.IsDefined(typeof(RuntimeInitializeOnLoadMethodAttribute), false))
					.OrderBy(m => m.GetCustomAttribute<RuntimeInitializeOnLoadMethodAttribute>().loadType == RuntimeInitializeLoadType.BeforeSceneLoad ? 0 : 1)
					.ToList();
			foreach (MethodInfo m in s_Initializers) m.Invoke(null, null);
		}

		internal static void Frame(float dt)
		{
			if (!s_Started) { s_Started = true; RunInitializers(); }
			Time.Advance(dt);
			Input.BeginFrame();
			// Fixed steps run before the Start loops below, so a behaviour can get its first
			// FixedUpdate before its Start; Unity calls Start before a script's first FixedUpdate.
			while (Time.fixedTime + Time.fixedDeltaTime <= Time.time)
			{
				Time.BeginFixed();
				foreach (Behaviour b in LiveBehaviours()) Call(b, "FixedUpdate");
				Resume(y => y is WaitForFixedUpdate);
				Time.EndFixed();
			}
			foreach (Behaviour b in LiveBehaviours())
			{
				if (b is MonoBehaviour mb && !mb.m_Started) { mb.m_Started = true; Call(b, "Start"); }
			}
			foreach (Behaviour b in LiveBehaviours())
			{
				if (b is MonoBehaviour mb && !mb.m_Started) { mb.m_Started = true; Call(b, "Start"); }
				if (b.isActiveAndEnabled && !b.m_Destroyed) Call(b, "Update");
			}
			Resume(y => !(y is WaitForEndOfFrame || y is WaitForFixedUpdate));
			OnFrame?.Invoke();
			foreach (Behaviour b in LiveBehaviours()) Call(b, "LateUpdate");
			// Each enabled camera renders: the scripts on its object get OnPreRender and OnPostRender.
			foreach (Behaviour cam in LiveBehaviours()) if (cam is Camera) Render(cam.gameObject);
			Resume(y => y is WaitForEndOfFrame);
			// Due destroys happen only here, after LateUpdate, the camera messages and the
			// WaitForEndOfFrame coroutines. Unity destroys after the update loop but before
			// rendering, so OnPreRender and OnPostRender here can still reach objects that Unity
			// would already have removed.
			foreach (var d in s_Destroys.ToArray())
				if (d.time <= Time.time) { s_Destroys.Remove(d); if (d.obj) d.obj.DestroyNow(); }
			Coroutines.RemoveAll(c => c.m_Done);
		}

		static void Render(GameObject go)
		{
			foreach (string message in new[] { "OnPreRender", "OnPostRender" })
				foreach (Component c in go.m_Components.ToArray())
					if (c is Behaviour b && b.enabled && !c.m_Destroyed) Call(c, message);
		}

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
		{
			if (routine == null) throw new NullReferenceException("routine is null");
			var c = new Coroutine(owner, routine);
			Coroutines.Add(c);
			c.Step();
			return c;
		}

		internal static void StopCoroutines(MonoBehaviour owner, Func<Coroutine, bool> which)
		{
			foreach (Coroutine c in Coroutines.ToArray()) if (c.m_Owner == owner && which(c)) c.m_Done = true;
		}

		static void Resume(Func<object, bool> kind)
		{
			foreach (Coroutine c in Coroutines.ToArray())
				if (!c.m_Done && (c.m_Started < Time.frameCount || c.m_Waiting is WaitForEndOfFrame) && kind(c.m_Waiting) && c.Ready()) c.Step();
		}

		// --- serialization --------------------------------------------------------------------------

		internal static IEnumerable<FieldInfo> SerializedFields(Type type)
		{
			for (Type t = type; t != null && t != typeof(object) && t != typeof(Object); t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (!f.IsInitOnly && !f.IsNotSerialized && (f.IsPublic || f.IsDefined(typeof(SerializeField), false)) && !f.IsDefined(typeof(System.Runtime.CompilerServices.CompilerGeneratedAttribute), false))
						yield return f;
		}

		static bool IsSerializableClass(Type t)
		{
			return t.IsClass && !typeof(Object).IsAssignableFrom(t) && t.IsSerializable && !t.IsAbstract && t != typeof(string) && !typeof(Delegate).IsAssignableFrom(t) && t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null;
		}

		internal static void FillSerializedDefaults(object target, int depth = 0)
		{
			if (depth > 7) return;
			foreach (FieldInfo f in SerializedFields(target.GetType()))
			{
				object v = f.GetValue(target);
				Type t = f.FieldType;
				if (v == null)
				{
					if (t == typeof(string)) v = "";
					else if (t.IsArray && t.GetArrayRank() == 1) v = Array.CreateInstance(t.GetElementType(), 0);
					else if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) v = Activator.CreateInstance(t);
					else if (IsSerializableClass(t)) v = Activator.CreateInstance(t, true);
					if (v != null) f.SetValue(target, v);
				}
				if (v != null && IsSerializableClass(t)) FillSerializedDefaults(v, depth + 1);
				else if (t.IsValueType && !t.IsPrimitive && !t.IsEnum && t.IsSerializable && (t.Namespace == null || !t.Namespace.StartsWith("UnityEngine") && !t.Namespace.StartsWith("System"))) { FillSerializedDefaults(v, depth + 1); f.SetValue(target, v); }
			}
		}

		// --- Instantiate ------------------------------------------------------------------------------

		internal static Object Clone(Object original, Transform parent, bool worldPositionStays, Vector3? position, Quaternion? rotation)
		{
			if (!original) throw new ArgumentException("The Object you want to instantiate is null.");
			if (original is ScriptableObject so)
			{
				var copy = (ScriptableObject)Activator.CreateInstance(so.GetType(), true);
				CopyFields(so, copy, new Dictionary<object, object>());
				copy.name = so.name + "(Clone)";
				Assets.Add(copy);
				Call(copy, "Awake"); Call(copy, "OnEnable");
				return copy;
			}
			GameObject source = original as GameObject ?? ((Component)original).gameObject;
			var map = new Dictionary<object, object>();
			GameObject clone = CloneTree(source, map);
			clone.name = source.name + "(Clone)";
			Transform t = clone.transform;
			if (parent != null) { t.m_Parent = parent; parent.m_Children.Add(t); }
			if (position.HasValue) { t.position = position.Value; t.rotation = rotation.Value; }
			else if (parent != null && worldPositionStays) { t.position = source.transform.position; t.rotation = source.transform.rotation; }
			foreach (var pair in map)
				if (pair.Key is Component c && c.GetType() != typeof(Transform)) CopyFields(c, pair.Value, map);
			if (clone.activeInHierarchy)
				foreach (GameObject g in clone.Hierarchy(false).ToArray())
					foreach (Component c in g.m_Components.ToArray()) Activate(c);
			return original is GameObject ? clone : (Object)map[original];
		}

		static GameObject CloneTree(GameObject source, Dictionary<object, object> map)
		{
			var go = new GameObject(source.name, source.transform is RectTransform ? new[] { typeof(RectTransform) } : new Type[0]);
			go.SetActiveSilently(source.activeSelf);
			go.layer = source.layer; go.tag = source.tag;
			map[source] = go; map[source.transform] = go.transform;
			Transform st = source.transform, t = go.transform;
			t.localPosition = st.localPosition; t.localRotation = st.localRotation; t.localScale = st.localScale;
			if (st is RectTransform srt)
			{
				var rt = (RectTransform)t;
				rt.anchorMin = srt.anchorMin; rt.anchorMax = srt.anchorMax; rt.pivot = srt.pivot; rt.sizeDelta = srt.sizeDelta;
			}
			foreach (Component c in source.m_Components)
			{
				if (c is Transform || c.m_Destroyed) continue;
				var copy = (Component)Activator.CreateInstance(c.GetType(), true);
				copy.m_GameObject = go;
				if (c is Behaviour b) ((Behaviour)copy).SetEnabledSilently(b.enabled);
				go.m_Components.Add(copy);
				map[c] = copy;
			}
			foreach (Transform child in st.m_Children)
			{
				GameObject cg = CloneTree(child.gameObject, map);
				cg.transform.m_Parent = t; t.m_Children.Add(cg.transform);
			}
			return go;
		}

		static void CopyFields(object from, object to, Dictionary<object, object> map)
		{
			foreach (FieldInfo f in SerializedFields(from.GetType())) f.SetValue(to, CopyValue(f.GetValue(from), map));
		}

		static object CopyValue(object v, Dictionary<object, object> map)
		{
			if (v == null) return null;
			if (v is Object o) return map.TryGetValue(o, out object m) ? m : o;
			Type t = v.GetType();
			if (t.IsPrimitive || t.IsEnum || v is string || typeof(Delegate).IsAssignableFrom(t)) return v;
			if (v is Array a)
			{
				Array copy = Array.CreateInstance(t.GetElementType(), a.Length);
				for (int i = 0; i < a.Length; i++) copy.SetValue(CopyValue(a.GetValue(i), map), i);
				return copy;
			}
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
			{
				var list = (IList)Activator.CreateInstance(t);
				foreach (object e in (IList)v) list.Add(CopyValue(e, map));
				return list;
			}
			if (t.IsValueType)
			{
				if (t.Namespace == "UnityEngine") return v;
				object boxed = v;
				CopyFields(v, boxed = Activator.CreateInstance(t), map);
				return boxed;
			}
			if (!t.IsSerializable) return v;
			object obj = Activator.CreateInstance(t, true);
			CopyFields(v, obj, map);
			return obj;
		}
	}
}
