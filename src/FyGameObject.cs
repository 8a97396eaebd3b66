/*
 * Holds a GameObject reference either inline or through a FyGameObjectAsset, with m_UseValue
 * choosing. The asset path returns null or skips the write when no asset is assigned.
 */
using UnityEngine;
using UnityEngine.Events;
using System;

//==================================================================================================================================================================================================
[Serializable]
public struct FyGameObject
{
    public FyGameObjectAsset    m_Asset;
    public GameObject           m_Value;
    public bool                 m_UseValue;

    // Set value without any checking
    public  void            SetToValue(GameObject v)    { m_Value = v; m_UseValue = true; }
    
    // Get data value type agnostic
    public  GameObject      Get()                   { return m_UseValue ? m_Value : (m_Asset ? m_Asset.Get() : null); }

    // Set the data value type agnostic
    public  void            Set(GameObject v)
    {
        // Writes go inline when m_UseValue is set, otherwise to the asset if one exists. With
        // neither, the value is dropped.
        if (m_UseValue)
            m_Value = v;
        else if(m_Asset)
            m_Asset.Set(v);
    }
}
