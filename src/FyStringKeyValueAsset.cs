/*
 * Holds a key and an ordered list of strings as an asset. A header asset with a parallel list lets
 * values be looked up by column name, because the header's index of a name picks the value at the
 * same index. Values can be edited in place. Index reads outside the list return null instead of
 * throwing.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

[CreateAssetMenu(fileName = "StringKeyValueAsset", menuName = "Fantastic, yes/Localization/String Key-Value", order = 1120)]
public class FyStringKeyValueAsset : ScriptableObject
{
	#region Variables
	[SerializeField] protected string					m_Key = null;
	[SerializeField] protected FyStringKeyValueAsset	m_HeaderAsset = null;
	[SerializeField] protected List<string>				m_Values = new List<string>();
	#endregion

	#region Static Methods
	public static FyStringKeyValueAsset Create(string sKey, List<string> vValues, FyStringKeyValueAsset header)
	{
		FyStringKeyValueAsset hInstance = CreateInstance<FyStringKeyValueAsset>();
		hInstance.m_Key = sKey;
		// The given list is stored, not copied, so the caller's later changes to it show up in the
		// asset.
		hInstance.m_Values = vValues;
		hInstance.m_HeaderAsset = header;
		return hInstance;
	}
	#endregion

	#region Properties
	public string		Key		{ get { return m_Key; }}
	public int			Count	{ get { return m_Values.Count; }}
	public FyStringKeyValueAsset Header { get { return m_HeaderAsset; }}
	#endregion

	#region Methods
	public void Add(string sAdd)								{ m_Values.Add(sAdd); }
	public void AddUnique(string sAdd)							{ if (!m_Values.Contains(sAdd)) { m_Values.Add(sAdd); } }
	public void Remove(string sRemove)							{ m_Values.Remove(sRemove); }
	public void Set(string sValue, int iIndex)					{ m_Values[iIndex] = sValue; }
	public void Clear()											{ m_Values.Clear(); }
	public int IndexOf(string sValue)							{ return m_Values.IndexOf(sValue); }

	public string Get(int iIndex)
	{
		try
		{
			return m_Values[iIndex];
		}
		catch(ArgumentOutOfRangeException)
		{
		}
		return null;
	}

	public string Get(string sHeaderKey)
	{
		if (m_HeaderAsset == null)
		{
			Debug.LogError("Attempting to get value from StringKeyValueAsset " + name + ", where the asset has no header assigned!");
			return null;
		}
		int i = m_HeaderAsset.IndexOf(sHeaderKey);
		if (i == -1)
		{
			Debug.LogError("Header of KeyValueAsset " + name + " does not contain the entry: " + sHeaderKey);
			return null;
		}
		// For example, header ["en", "de"] with values ["Hi", "Hallo"] gives "Hallo" for "de". The
		// header and value lists must stay aligned by index.
		return m_Values[i];
	}
	#endregion
}
