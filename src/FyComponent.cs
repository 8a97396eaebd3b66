/*
 * Holds a Component reference either inline or through a FyComponentAsset, chosen by m_UseValue.
 * The asset path checks the asset with Unity's implicit bool: Get returns null without one, and
 * Set drops the value. m_hExpectedType is only recorded here.
 */
using UnityEngine;
using UnityEngine.Events;
using System;

//==================================================================================================================================================================================================
[Serializable]
public struct FyComponent
{
    public FyComponentAsset     m_Asset;
    public Component            m_Value;
    public bool                 m_UseValue;
    public Type                 m_hExpectedType;
    
    /// <summary>
    /// A constructed instance starts on the asset path until SetToValue or m_UseValue switches it
    /// to the inline value.
    /// </summary>
    public               FyComponent(Type hType)    { m_Asset = null; m_Value = null; m_UseValue = false; m_hExpectedType = hType; }

    // Set value without any checking
    public  void            SetToValue(Component v)    { m_Value = v; m_UseValue = true; }
    
    // Get data value type agnostic
    public  Component       Get()                   { return m_UseValue ? m_Value : (m_Asset ? m_Asset.Get() : null); }
    
    // Get data value with casting
    public  T               Get<T>() where T : Component
    {
        var component = m_UseValue ? m_Value : (m_Asset ? m_Asset.Get() : null);
        // Only a live component is cast, so a missing or destroyed one yields null. A component of
        // another type throws InvalidCastException.
        return component ? (T)component : null;
    }

    // Set the data value type agnostic
    public  void            Set(Component v)
    {
        if (m_UseValue)
            m_Value = v;
        else if(m_Asset)
            m_Asset.Set(v);
    }
}
