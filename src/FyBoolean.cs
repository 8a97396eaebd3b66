/*
 * Stores a boolean either inline in m_Value or in a shared FyBooleanAsset, with m_UseValue
 * choosing which one Get and Set use.
 */
using System;
using UnityEngine;
using UnityEngine.Events;

//==================================================================================================================================================================================================
[Serializable]
public struct FyBoolean
{
    public FyBooleanAsset   m_Asset;
    public bool             m_Value;
    public bool             m_UseValue;
    /// <summary>
    /// Switching m_UseValue does not copy values between the two sources.
    /// </summary>
    public bool     Get()               { return m_UseValue ? m_Value : m_Asset.Get(); }
    public void     Set(bool v)         { if (m_UseValue) m_Value = v; else m_Asset.Set(v); }
}
