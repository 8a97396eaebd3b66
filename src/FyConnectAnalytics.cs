/*
 * Builds one analytics event string and hands it to the connect service asset. Invoke starts with
 * "Category:" plus the category, then appends "|Label:Value" for each entry whose label is set.
 * The value comes from the entry's literal string, the object's name, the hierarchy path of a
 * Component or GameObject, or the return value of a method invoked at that moment. With category
 * "Shop" and one STRING entry labelled "Item" with value "Sword", the event is
 * "Category:Shop|Item:Sword".
 */
using System;
using UnityEngine;

public class FyConnectAnalytics : MonoBehaviour
{
	public enum EntryType
	{
		STRING,
		NAME,
		PATH,
		METHOD
	}

	[Serializable]
	public class Entry
	{
		public EntryType m_Type;

		public string m_Label;

		public string m_Value;

		public UnityEngine.Object m_Object;

		public FyMethod m_Method = new FyMethod(typeof(bool), typeof(int), typeof(float), typeof(string), typeof(GameObject), typeof(Component), typeof(ScriptableObject));
	}

	[FyRequired]
	public FyConnectServiceAsset m_ConnectService;

	[FyRequired]
	public string m_EventCategory;

	public Entry[] m_Entries;

	/// <summary>
	/// Unity calls Reset in the editor when the component is added or reset, so the service field
	/// starts out set to the first asset found.
	/// </summary>
	private void Reset()
	{
		m_ConnectService = FyTypes.FindFirstAsset<FyConnectServiceAsset>();
	}

	public void Invoke()
	{
		// A missing category stops the whole event, and nothing is sent.
		if (string.IsNullOrEmpty(m_EventCategory))
		{
			Debug.LogErrorFormat("Analytics event '{0}' must have a category!", FyTypes.GetPath(this));
			return;
		}
		string text = "Category:" + m_EventCategory;
		foreach (Entry entry in m_Entries)
		{
			// Unlabelled entries are skipped whatever their type; STRING entries with an empty
			// value and NAME entries with no object are also left out.
			if (string.IsNullOrEmpty(entry.m_Label))
			{
				continue;
			}
			switch (entry.m_Type)
			{
			case EntryType.STRING:
				if (!string.IsNullOrEmpty(entry.m_Value))
				{
					text = text + "|" + entry.m_Label + ":" + entry.m_Value;
				}
				break;
			case EntryType.NAME:
				if (entry.m_Object != null)
				{
					text = text + "|" + entry.m_Label + ":" + entry.m_Object.name;
				}
				break;
			case EntryType.PATH:
			{
				// Only Component and GameObject objects produce a path; any other object type adds
				// nothing.
				Component hComponent = entry.m_Object as Component;
				if (hComponent != null)
				{
					text = text + "|" + entry.m_Label + ":" + FyTypes.GetPath(hComponent);
				}
				GameObject hGameObject = entry.m_Object as GameObject;
				if (hGameObject != null)
				{
					text = text + "|" + entry.m_Label + ":" + FyTypes.GetPath(hGameObject);
				}
				break;
			}
			case EntryType.METHOD:
			{
				// The method is initialized on every Invoke, just before its return type picks the
				// typed call.
				entry.m_Method.Initialize();
				Type returnType = entry.m_Method.GetReturnType();
				if (returnType == typeof(bool))
				{
					text = text + "|" + entry.m_Label + ":" + entry.m_Method.InvokeBoolean();
				}
				else if (returnType == typeof(int))
				{
					text = text + "|" + entry.m_Label + ":" + entry.m_Method.InvokeInteger();
				}
				else if (returnType == typeof(float))
				{
					text = text + "|" + entry.m_Label + ":" + entry.m_Method.InvokeFloat();
				}
				else if (returnType == typeof(string))
				{
					text = text + "|" + entry.m_Label + ":" + entry.m_Method.InvokeString();
				}
				else
				{
					// Any other return type is read as an object and appended through string
					// concatenation, where null becomes an empty value.
					text = text + "|" + entry.m_Label + ":" + entry.m_Method.InvokeObject();
				}
				break;
			}
			}
		}
		m_ConnectService.AnalyticsEvent(text);
	}
}
