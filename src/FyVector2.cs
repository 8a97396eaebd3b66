/*
 * Lets a field hold a Vector2 inline or point at a FyVector2Asset, with m_UseValue picking the
 * source for each Get and Set.
 */
using UnityEngine;
using UnityEngine.Events;
using System;

//==================================================================================================================================================================================================
[Serializable]
public struct FyVector2
{
    public FyVector2Asset       m_Asset;
    public Vector2              m_Value;
    public bool                 m_UseValue;
    /// <summary>
    /// Vector2 is a value type, so Get returns a copy; changes need to go through Set.
    /// </summary>
    public Vector2  Get()                   { return m_UseValue ? m_Value : m_Asset.Get(); }
    public void     Set(Vector2 v)          { if (m_UseValue) m_Value = v; else m_Asset.Set(v); }
}
