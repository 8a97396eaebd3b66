// Stand-in for Unity's UnityEvent family (UnityEngine.Events): runtime listeners called in the order added.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
	public delegate void UnityAction();
	public delegate void UnityAction<T0>(T0 arg0);
	public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);
	public delegate void UnityAction<T0, T1, T2>(T0 arg0, T1 arg1, T2 arg2);
	public delegate void UnityAction<T0, T1, T2, T3>(T0 arg0, T1 arg1, T2 arg2, T3 arg3);

	[Serializable]
	public abstract class UnityEventBase
	{
		// Runtime listeners are not serialized, so Instantiate gives the copy an empty list as Unity does.
		[NonSerialized] readonly List<Delegate> m_Calls = new List<Delegate>();

		internal void Add(Delegate call) { m_Calls.Add(call); }
		internal void Remove(Delegate call) { m_Calls.RemoveAll(c => c.Equals(call)); }
		public void RemoveAllListeners() { m_Calls.Clear(); }

		// A snapshot, so listeners added or removed while invoking take effect on the next Invoke.
		internal Delegate[] Calls() { return m_Calls.ToArray(); }
	}

	[Serializable]
	public class UnityEvent : UnityEventBase
	{
		public UnityEvent() { }
		public void AddListener(UnityAction call) { Add(call); }
		public void RemoveListener(UnityAction call) { Remove(call); }
		public void Invoke() { foreach (Delegate d in Calls()) ((UnityAction)d)?.Invoke(); }
	}

	[Serializable]
	public class UnityEvent<T0> : UnityEventBase
	{
		public UnityEvent() { }
		public void AddListener(UnityAction<T0> call) { Add(call); }
		public void RemoveListener(UnityAction<T0> call) { Remove(call); }
		public void Invoke(T0 arg0) { foreach (Delegate d in Calls()) ((UnityAction<T0>)d)?.Invoke(arg0); }
	}

	[Serializable]
	public class UnityEvent<T0, T1> : UnityEventBase
	{
		public UnityEvent() { }
		public void AddListener(UnityAction<T0, T1> call) { Add(call); }
		public void RemoveListener(UnityAction<T0, T1> call) { Remove(call); }
		public void Invoke(T0 arg0, T1 arg1) { foreach (Delegate d in Calls()) ((UnityAction<T0, T1>)d)?.Invoke(arg0, arg1); }
	}
}
