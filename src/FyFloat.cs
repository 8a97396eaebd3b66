/*
 * Wraps a float kept either in m_Value or in a FyFloatAsset that other objects can share;
 * m_UseValue decides which one is used.
 */
using UnityEngine;
using UnityEngine.Events;
using System;

//==================================================================================================================================================================================================
[Serializable]
public struct FyFloat
{
    public FyFloatAsset         m_Asset;
    public float                m_Value;
    public bool                 m_UseValue;
    /// <summary>
    /// Set writes only to the selected source, and the other keeps its old value.
    /// </summary>
    public float    Get()                   { return m_UseValue ? m_Value : m_Asset.Get(); }
    public void     Set(float v)            { if (m_UseValue) m_Value = v; else m_Asset.Set(v); }
}
