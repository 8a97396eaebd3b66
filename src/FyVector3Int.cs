/*
 * Wraps a Vector3Int kept either in m_Value or in a FyVector3IntAsset, with m_UseValue choosing
 * which one is used.
 */
using UnityEngine;
using UnityEngine.Events;
using System;

//==================================================================================================================================================================================================
[Serializable]
public struct FyVector3Int
{
    public FyVector3IntAsset   m_Asset;
    public Vector3Int           m_Value;
    public bool                 m_UseValue;
    /// <summary>
    /// m_Value keeps its contents while the asset is in use and is read again once m_UseValue is
    /// set.
    /// </summary>
    public Vector3Int  Get()                   { return m_UseValue ? m_Value : m_Asset.Get(); }
    public void     Set(Vector3Int v)          { if (m_UseValue) m_Value = v; else m_Asset.Set(v); }
}
