// Stand-in for Unity's Component, Behaviour and MonoBehaviour: the GetComponent family through the
// GameObject, enabled with OnEnable / OnDisable, coroutines and Invoke as Unity runs them.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Component : Object
	{
		internal GameObject m_GameObject;
		internal bool m_Awoken;

		public GameObject gameObject { get { return m_GameObject; } }
		public override string name { get { return m_GameObject != null ? m_GameObject.name : base.name; } set { if (m_GameObject != null) m_GameObject.name = value; else base.name = value; } }
		public Transform transform { get { return m_GameObject.transform; } }
		public string tag { get { return m_GameObject.tag; } set { m_GameObject.tag = value; } }
		public bool CompareTag(string t) { return m_GameObject.CompareTag(t); }

		public T GetComponent<T>() { return m_GameObject.GetComponent<T>(); }
		public Component GetComponent(Type type) { return m_GameObject.GetComponent(type); }
		public bool TryGetComponent<T>(out T component) { return m_GameObject.TryGetComponent(out component); }
		public T[] GetComponents<T>() { return m_GameObject.GetComponents<T>(); }
		public Component[] GetComponents(Type type) { return m_GameObject.GetComponents(type); }
		public void GetComponents(Type type, List<Component> results) { m_GameObject.GetComponents(type, results); }
		public void GetComponents<T>(List<T> results) { m_GameObject.GetComponents(results); }
		public T GetComponentInChildren<T>() { return m_GameObject.GetComponentInChildren<T>(); }
		public T GetComponentInChildren<T>(bool includeInactive) { return m_GameObject.GetComponentInChildren<T>(includeInactive); }
		public Component GetComponentInChildren(Type type) { return m_GameObject.GetComponentInChildren(type); }
		public T[] GetComponentsInChildren<T>() { return m_GameObject.GetComponentsInChildren<T>(); }
		public T[] GetComponentsInChildren<T>(bool includeInactive) { return m_GameObject.GetComponentsInChildren<T>(includeInactive); }
		public void GetComponentsInChildren<T>(List<T> results) { m_GameObject.GetComponentsInChildren(results); }
		public void GetComponentsInChildren<T>(bool includeInactive, List<T> results) { m_GameObject.GetComponentsInChildren(includeInactive, results); }
		public T GetComponentInParent<T>() { return m_GameObject.GetComponentInParent<T>(); }
		public Component GetComponentInParent(Type type) { return m_GameObject.GetComponentInParent(type); }
		public T[] GetComponentsInParent<T>(bool includeInactive = false) { return m_GameObject.GetComponentsInParent<T>(includeInactive); }
		public void SendMessage(string methodName) { m_GameObject.SendMessage(methodName); }
		public void SendMessage(string methodName, object value) { m_GameObject.SendMessage(methodName, value); }
		public void BroadcastMessage(string methodName) { m_GameObject.BroadcastMessage(methodName); }

		internal override void DestroyNow()
		{
			if (m_Destroyed) return;
			if (this is Transform) { m_GameObject.DestroyNow(); return; }
			Engine.DestroyComponent(this, m_GameObject.activeInHierarchy);
		}
	}

	public class Behaviour : Component
	{
		bool m_Enabled = true;
		public bool enabled
		{
			get { return m_Enabled; }
			set
			{
				if (m_Enabled == value) return;
				m_Enabled = value;
				if (m_GameObject != null && m_GameObject.activeInHierarchy && m_Awoken)
					Engine.Call(this, value ? "OnEnable" : "OnDisable");
			}
		}
		internal void SetEnabledSilently(bool value) { m_Enabled = value; }
		public bool isActiveAndEnabled { get { return m_Enabled && m_GameObject != null && m_GameObject.activeInHierarchy; } }
	}

	public class MonoBehaviour : Behaviour
	{
		internal bool m_Started;
		internal readonly Dictionary<string, List<Coroutine>> m_Invokes = new Dictionary<string, List<Coroutine>>();

		public Coroutine StartCoroutine(IEnumerator routine) { return Engine.StartCoroutine(this, routine); }
		public Coroutine StartCoroutine(string methodName) { return StartCoroutine((IEnumerator)Engine.Call(this, methodName)); }
		public void StopCoroutine(Coroutine routine) { if (routine != null) routine.m_Done = true; }
		public void StopCoroutine(IEnumerator routine) { Engine.StopCoroutines(this, c => c.m_Root == routine); }
		/// <summary>
		/// This matches by the iterator's method name, so it also stops coroutines started with an
		/// IEnumerator; Unity's StopCoroutine(string) stops only those started by
		/// StartCoroutine(string).
		/// </summary>
		public void StopCoroutine(string methodName) { Engine.StopCoroutines(this, c => c.m_MethodName == methodName); }
		public void StopAllCoroutines() { Engine.StopCoroutines(this, c => true); }

		public void Invoke(string methodName, float time) { InvokeRepeating(methodName, time, -1f); }
		public void InvokeRepeating(string methodName, float time, float repeatRate)
		{
			Coroutine c = StartCoroutine(InvokeRoutine(methodName, time, repeatRate));
			if (!m_Invokes.TryGetValue(methodName, out List<Coroutine> list)) m_Invokes[methodName] = list = new List<Coroutine>();
			list.Add(c);
		}
		IEnumerator InvokeRoutine(string methodName, float time, float repeatRate)
		{
			if (time > 0f) yield return new WaitForSeconds(time); else yield return null;
			do
			{
				Engine.Call(this, methodName);
				if (repeatRate < 0f) break;
				yield return new WaitForSeconds(repeatRate);
			} while (true);
		}
		public void CancelInvoke() { foreach (string k in new List<string>(m_Invokes.Keys)) CancelInvoke(k); }
		public void CancelInvoke(string methodName)
		{
			if (m_Invokes.TryGetValue(methodName, out List<Coroutine> list)) foreach (Coroutine c in list) c.m_Done = true;
			m_Invokes.Remove(methodName);
		}
		public bool IsInvoking(string methodName) { return m_Invokes.TryGetValue(methodName, out List<Coroutine> list) && list.Exists(c => !c.m_Done); }
		public static void print(object message) { Debug.Log(message); }
	}
}
