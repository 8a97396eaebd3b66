// Stand-in for Unity's Java bridge (UnityEngine.AndroidJavaObject / AndroidJavaClass) with no Java VM: a
// licence checker class (one whose name holds "Licen") is a licence server that always refuses: every
// call on it answers "not licensed", by UnitySendMessage on the next frame to the objects that receive
// the plug-in's messages (a ReceiveMessage(string) method), as the game expects. Nothing passes the check.
// Every other class or object is a harmless stand-in whose calls return defaults.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public class AndroidJavaObject : IDisposable
	{
		internal readonly string m_ClassName;
		internal readonly Dictionary<string, object> m_Fields = new Dictionary<string, object>();

		public AndroidJavaObject(string className, params object[] args) { m_ClassName = className ?? ""; }
		internal AndroidJavaObject(string className, bool _) { m_ClassName = className ?? ""; }

		public void Call(string methodName, params object[] args) { AndroidBridge.Invoke(this, methodName); }
		public ReturnType Call<ReturnType>(string methodName, params object[] args) { return AndroidBridge.Invoke<ReturnType>(this, methodName); }
		public void CallStatic(string methodName, params object[] args) { AndroidBridge.Invoke(this, methodName); }
		public ReturnType CallStatic<ReturnType>(string methodName, params object[] args) { return AndroidBridge.Invoke<ReturnType>(this, methodName); }

		public FieldType Get<FieldType>(string fieldName) { return AndroidBridge.Field<FieldType>(this, fieldName); }
		public void Set<FieldType>(string fieldName, FieldType val) { m_Fields[fieldName] = val; }
		public FieldType GetStatic<FieldType>(string fieldName) { return AndroidBridge.Field<FieldType>(this, fieldName); }
		public void SetStatic<FieldType>(string fieldName, FieldType val) { m_Fields[fieldName] = val; }

		public AndroidJavaClass GetRawClass() { return new AndroidJavaClass(m_ClassName); }
		public void Dispose() { }
	}

	public class AndroidJavaClass : AndroidJavaObject
	{
		public AndroidJavaClass(string className) : base(className, true) { }
	}

	internal static class AndroidBridge
	{
		internal const string NotLicensed = "LICENCE_INVALID";
		internal const string ReceiverMethod = "ReceiveMessage";
		static int s_PendingRefusals;
		static bool s_Hooked;

		static bool IsLicenceChecker(AndroidJavaObject o) { return o.m_ClassName.IndexOf("licen", StringComparison.OrdinalIgnoreCase) >= 0; }

		internal static void Invoke(AndroidJavaObject o, string method)
		{
			if (!IsLicenceChecker(o)) return;
			s_PendingRefusals++;
			if (!s_Hooked) { s_Hooked = true; Engine.OnFrame += Deliver; }
		}

		internal static T Invoke<T>(AndroidJavaObject o, string method)
		{
			Invoke(o, method);
			if (!IsLicenceChecker(o)) return Default<T>(o.m_ClassName + "." + method);
			if (typeof(T) == typeof(string)) return (T)(object)NotLicensed;
			return Default<T>(o.m_ClassName + "." + method);
		}

		internal static T Field<T>(AndroidJavaObject o, string field)
		{
			if (o.m_Fields.TryGetValue(field, out object v) && v is T t) return t;
			return Default<T>(o.m_ClassName + "." + field);
		}

		// Objects come back as fresh stand-ins (e.g. UnityPlayer.currentActivity), strings empty, numbers 0, bools false.
		static T Default<T>(string name)
		{
			if (typeof(T) == typeof(AndroidJavaObject)) return (T)(object)new AndroidJavaObject(name, true);
			if (typeof(T) == typeof(AndroidJavaClass)) return (T)(object)new AndroidJavaClass(name);
			if (typeof(T) == typeof(string)) return (T)(object)"";
			return default;
		}

		// The plug-in's answer arrives on the main thread on the next frame, as UnitySendMessage does.
		static void Deliver()
		{
			if (s_PendingRefusals == 0) return;
			int count = s_PendingRefusals;
			s_PendingRefusals = 0;
			for (int i = 0; i < count; i++)
				foreach (GameObject go in Engine.GameObjects.ToArray())
					if (go.activeInHierarchy && Receives(go)) go.SendMessage(ReceiverMethod, NotLicensed);
		}

		static bool Receives(GameObject go)
		{
			foreach (Component c in go.m_Components)
				if (c is MonoBehaviour && c.GetType().GetMethod(ReceiverMethod, BindingFlags.Instance | BindingFlags.Public, null, new[] { typeof(string) }, null) != null) return true;
			return false;
		}
	}
}
