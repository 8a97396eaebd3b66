// Stand-in for Unity's runtime services: Time, Application (persistentDataPath under the folder named by
// UNITY_PERSISTENT_DATA_PATH, else the system's temp folder; Quit and OpenURL recorded), Screen, Cursor,
// PlayerPrefs (kept in a file under persistentDataPath), Debug (to the console), JsonUtility, Resources
// (Load from a table the example or a test fills) and SystemInfo.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.Json;

namespace UnityEngine
{
	public static class Time
	{
		public static float time { get; private set; }
		public static float deltaTime { get; private set; }
		public static float unscaledTime { get; private set; }
		public static float unscaledDeltaTime { get; private set; }
		/// <summary>
		/// This advances only by the dt handed to Advance, not by the wall clock as in Unity.
		/// </summary>
		public static float realtimeSinceStartup { get; private set; }
		/// <summary>
		/// This is the same as time, because no scene load resets it here, unlike Unity.
		/// </summary>
		public static float timeSinceLevelLoad { get { return time; } }
		public static float fixedTime { get; private set; }
		public static float fixedDeltaTime { get; set; } = 0.02f;
		public static float timeScale { get; set; } = 1f;
		public static int frameCount { get; private set; }
		static float s_FrameDelta;
		internal static void Advance(float dt)
		{
			frameCount++;
			unscaledDeltaTime = dt; unscaledTime += dt; realtimeSinceStartup += dt;
			s_FrameDelta = deltaTime = dt * timeScale;
			time += deltaTime;
		}
		internal static void BeginFixed() { fixedTime += fixedDeltaTime; deltaTime = fixedDeltaTime; }
		internal static void EndFixed() { deltaTime = s_FrameDelta; }
		internal static void Reset() { time = deltaTime = unscaledTime = unscaledDeltaTime = realtimeSinceStartup = fixedTime = 0f; frameCount = 0; timeScale = 1f; }
	}

