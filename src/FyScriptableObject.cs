/*
 * Holds a ScriptableObject reference either inline or through a FyScriptableObjectAsset, with
 * m_UseValue selecting. The asset path tolerates a missing asset by returning null or ignoring the
 * write.
 */
using UnityEngine;
using UnityEngine.Events;
using System;

//==================================================================================================================================================================================================
[Serializable]
public struct FyScriptableObject
{
    public FyScriptableObjectAsset  m_Asset;
    public ScriptableObject         m_Value;
    public bool                     m_UseValue;
    public Type                     m_hExpectedType;
    
    /// <summary>
    /// Starts on the asset path; SetToValue switches the instance to its inline value.
    /// </summary>
    public              FyScriptableObject(Type hType)  { m_Asset = null; m_Value = null; m_UseValue = false; m_hExpectedType = hType; }

    // Set value without any checking
    public  void            SetToValue(ScriptableObject v)  { m_Value = v; m_UseValue = true; }
    
    // Get data value type agnostic
    public  ScriptableObject Get()                          { return m_UseValue ? m_Value : (m_Asset ? m_Asset.Get() : null); }

    // Get data value with casting
    public  T               Get<T>() where T : ScriptableObject
    {
        // A missing or destroyed reference yields null rather than a cast. A present object of
        // another type throws InvalidCastException.
        return m_UseValue ? (m_Value ? (T)m_Value : null) : (m_Asset ? (T)m_Asset.Get() : null);
    }

    // Set the data value type agnostic
    public  void            Set(ScriptableObject v)
    {
        if (m_UseValue)
            m_Value = v;
        else if(m_Asset)
            m_Asset.Set(v);
    }
}
