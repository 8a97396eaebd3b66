// Stand-in for the SRDebugger types the game's SRDebugger files name but do not hold: PinAlignment,
// PinEntryCompleteCallback, BugReport, ConsoleEntry, IConsoleService, CircularBuffer<T>, ProfilerFrame.
// Plain data; nothing is captured or sent.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace SRDebugger
{
	public enum PinAlignment { TopLeft, TopRight, BottomLeft, BottomRight, CenterLeft, CenterRight, TopCenter, BottomCenter }

	public sealed class BugReport
	{
		public List<Services.ConsoleEntry> ConsoleLog;
		public string Email;
		public byte[] ScreenshotData;
		public Dictionary<string, Dictionary<string, object>> SystemInformation;
		public string UserDescription;
	}

	/// <summary>A fixed-capacity ring: pushing onto a full buffer drops the element at the other end.</summary>
	public class CircularBuffer<T> : IEnumerable<T>
	{
		readonly T[] m_Items;
		int m_Start, m_Count;

		public CircularBuffer(int capacity) : this(capacity, new T[0]) { }
		public CircularBuffer(int capacity, T[] items)
		{
			if (capacity < 1) throw new ArgumentException("Circular buffer cannot have negative or zero capacity.", nameof(capacity));
			if (items.Length > capacity) throw new ArgumentException("Too many items to fit circular buffer", nameof(items));
			m_Items = new T[capacity];
			Array.Copy(items, m_Items, items.Length);
			m_Count = items.Length;
		}

		public int Capacity { get { return m_Items.Length; } }
		public int Count { get { return m_Count; } }
		public bool IsFull { get { return m_Count == m_Items.Length; } }
		public bool IsEmpty { get { return m_Count == 0; } }

		int Slot(int index) { return (m_Start + index) % m_Items.Length; }

		public T this[int index]
		{
			get { Check(index); return m_Items[Slot(index)]; }
			set { Check(index); m_Items[Slot(index)] = value; }
		}
		void Check(int index)
		{
			if (IsEmpty) throw new IndexOutOfRangeException("Cannot access index " + index + ". Buffer is empty");
			if (index < 0 || index >= m_Count) throw new IndexOutOfRangeException("Cannot access index " + index + ". Buffer size is " + m_Count);
		}

		public T Front() { Check(0); return m_Items[m_Start]; }
		public T Back() { Check(0); return m_Items[Slot(m_Count - 1)]; }

		public void PushBack(T item)
		{
			if (IsFull) { m_Items[m_Start] = item; m_Start = Slot(1); }
			else { m_Items[Slot(m_Count)] = item; m_Count++; }
		}
		public void PushFront(T item)
		{
			m_Start = (m_Start + m_Items.Length - 1) % m_Items.Length;
			m_Items[m_Start] = item;
			if (!IsFull) m_Count++;
		}
		public void PopBack() { Check(0); m_Items[Slot(m_Count - 1)] = default; m_Count--; }
		public void PopFront() { Check(0); m_Items[m_Start] = default; m_Start = Slot(1); m_Count--; }
		public void Clear() { Array.Clear(m_Items, 0, m_Items.Length); m_Start = 0; m_Count = 0; }

		public T[] ToArray()
		{
			var a = new T[m_Count];
			for (int i = 0; i < m_Count; i++) a[i] = m_Items[Slot(i)];
			return a;
		}
		public IEnumerator<T> GetEnumerator() { for (int i = 0; i < m_Count; i++) yield return m_Items[Slot(i)]; }
		IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
	}
}

namespace SRDebugger.Services
{
	/// <summary>Called when the user has finished the PIN: true if it was the required one.</summary>
	public delegate void PinEntryCompleteCallback(bool validPinEntered);

	/// <summary>Timings of one frame, in seconds.</summary>
	public struct ProfilerFrame
	{
		public double FrameTime;
		public double OtherTime;
		public double RenderTime;
		public double UpdateTime;
	}

	public class ConsoleEntry
	{
		public int Count = 1;
		public LogType LogType;
		public string Message;
		public string StackTrace;
		public ConsoleEntry() { }
		public ConsoleEntry(ConsoleEntry other) { Count = other.Count; LogType = other.LogType; Message = other.Message; StackTrace = other.StackTrace; }
	}

	/// <summary>The console log service. (SRDebugger's also raises Updated with the game's
	/// ConsoleUpdatedEventHandler; the stand-in has no console to update.)</summary>
	public interface IConsoleService
	{
		int ErrorCount { get; }
		int WarningCount { get; }
		int InfoCount { get; }
		IReadOnlyList<ConsoleEntry> Entries { get; }
		void Clear();
	}
}
