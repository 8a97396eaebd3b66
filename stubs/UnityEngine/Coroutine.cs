// Stand-in for Unity's coroutines and yield instructions: null (next frame), WaitForSeconds,
// WaitForEndOfFrame, WaitForFixedUpdate, nested IEnumerators, Coroutine, AsyncOperation and
// CustomYieldInstruction, resumed by the player loop (Engine.Frame) at the points Unity resumes them.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class YieldInstruction { }
	public sealed class WaitForEndOfFrame : YieldInstruction { }
	public sealed class WaitForFixedUpdate : YieldInstruction { }
	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float m_Seconds;
		internal float m_Until;
		public WaitForSeconds(float seconds) { m_Seconds = seconds; }
	}
	public abstract class CustomYieldInstruction : IEnumerator
	{
		public abstract bool keepWaiting { get; }
		public object Current { get { return null; } }
		public bool MoveNext() { return keepWaiting; }
		public virtual void Reset() { }
	}
	public class WaitForSecondsRealtime : CustomYieldInstruction
	{
		readonly float m_Until;
		/// <summary>
		/// The wait starts at construction, and the object cannot be reused; Unity's starts at the
		/// first keepWaiting check, resets when done and exposes waitTime.
		/// </summary>
		public WaitForSecondsRealtime(float time) { m_Until = Time.realtimeSinceStartup + time; }
		public override bool keepWaiting { get { return Time.realtimeSinceStartup < m_Until; } }
	}
	public sealed class WaitUntil : CustomYieldInstruction
	{
		readonly Func<bool> m_Predicate;
		public WaitUntil(Func<bool> predicate) { m_Predicate = predicate; }
		public override bool keepWaiting { get { return !m_Predicate(); } }
	}
	public sealed class WaitWhile : CustomYieldInstruction
	{
		readonly Func<bool> m_Predicate;
		public WaitWhile(Func<bool> predicate) { m_Predicate = predicate; }
		public override bool keepWaiting { get { return m_Predicate(); } }
	}

	public class AsyncOperation : YieldInstruction
	{
		public bool isDone { get; internal set; }
		public float progress { get; internal set; }
		public bool allowSceneActivation { get; set; } = true;
		public int priority { get; set; }
		/// <summary>
		/// A handler added after completion is never called here; Unity calls it at once when the
		/// operation is already done.
		/// </summary>
		public event Action<AsyncOperation> completed;
		internal void Complete() { progress = 1f; isDone = true; completed?.Invoke(this); }
	}

	public sealed class Coroutine : YieldInstruction
	{
		internal readonly MonoBehaviour m_Owner;
		internal readonly IEnumerator m_Root;
		internal readonly string m_MethodName;
		readonly Stack<IEnumerator> m_Stack = new Stack<IEnumerator>();
		internal object m_Waiting;
		internal bool m_Done;
		internal int m_Started;

		internal Coroutine(MonoBehaviour owner, IEnumerator routine)
		{
			m_Owner = owner; m_Root = routine;
			m_MethodName = routine.GetType().Name.Split('>')[0].TrimStart('<');
			m_Stack.Push(routine);
		}

		internal bool Ready()
		{
			switch (m_Waiting)
			{
				case WaitForSeconds w: return Time.time >= w.m_Until;
				case Coroutine c: return c.m_Done;
				case AsyncOperation a: return a.isDone;
				default: return true;
			}
		}

		internal void Step()
		{
			m_Started = Time.frameCount;
			while (!m_Done)
			{
				if (!m_Owner) { m_Done = true; return; }
				IEnumerator top = m_Stack.Peek();
				if (!top.MoveNext())
				{
					m_Stack.Pop();
					if (m_Stack.Count == 0) { m_Done = true; return; }
					continue;
				}
				object y = top.Current;
				if (y is IEnumerator nested) { m_Stack.Push(nested); continue; }
				if (y is WaitForSeconds w) w.m_Until = Time.time + w.m_Seconds;
				if (y is Coroutine c && c.m_Done) continue;
				if (y is AsyncOperation a && a.isDone) { m_Waiting = null; return; }
				m_Waiting = y;
				return;
			}
		}
	}
}
