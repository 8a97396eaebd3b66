/*
 * Lets a field hold a Vector3 inline or take it from a FyVector3Asset, with m_UseValue choosing
 * the source on each call.
 */
using UnityEngine;
using UnityEngine.Events;
using System;

//==================================================================================================================================================================================================
[Serializable]
public struct FyVector3
{
    public FyVector3Asset       m_Asset;
    public Vector3              m_Value;
    public bool                 m_UseValue;
    /// <summary>
    /// Set replaces the whole vector; there is no setter for a single component.
    /// </summary>
    public Vector3  Get()                   { return m_UseValue ? m_Value : m_Asset.Get(); }
    public void     Set(Vector3 v)          { if (m_UseValue) m_Value = v; else m_Asset.Set(v); }
}
