/*
 * Holds a list of UnityEngine.Object references, either as an inline array or through a
 * FyCollectionAsset, with m_UseValue selecting the source for enumeration, Contains and Length.
 * The struct is its own enumerator: GetEnumerator resets the cursor and returns this, which boxes
 * a copy that foreach then advances. The constructor records the expected element type and offers
 * the asset source only for Component subclasses, forcing inline storage otherwise.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

//==================================================================================================================================================================================================
[Serializable]
public struct FyCollection : IEnumerable, IEnumerator
{
    public FyCollectionAsset        m_Asset;
    public UnityEngine.Object[]     m_Value;
    public bool                     m_UseValue;
    /// <summary>
    /// These private fields are set by the constructor; GetExpectedType falls back to Component
    /// when m_hExpectedType is null.
    /// </summary>
    private       Type              m_hExpectedType;
    private       bool              m_bAllowDuplicates;
    private       bool              m_bAllowCollectionAsset;
    /// <summary>
    /// Enumeration cursor: -1 means before the first element.
    /// </summary>
    private       int               m_nIteratorIndex;

    public                          FyCollection(Type hType, bool bAllowDuplicates = false) 
    { 
        m_hExpectedType         = hType; 
        m_bAllowDuplicates      = bAllowDuplicates;
        // IsSubclassOf is false for Component itself, so only strict subclasses allow the asset
        // source; otherwise m_UseValue is forced true below.
        m_bAllowCollectionAsset = hType.IsSubclassOf(typeof(Component));
        m_Asset                 = null;
        m_Value                 = null;
        m_UseValue              = m_bAllowCollectionAsset ? false : true;

        m_nIteratorIndex        = -1;
    }

    public                          Type        GetExpectedType()           { return m_hExpectedType == null ? typeof(Component) : m_hExpectedType; }
    public                          bool        GetAllowDuplicates()        { return m_bAllowDuplicates; }
    public                          bool        GetAllowCollectionAsset()   { return m_bAllowCollectionAsset; }

    //==============================================================================================================================================================================================
    // IEnumerable / IEnumerator
    public          IEnumerator     GetEnumerator()             { m_nIteratorIndex = -1; return this; }
    /// <summary>
    /// Advances first, then bounds-checks against the selected source. A null array or asset ends
    /// enumeration at once.
    /// </summary>
    public          bool            MoveNext()                  { m_nIteratorIndex++; if (m_UseValue) return m_Value != null && m_nIteratorIndex < m_Value.Length; else return m_Asset != null && m_nIteratorIndex < m_Asset.Length; }
    public          void            Reset()                     { m_nIteratorIndex = -1; }
    public          object          Current
    {
        get
        {
            // An index error, such as reading at -1 before the first MoveNext, is rethrown as
            // InvalidOperationException, the exception IEnumerator uses for a cursor out of
            // position.
            try
            {
                return m_UseValue ? m_Value[m_nIteratorIndex] : m_Asset[m_nIteratorIndex];
            }
            catch (IndexOutOfRangeException)
            {
                throw new InvalidOperationException();
            }
        }
    }

    //==============================================================================================================================================================================================
    // Utility
    public          bool        Contains(UnityEngine.Object hObject)
    {
        // Matching is by reference. GetEnumerator resets this instance's cursor and returns a
        // boxed copy, so the loop advances the copy.
        foreach (var obj in this) if (ReferenceEquals(obj, hObject)) return true;
        return false;
    }

    public int                  Length
    {
        get
        {
            // Reports zero instead of failing when the selected source is null.
            if (m_UseValue)
                return m_Value != null ? m_Value.Length : 0;

            return m_Asset != null ? m_Asset.Length : 0;
        }
    }
}
