// Stand-in for SRDebugger's entry point (SRDebug) and debug service (SRDebugger.Services.IDebugService):
// no panel is drawn; showing and hiding are recorded, and the option containers (SROptions.Current from
// the start) are scanned into OptionDefinitions a test can list and invoke.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Text;
using SRDebugger.Internal;
using SRDebugger.Services;
using UnityEngine;

public static class SRDebug
{
	static DebugService s_Instance;

	/// <summary>The debug service, started on first use as SRDebugger's auto-load does.</summary>
	public static IDebugService Instance { get { Init(); return s_Instance; } }
	public static bool IsInitialized { get { return s_Instance != null && s_Instance.m_Session != null; } }

	public static void Init()
	{
		if (IsInitialized) return;
		s_Instance = new DebugService();
	}
}

namespace SRDebugger.Services
{
	public interface IDebugService
	{
		bool IsDebugPanelVisible { get; }
		/// <summary>(SRDebugger's is a VisibilityChangedDelegate, which the game's own files hold.)</summary>
		event Action<bool> PanelVisibilityChanged;
		void ShowDebugPanel(bool requireEntryCode = true);
		void HideDebugPanel();
		void AddOptionContainer(object container);
		void RemoveOptionContainer(object container);

		/// <summary>Stand-in: the options of every container, in panel order (category, sort, name).</summary>
		IReadOnlyList<OptionDefinition> Options { get; }
		/// <summary>Stand-in: how many times the panel was shown.</summary>
		int ShowCount { get; }
	}
}

namespace SRDebugger.Internal
{
	/// <summary>One entry of the options tab: an action (a public void method without parameters) or a
	/// property of a container.</summary>
	public sealed class OptionDefinition
	{
		public string Name { get; private set; }
		public string Category { get; private set; }
		public int SortPriority { get; private set; }
		public object Target { get; private set; }
		public MethodInfo Method { get; private set; }
		public PropertyInfo Property { get; private set; }
		public bool IsMethod { get { return Method != null; } }
		public bool IsProperty { get { return Property != null; } }

		public OptionDefinition(string name, string category, int sortPriority, object target, MethodInfo method)
		{
			Name = name; Category = category; SortPriority = sortPriority; Target = target; Method = method;
		}
		public OptionDefinition(string name, string category, int sortPriority, object target, PropertyInfo property)
		{
			Name = name; Category = category; SortPriority = sortPriority; Target = target; Property = property;
		}

		/// <summary>Runs the action, as pressing its button does.</summary>
		public void Invoke()
		{
			if (Method == null) throw new InvalidOperationException(Name + " is not an action");
			try { Method.Invoke(Target, null); }
			catch (TargetInvocationException e) { System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw(); }
		}
		public object GetValue() { return Property?.GetValue(Target); }
		public void SetValue(object value) { Property?.SetValue(Target, value); }
		public override string ToString() { return Category + "/" + Name; }
	}

	internal sealed class DebugService : IDebugService
	{
		internal Session m_Session;
		readonly List<object> m_Containers = new List<object>();
		readonly List<OptionDefinition> m_Options = new List<OptionDefinition>();

		internal sealed class Session : ScriptableObject { }

		internal DebugService()
		{
			m_Session = ScriptableObject.CreateInstance<Session>();
			m_Session.name = "SRDebugger";
			m_Session.hideFlags = HideFlags.HideAndDontSave;
			// SRDebugger lists SROptions.Current from the start.
			Type options = AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType("SROptions", false)).FirstOrDefault(t => t != null);
			object current = options?.GetProperty("Current", BindingFlags.Public | BindingFlags.Static)?.GetValue(null);
			if (current != null) AddOptionContainer(current);
		}

		public bool IsDebugPanelVisible { get; private set; }
		public int ShowCount { get; private set; }
		public event Action<bool> PanelVisibilityChanged;
		public IReadOnlyList<OptionDefinition> Options { get { return m_Options.ToArray(); } }

		public void ShowDebugPanel(bool requireEntryCode = true)
		{
			ShowCount++;
			if (IsDebugPanelVisible) return;
			IsDebugPanelVisible = true;
			PanelVisibilityChanged?.Invoke(true);
		}

		public void HideDebugPanel()
		{
			if (!IsDebugPanelVisible) return;
			IsDebugPanelVisible = false;
			PanelVisibilityChanged?.Invoke(false);
		}

		public void AddOptionContainer(object container)
		{
			if (container == null || m_Containers.Contains(container)) return;
			m_Containers.Add(container);
			Rebuild();
		}

		public void RemoveOptionContainer(object container)
		{
			if (m_Containers.Remove(container)) Rebuild();
		}

		void Rebuild()
		{
			m_Options.Clear();
			foreach (object c in m_Containers) m_Options.AddRange(Scan(c));
			m_Options.Sort((a, b) =>
			{
				int r = string.CompareOrdinal(a.Category, b.Category);
				if (r == 0) r = a.SortPriority.CompareTo(b.SortPriority);
				return r != 0 ? r : string.CompareOrdinal(a.Name, b.Name);
			});
		}

		static IEnumerable<OptionDefinition> Scan(object container)
		{
			Type type = container.GetType();
			foreach (MemberInfo m in type.GetMembers(BindingFlags.Public | BindingFlags.Instance))
			{
				if (m.DeclaringType == typeof(object)) continue;
				string category = m.GetCustomAttribute<CategoryAttribute>()?.Category ?? "Default";
				string name = Attribute(m, "DisplayNameAttribute", "Name") as string ?? SplitCamelCase(m.Name);
				int sort = Attribute(m, "SortAttribute", "SortPriority") is int s ? s : 0;
				if (m is MethodInfo method && !method.IsSpecialName && method.ReturnType == typeof(void) && method.GetParameters().Length == 0 && !method.IsGenericMethodDefinition)
					yield return new OptionDefinition(name, category, sort, container, method);
				else if (m is PropertyInfo property && property.CanRead && property.GetIndexParameters().Length == 0)
					yield return new OptionDefinition(name, category, sort, container, property);
			}
		}

		// SROptions declares its own DisplayName and Sort attributes; they are read by name.
		static object Attribute(MemberInfo m, string typeName, string field)
		{
			object a = m.GetCustomAttributes(false).FirstOrDefault(x => x.GetType().Name == typeName);
			return a?.GetType().GetField(field)?.GetValue(a);
		}

		static string SplitCamelCase(string s)
		{
			var sb = new StringBuilder();
			for (int i = 0; i < s.Length; i++)
			{
				if (i > 0 && char.IsUpper(s[i]) && (!char.IsUpper(s[i - 1]) || (i + 1 < s.Length && char.IsLower(s[i + 1])))) sb.Append(' ');
				sb.Append(s[i]);
			}
			return sb.ToString();
		}
	}
}