	public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13, LinuxEditor = 16 }
	public enum SystemLanguage { Afrikaans, Arabic, Basque, Belarusian, Bulgarian, Catalan, Chinese, Czech, Danish, Dutch, English, Estonian, Faroese, Finnish, French, German, Greek, Hebrew, Icelandic = 19, Indonesian, Italian, Japanese, Korean, Latvian, Lithuanian, Norwegian, Polish, Portuguese, Romanian, Russian, SerboCroatian, Slovak, Slovenian, Spanish, Swedish, Thai, Turkish, Ukrainian, Vietnamese, ChineseSimplified, ChineseTraditional, Unknown }

	public static class Application
	{
		public static bool isPlaying { get; set; } = true;
		/// <summary>
		/// These are fixed, settable values, not the real device as in Unity, where they are
		/// read-only.
		/// </summary>
		public static RuntimePlatform platform { get; set; } = RuntimePlatform.LinuxPlayer;
		public static bool isMobilePlatform { get { return platform == RuntimePlatform.Android || platform == RuntimePlatform.IPhonePlayer; } }
		public static int targetFrameRate { get; set; } = -1;
		public static string version { get; set; } = "1.0";
		public static string identifier { get; set; } = "com.game.puzzle";
		public static SystemLanguage systemLanguage { get; set; } = SystemLanguage.English;
		public static string persistentDataPath
		{
			get
			{
				string path = Environment.GetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH");
				if (string.IsNullOrEmpty(path)) path = Path.Combine(Path.GetTempPath(), "unity-persistent-data");
				Directory.CreateDirectory(path);
				return path;
			}
		}
		/// <summary>
		/// This folder lies under persistentDataPath, unlike Unity, where it is in the game's data
		/// folder.
		/// </summary>
		public static string streamingAssetsPath { get { return Path.Combine(persistentDataPath, "StreamingAssets"); } }
		/// <summary>Set by Quit: the stand-in records the request and does not end the process.</summary>
		public static bool quitRequested { get; private set; }
		public static readonly List<string> openedURLs = new List<string>();
		internal static void Reset() { quitRequested = false; openedURLs.Clear(); targetFrameRate = -1; platform = RuntimePlatform.LinuxPlayer; isPlaying = true; Screen.sleepTimeout = SleepTimeout.SystemSetting; }
		/// <summary>
		/// This sends OnApplicationQuit and saves PlayerPrefs within the call and leaves the
		/// process running, unlike Unity.
		/// </summary>
		public static void Quit() { quitRequested = true; Engine.Broadcast("OnApplicationQuit", null); PlayerPrefs.Save(); }
		public static void OpenURL(string url) { openedURLs.Add(url); }
	}

	public static class SleepTimeout { public const int NeverSleep = -1; public const int SystemSetting = -2; }

	public struct Resolution { public int width; public int height; public int refreshRate; }

	public static class Screen
	{
		public static int width { get; set; } = 1920;
		public static int height { get; set; } = 1080;
		public static float dpi { get; set; } = 96f;
		public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;
		public static bool fullScreen { get; set; } = true;
		/// <summary>
		/// The refresh rate is always 60 here, whatever the display.
		/// </summary>
		public static Resolution currentResolution { get { return new Resolution { width = width, height = height, refreshRate = 60 }; } }
		/// <summary>
		/// The new size applies at once, whereas Unity switches at the end of the frame.
		/// </summary>
		public static void SetResolution(int w, int h, bool full) { width = w; height = h; fullScreen = full; }
	}

	public enum CursorMode { Auto, ForceSoftware }
	public enum CursorLockMode { None, Locked, Confined }
	public static class Cursor
	{
		public static bool visible { get; set; } = true;
		public static CursorLockMode lockState { get; set; }
		/// <summary>The texture last set, kept so a test can read it.</summary>
		public static Texture2D texture { get; private set; }
		public static Vector2 hotspot { get; private set; }
		public static void SetCursor(Texture2D tex, Vector2 hot, CursorMode mode) { texture = tex; hotspot = hot; }
	}

	public enum LogType { Error, Assert, Warning, Log, Exception }

	public static class Debug
	{
		public static bool isDebugBuild { get; set; } = true;
		public static event Action<string, LogType> logged;
		static void Write(LogType type, object message)
		{
			string text = message == null ? "Null" : message.ToString();
			(type == LogType.Log ? Console.Out : Console.Error).WriteLine((type == LogType.Log ? "" : type + ": ") + text);
			logged?.Invoke(text, type);
		}
		public static void Log(object message) { Write(LogType.Log, message); }
		/// <summary>
		/// The context argument is ignored in every overload here, whereas Unity uses it to point
		/// at the object in the Editor.
		/// </summary>
		public static void Log(object message, Object context) { Write(LogType.Log, message); }
		public static void LogFormat(string format, params object[] args) { Write(LogType.Log, string.Format(format, args)); }
		public static void LogWarning(object message) { Write(LogType.Warning, message); }
		public static void LogWarning(object message, Object context) { Write(LogType.Warning, message); }
		public static void LogWarningFormat(string format, params object[] args) { Write(LogType.Warning, string.Format(format, args)); }
		public static void LogWarningFormat(Object context, string format, params object[] args) { Write(LogType.Warning, string.Format(format, args)); }
		public static void LogError(object message) { Write(LogType.Error, message); }
		public static void LogError(object message, Object context) { Write(LogType.Error, message); }
		public static void LogErrorFormat(string format, params object[] args) { Write(LogType.Error, string.Format(format, args)); }
		public static void LogErrorFormat(Object context, string format, params object[] args) { Write(LogType.Error, string.Format(format, args)); }
		public static void LogException(Exception e) { Write(LogType.Exception, e); }
		public static void Assert(bool condition) { if (!condition) Write(LogType.Assert, "Assertion failed"); }
		public static void Assert(bool condition, object message) { if (!condition) Write(LogType.Assert, message); }
		/// <summary>
		/// DrawLine and DrawRay draw nothing here, whereas in Unity they draw in the Scene view.
		/// </summary>
		public static void DrawLine(Vector3 start, Vector3 end) { }
		public static void DrawLine(Vector3 start, Vector3 end, Color color) { }
		public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration) { }
		public static void DrawRay(Vector3 start, Vector3 dir) { }
		public static void DrawRay(Vector3 start, Vector3 dir, Color color) { }
		public static void DrawRay(Vector3 start, Vector3 dir, Color color, float duration) { }
	}

	public static class PlayerPrefs
	{
		static Dictionary<string, string> s_Values;
		static string FilePath { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.json"); } }
		static Dictionary<string, string> Values
		{
			get
			{
				if (s_Values == null)
					s_Values = File.Exists(FilePath) ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(FilePath)) : new Dictionary<string, string>();
				return s_Values;
			}
		}
		internal static void Reset() { s_Values = null; }
		public static bool HasKey(string key) { return Values.ContainsKey(key); }
		public static void DeleteKey(string key) { Values.Remove(key); }
		public static void DeleteAll() { Values.Clear(); }
		public static void SetString(string key, string value) { Values[key] = "s" + value; }
		public static void SetInt(string key, int value) { Values[key] = "i" + value.ToString(CultureInfo.InvariantCulture); }
		public static void SetFloat(string key, float value) { Values[key] = "f" + value.ToString("R", CultureInfo.InvariantCulture); }
		static string Get(string key, char kind) { return Values.TryGetValue(key, out string v) && v.Length > 0 && v[0] == kind ? v.Substring(1) : null; }
		public static string GetString(string key, string defaultValue = "") { return Get(key, 's') ?? defaultValue; }
		public static int GetInt(string key, int defaultValue = 0) { string v = Get(key, 'i'); return v == null ? defaultValue : int.Parse(v, CultureInfo.InvariantCulture); }
		public static float GetFloat(string key, float defaultValue = 0f) { string v = Get(key, 'f'); return v == null ? defaultValue : float.Parse(v, CultureInfo.InvariantCulture); }
		public static void Save() { File.WriteAllText(FilePath, JsonSerializer.Serialize(Values)); }
	}

	public static class JsonUtility
	{
		public static string ToJson(object obj) { return ToJson(obj, false); }
		public static string ToJson(object obj, bool prettyPrint)
		{
			if (obj == null) return "";
			return JsonSerializer.Serialize(ToTree(obj), new JsonSerializerOptions { WriteIndented = prettyPrint });
		}
		static object ToTree(object v)
		{
			if (v == null || v is string || v.GetType().IsPrimitive) return v;
			if (v.GetType().IsEnum) return Convert.ToInt32(v);
			if (v is System.Collections.IList list) return list.Cast<object>().Select(ToTree).ToList();
			var d = new Dictionary<string, object>();
			foreach (FieldInfo f in Engine.SerializedFields(v.GetType())) d[f.Name] = ToTree(f.GetValue(v));
			return d;
		}
		public static T FromJson<T>(string json) { return (T)FromJson(json, typeof(T)); }
		public static object FromJson(string json, Type type)
		{
			if (string.IsNullOrEmpty(json)) return null;
			object obj = Activator.CreateInstance(type, true);
			using (JsonDocument doc = JsonDocument.Parse(json)) Fill(obj, doc.RootElement);
			return obj;
		}
		public static void FromJsonOverwrite(string json, object obj) { using (JsonDocument doc = JsonDocument.Parse(json)) Fill(obj, doc.RootElement); }
		static void Fill(object obj, JsonElement e)
		{
			if (e.ValueKind != JsonValueKind.Object) throw new ArgumentException("JSON must represent an object type.");
			foreach (FieldInfo f in Engine.SerializedFields(obj.GetType()))
				if (e.TryGetProperty(f.Name, out JsonElement v)) f.SetValue(obj, Read(v, f.FieldType));
		}
		static object Read(JsonElement v, Type t)
		{
			if (v.ValueKind == JsonValueKind.Null) return null;
			if (t == typeof(string)) return v.GetString();
			if (t.IsEnum) return Enum.ToObject(t, v.GetInt32());
			if (t.IsPrimitive) return t == typeof(bool) ? v.GetBoolean() : Convert.ChangeType(v.GetDouble(), t, CultureInfo.InvariantCulture);
			if (t.IsArray)
			{
				var items = v.EnumerateArray().Select(x => Read(x, t.GetElementType())).ToArray();
				Array a = Array.CreateInstance(t.GetElementType(), items.Length);
				for (int i = 0; i < items.Length; i++) a.SetValue(items[i], i);
				return a;
			}
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
			{
				var list = (System.Collections.IList)Activator.CreateInstance(t);
				foreach (JsonElement x in v.EnumerateArray()) list.Add(Read(x, t.GetGenericArguments()[0]));
				return list;
			}
			object o = Activator.CreateInstance(t, true);
			if (typeof(System.Collections.IDictionary).IsAssignableFrom(t)) return o;
			Fill(o, v);
			return o;
		}
	}

	public static class Resources
	{
		/// <summary>What Resources.Load finds: the example or a test fills it, by path.</summary>
		public static readonly Dictionary<string, Object> table = new Dictionary<string, Object>();
		public static T Load<T>(string path) where T : Object { return table.TryGetValue(path, out Object o) ? o as T : null; }
		public static Object Load(string path) { return table.TryGetValue(path, out Object o) ? o : null; }
		public static T[] FindObjectsOfTypeAll<T>() where T : Object
		{
			var all = new List<Object>();
			foreach (GameObject go in Engine.GameObjects) { all.Add(go); all.AddRange(go.m_Components); }
			all.AddRange(Engine.Assets);
			all.AddRange(table.Values);
			return all.Where(o => o).Distinct().OfType<T>().ToArray();
		}
		/// <summary>
		/// Nothing is unloaded here, and the operation comes back already complete.
		/// </summary>
		public static AsyncOperation UnloadUnusedAssets() { var op = new AsyncOperation(); op.Complete(); return op; }
	}

	public static class SystemInfo
	{
		/// <summary>
		/// These are fixed values, settable for tests, not read from the machine as in Unity; only
		/// processorCount is real.
		/// </summary>
		public static string deviceModel { get; set; } = "Desktop";
		public static string deviceName { get; set; } = "Desktop";
		public static string operatingSystem { get; set; } = Environment.OSVersion.ToString();
		public static string deviceUniqueIdentifier { get; set; } = "0";
		public static int systemMemorySize { get; set; } = 8192;
		public static int graphicsMemorySize { get; set; } = 2048;
		public static int processorCount { get { return Environment.ProcessorCount; } }
		public static string graphicsDeviceName { get; set; } = "Stand-in";
	}
}
