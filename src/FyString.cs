/*
 * Wraps a string that is stored inline or in a FyStringAsset, picked by m_UseValue on every Get
 * and Set.
 */
using UnityEngine;
using UnityEngine.Events;
using System;

//==================================================================================================================================================================================================
[Serializable]
public struct FyString
{
    public FyStringAsset        m_Asset;
    public string               m_Value;
    public bool                 m_UseValue;
    /// <summary>
    /// Reading with m_UseValue false and no asset assigned returns null.
    /// </summary>
    public string   Get()                   { return m_UseValue ? m_Value : m_Asset ? m_Asset.Get() : null; }
    public void     Set(string v)           { if (m_UseValue) m_Value = v; else m_Asset.Set(v); }
}
