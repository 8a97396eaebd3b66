// Stand-in for Unity's ScriptableObject: CreateInstance with serialized defaults, Awake and OnEnable as
// Unity calls them, OnDisable and OnDestroy when destroyed.
using System;

namespace UnityEngine
{
	public class ScriptableObject : Object
	{
		public static T CreateInstance<T>() where T : ScriptableObject { return (T)CreateInstance(typeof(T)); }
		public static ScriptableObject CreateInstance(string className)
		{
			foreach (var asm in AppDomain.CurrentDomain.GetAssemblies())
				foreach (Type t in asm.GetTypes())
					if (t.Name == className && typeof(ScriptableObject).IsAssignableFrom(t)) return CreateInstance(t);
			// An unknown class name gives null here without logging anything, while Unity also
			// gives null but logs a message.
			return null;
		}
		public static ScriptableObject CreateInstance(Type type)
		{
			var so = (ScriptableObject)Activator.CreateInstance(type, true);
			Engine.FillSerializedDefaults(so);
			Engine.Assets.Add(so);
			Engine.Call(so, "Awake");
			Engine.Call(so, "OnEnable");
			return so;
		}
		internal override void DestroyNow()
		{
			if (m_Destroyed) return;
			Engine.Call(this, "OnDisable");
			Engine.Call(this, "OnDestroy");
			m_Destroyed = true;
			Engine.Assets.Remove(this);
		}
	}
}
