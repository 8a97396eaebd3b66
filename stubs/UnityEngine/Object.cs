// Stand-in for Unity's UnityEngine.Object: Unity's null rules for destroyed objects, names,
// Instantiate (a hierarchy cloned with its components), Destroy, DontDestroyOnLoad and FindObjectOfType(s).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	[Flags] public enum HideFlags { None = 0, HideInHierarchy = 1, HideInInspector = 2, DontSaveInEditor = 4, NotEditable = 8, DontSaveInBuild = 16, DontUnloadUnusedAsset = 32, DontSave = 52, HideAndDontSave = 61 }

	public class Object
	{
		static int s_NextID;
		readonly int m_InstanceID = ++s_NextID;
		internal bool m_Destroyed;
		string m_Name = "";

		public virtual string name { get { return m_Name; } set { m_Name = value ?? ""; } }
		public HideFlags hideFlags { get; set; }
		public int GetInstanceID() { return m_InstanceID; }
		public override string ToString() { return m_Name + " (" + GetType().FullName + ")"; }
		public override int GetHashCode() { return m_InstanceID; }
		public override bool Equals(object other) { return other is Object o ? this == o : other == null && m_Destroyed; }

		static bool IsNull(Object o) { return ReferenceEquals(o, null) || o.m_Destroyed; }
		public static implicit operator bool(Object o) { return !IsNull(o); }
		public static bool operator ==(Object a, Object b)
		{
			bool an = IsNull(a), bn = IsNull(b);
			if (an || bn) return an && bn;
			return ReferenceEquals(a, b);
		}
		public static bool operator !=(Object a, Object b) { return !(a == b); }

		public static void Destroy(Object obj) { Destroy(obj, 0f); }
		public static void Destroy(Object obj, float t)
		{
			if (IsNull(obj)) return;
			Engine.ScheduleDestroy(obj, t);
		}
		public static void DestroyImmediate(Object obj) { if (!IsNull(obj)) obj.DestroyNow(); }
		internal virtual void DestroyNow() { m_Destroyed = true; }

		public static void DontDestroyOnLoad(Object target)
		{
			GameObject go = target as GameObject ?? (target as Component)?.gameObject;
			// For a child object this stub marks its root, while Unity only warns that
			// DontDestroyOnLoad works on root GameObjects and leaves the object as it was.
			if (go != null) go.transform.root.gameObject.m_DontDestroy = true;
		}

		public static T Instantiate<T>(T original) where T : Object { return (T)Instantiate((Object)original); }
		public static T Instantiate<T>(T original, Transform parent) where T : Object { return Instantiate(original, parent, false); }
		public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object
		{
			return (T)Engine.Clone(original, parent, worldPositionStays, null, null);
		}
		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
		{
			return (T)Engine.Clone(original, null, true, position, rotation);
		}
		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object
		{
			return (T)Engine.Clone(original, parent, true, position, rotation);
		}
		public static Object Instantiate(Object original) { return Engine.Clone(original, null, true, null, null); }

		public static T FindObjectOfType<T>() where T : Object { return (T)FindObjectOfType(typeof(T)); }
		public static Object FindObjectOfType(Type type) { return FindObjectsOfType(type).FirstOrDefault(); }
		public static T[] FindObjectsOfType<T>() where T : Object { return FindObjectsOfType(typeof(T)).Cast<T>().ToArray(); }
		public static Object[] FindObjectsOfType(Type type)
		{
			var list = new List<Object>();
			foreach (GameObject go in Engine.GameObjects)
			{
				if (!go.activeInHierarchy) continue;
				if (type.IsInstanceOfType(go)) list.Add(go);
				foreach (Component c in go.m_Components)
					if (type.IsInstanceOfType(c) && (!(c is Behaviour b) || b.enabled)) list.Add(c);
			}
			foreach (ScriptableObject so in Engine.Assets)
				if (type.IsInstanceOfType(so)) list.Add(so);
			return list.ToArray();
		}
	}
}
