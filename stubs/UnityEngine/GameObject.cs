// Stand-in for Unity's GameObject: components, activation (Awake / OnEnable / OnDisable as Unity calls
// them), layer, tag and the GetComponent family, by class or by interface.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		internal readonly List<Component> m_Components = new List<Component>();
		internal bool m_DontDestroy;
		internal Scene m_Scene;
		bool m_ActiveSelf = true;
		Transform m_Transform;

		public GameObject() : this("New Game Object") { }
		public GameObject(string name) : this(name, new Type[0]) { }
		public GameObject(string name, params Type[] components)
		{
			this.name = name;
			m_Scene = SceneManager.GetActiveScene();
			bool rect = components.Contains(typeof(RectTransform));
			m_Transform = rect ? new RectTransform() : new Transform();
			m_Transform.m_GameObject = this;
			m_Components.Add(m_Transform);
			Engine.GameObjects.Add(this);
			foreach (Type t in components)
				if (t != typeof(RectTransform) && t != typeof(Transform)) AddComponent(t);
		}

		public Transform transform { get { return m_Transform; } }
		public GameObject gameObject { get { return this; } }
		/// <summary>
		/// Any int is kept as the layer, with no check against Unity's range of 0 to 31, where
		/// Unity reports an error.
		/// </summary>
		public int layer { get; set; }
		/// <summary>
		/// Any string is accepted as a tag, and CompareTag is a plain string comparison. Unity
		/// checks a tag against the defined tags and throws when one that is not defined is set.
		/// </summary>
		public string tag { get; set; } = "Untagged";
		public bool CompareTag(string t) { return tag == t; }
		public bool activeSelf { get { return m_ActiveSelf; } }
		public bool activeInHierarchy
		{
			get
			{
				if (m_Destroyed) return false;
				for (Transform t = m_Transform; t != null; t = t.m_Parent)
					if (!t.m_GameObject.m_ActiveSelf) return false;
				return true;
			}
		}
		public Scene scene { get { return m_Scene; } }
		public bool isStatic { get; set; }

		public void SetActive(bool value)
		{
			if (m_ActiveSelf == value) return;
			bool before = activeInHierarchy;
			m_ActiveSelf = value;
			if (before != activeInHierarchy) Engine.ActiveChanged(this, !before);
		}

		internal void SetActiveSilently(bool value) { m_ActiveSelf = value; }
		public static GameObject Find(string name) { return Engine.GameObjects.FirstOrDefault(g => g.activeInHierarchy && g.name == name); }

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
		public Component AddComponent(Type type)
		{
			if (type == typeof(RectTransform) && !(m_Transform is RectTransform))
			{
				var rt = new RectTransform();
				m_Transform.MoveInto(rt);
				m_Components[m_Components.IndexOf(m_Transform)] = rt;
				m_Transform = rt;
				return rt;
			}
			foreach (RequireComponent req in type.GetCustomAttributes(typeof(RequireComponent), true))
				foreach (Type r in new[] { req.m_Type0, req.m_Type1 })
					if (r != null && GetComponent(r) == null) AddComponent(r);
			var c = (Component)Activator.CreateInstance(type, true);
			c.m_GameObject = this;
			Engine.FillSerializedDefaults(c);
			m_Components.Add(c);
			if (activeInHierarchy) Engine.Activate(c);
			return c;
		}

		public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }
		public Component GetComponent(Type type) { return m_Components.FirstOrDefault(c => !c.m_Destroyed && type.IsInstanceOfType(c)); }
		public bool TryGetComponent<T>(out T component) { component = GetComponent<T>(); return component != null; }
		public T[] GetComponents<T>() { return m_Components.Where(c => !c.m_Destroyed && c is T).Cast<T>().ToArray(); }
		public Component[] GetComponents(Type type) { return m_Components.Where(c => !c.m_Destroyed && type.IsInstanceOfType(c)).ToArray(); }
		public void GetComponents(Type type, List<Component> results) { results.Clear(); results.AddRange(GetComponents(type)); }
		public void GetComponents<T>(List<T> results) { results.Clear(); results.AddRange(GetComponents<T>()); }

		internal IEnumerable<GameObject> Hierarchy(bool includeInactive)
		{
			if (!includeInactive && !activeInHierarchy) yield break;
			yield return this;
			foreach (Transform child in m_Transform.m_Children.ToArray())
				foreach (GameObject g in child.m_GameObject.Hierarchy(includeInactive))
					yield return g;
		}

		public T GetComponentInChildren<T>() { return GetComponentInChildren<T>(false); }
		public T GetComponentInChildren<T>(bool includeInactive) { return GetComponentsInChildren<T>(includeInactive).FirstOrDefault(); }
		public Component GetComponentInChildren(Type type) { return GetComponentInChildren(type, false); }
		public Component GetComponentInChildren(Type type, bool includeInactive) { return Hierarchy(includeInactive).Select(g => g.GetComponent(type)).FirstOrDefault(c => c != null); }
		public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }
		public T[] GetComponentsInChildren<T>(bool includeInactive) { return Hierarchy(includeInactive).SelectMany(g => g.GetComponents<T>()).ToArray(); }
		public void GetComponentsInChildren<T>(List<T> results) { results.Clear(); results.AddRange(GetComponentsInChildren<T>()); }
		public void GetComponentsInChildren<T>(bool includeInactive, List<T> results) { results.Clear(); results.AddRange(GetComponentsInChildren<T>(includeInactive)); }
		public Component[] GetComponentsInChildren(Type type, bool includeInactive = false) { return Hierarchy(includeInactive).SelectMany(g => g.GetComponents(type)).ToArray(); }

		IEnumerable<GameObject> Ancestors() { for (Transform t = m_Transform; t != null; t = t.m_Parent) yield return t.m_GameObject; }
		public T GetComponentInParent<T>() { return GetComponentsInParent<T>().FirstOrDefault(); }
		public T GetComponentInParent<T>(bool includeInactive) { return GetComponentsInParent<T>(includeInactive).FirstOrDefault(); }
		public Component GetComponentInParent(Type type) { return Ancestors().Where(g => g.activeInHierarchy).Select(g => g.GetComponent(type)).FirstOrDefault(c => c != null); }
		public T[] GetComponentsInParent<T>(bool includeInactive = false) { return Ancestors().Where(g => includeInactive || g.activeInHierarchy).SelectMany(g => g.GetComponents<T>()).ToArray(); }

		/// <summary>
		/// When no enabled component has a method of that name, nothing happens here. With its
		/// default RequireReceiver option, Unity logs an error for a message that has no receiver.
		/// </summary>
		public void SendMessage(string methodName) { Engine.SendMessage(this, methodName, null); }
		public void SendMessage(string methodName, object value) { Engine.SendMessage(this, methodName, value); }
		public void BroadcastMessage(string methodName) { foreach (GameObject g in Hierarchy(false).ToArray()) Engine.SendMessage(g, methodName, null); }

		internal override void DestroyNow()
		{
			if (m_Destroyed) return;
			foreach (Transform child in m_Transform.m_Children.ToArray()) child.m_GameObject.DestroyNow();
			bool active = activeInHierarchy;
			foreach (Component c in m_Components.ToArray()) Engine.DestroyComponent(c, active);
			m_Transform.m_Parent?.m_Children.Remove(m_Transform);
			m_Destroyed = true;
			Engine.GameObjects.Remove(this);
		}
	}
}
