/*
 * Stores a Vector2Int either in the inline m_Value or in a FyVector2IntAsset, as m_UseValue
 * chooses.
 */
using UnityEngine;
using UnityEngine.Events;
using System;

//==================================================================================================================================================================================================
[Serializable]
public struct FyVector2Int
{
    public FyVector2IntAsset   m_Asset;
    public Vector2Int           m_Value;
    public bool                 m_UseValue;
    /// <summary>
    /// With m_UseValue false, both calls act on the asset's stored value rather than on m_Value.
    /// </summary>
    public Vector2Int  Get()                   { return m_UseValue ? m_Value : m_Asset.Get(); }
    public void     Set(Vector2Int v)          { if (m_UseValue) m_Value = v; else m_Asset.Set(v); }
}
