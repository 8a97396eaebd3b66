/*
 * Keeps a runtime list of components of one named type, collected from the GameObjects passed to
 * Register and removed by Deregister. The type is resolved from m_TypeName on first use and
 * cached; if it cannot be resolved, GameObject registration does nothing. Listeners can subscribe
 * to a single change notification or to per-component added, removed or existing notifications.
 * The asset is its own enumerator, so enumeration state is stored in the asset itself.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
/**
* Enumerable collection of references of Unity Components.
 **/
[CreateAssetMenu(fileName = "NewCollection", menuName = "Weldalia/Collection", order = 1120)]
public class FyCollectionAsset : ScriptableObject, IEnumerable, IEnumerator
{
    // This dictates the filtered list of types that the inspector will display
    public string m_TypeName = string.Empty;

    private System.Type m_hType = null;
    private int m_nIteratorIndex = -1;

    private List<Component> m_aComponents = new List<Component>();

    public delegate void CollectionChanged();
    private event CollectionChanged m_fnCollectionChanged;

    public enum Modification
    {
        ADDED,
        REMOVED,
        EXISTING
    }

    public delegate void CollectionModification(Component hComponent, Modification eModification);
    private event CollectionModification m_fnCollectionModification;

    private void OnValidate()
    {
    }

    
    // Enumerator
    public System.Collections.IEnumerator GetEnumerator()
    {
        // Because this returns the asset itself with a reset index, all enumerations of one asset
        // share a single index, and a nested foreach, including the one in Contains, restarts it.
        m_nIteratorIndex = -1;
        return this;
    }

    public bool MoveNext()
    {
        return (++m_nIteratorIndex) < m_aComponents.Count;
    }

    public void Reset()
    {
        m_nIteratorIndex = -1;
    }

    public object Current
    {
        get
        {
            try
            {
                return m_aComponents[m_nIteratorIndex];
            }
            catch (IndexOutOfRangeException)
            {
                throw new InvalidOperationException();
            }
        }
    }


    public bool Contains(Component hComponent)
    {
        foreach (Component hFyComponent in this)
        {
            // Compares by reference rather than through Unity's overloaded equality.
            if (object.ReferenceEquals(hFyComponent, hComponent))
            {
                return true;
            }
        }
        return false;
    }

    public int Length
    {
        get { return m_aComponents.Count; }
    }

    public object this[int nIndex]
    {
        get { return m_aComponents[nIndex]; }
    }

    // Can pass the known type back from the objects index for convenience
    public T Get<T>(int nIndex)
        where T : Component
    {
        return (T)m_aComponents[nIndex];
    }

    public bool IsType(System.Type hType)
    {
        return (hType == m_hType);
    }

    public void Clear()
    {
        m_aComponents.Clear();
    }

    // Described CollectionChanged Functions
    public void Register(CollectionChanged fnChanged)
    {
        m_fnCollectionChanged += fnChanged;
    }
    public void Deregister(CollectionChanged fnChanged)
    {
        m_fnCollectionChanged -= fnChanged;
    }

    // Described CollectionModification Functions
    public void Register(CollectionModification fnModification, bool bNotifyOfExistingComponents = false)
    {
        m_fnCollectionModification += fnModification;

        // Lets a late subscriber catch up by sending EXISTING for each component already listed,
        // in list order.
        if (bNotifyOfExistingComponents)
        {
            foreach (Component hComponent in m_aComponents)
            {
                fnModification(hComponent, Modification.EXISTING);
            }
        }
    }

    public void Deregister(CollectionModification fnModification)
    {
        m_fnCollectionModification -= fnModification;
    }

    /// <summary>
    /// Static scratch list shared by every collection asset; GetComponents fills it and it is
    /// cleared after each use.
    /// </summary>
    static List<Component> m_aTemporary = new List<Component>();

    public void Register(GameObject go)
    {
        if (!InitializeType())
        {
            return;
        }

        go.GetComponents(m_hType, m_aTemporary);
        foreach (Component hComponent in m_aTemporary)
        {
            // There is no duplicate check, so registering the same GameObject twice lists its
            // components twice, and each Deregister removes one occurrence.
            m_aComponents.Add(hComponent);

            if (m_fnCollectionModification != null)
            {
                m_fnCollectionModification(hComponent, Modification.ADDED);
            }
        }

        // The change notification fires once per call, after all per-component notifications, even
        // when no component matched.
        if (m_fnCollectionChanged != null)
        {
            m_fnCollectionChanged();
        }

        m_aTemporary.Clear();
    }

    public void Deregister(GameObject go)
    {
        if (!InitializeType())
        {
            return;
        }

        go.GetComponents(m_hType, m_aTemporary);
        foreach (Component hComponent in m_aTemporary)
        {
            m_aComponents.Remove(hComponent);

            if (m_fnCollectionModification != null)
            {
                m_fnCollectionModification(hComponent, Modification.REMOVED);
            }
        }

        if (m_fnCollectionChanged != null)
        {
            m_fnCollectionChanged();
        }

        m_aTemporary.Clear();
    }

    bool InitializeType()
    {
        if (m_hType == null)
        {
            // The type is resolved only once, so later edits to m_TypeName have no effect after a
            // successful lookup.
            m_hType = FindTypeByName(m_TypeName);
        }

        return (m_hType != null);
    }

    System.Type FindTypeByName(string sTypeName)
    {
        // Names in the UnityEngine namespace without an assembly part get ", UnityEngine"
        // appended, for example "UnityEngine.Light" becomes "UnityEngine.Light, UnityEngine", so
        // Type.GetType can find types outside the calling assembly.
        bool bForceUnity = sTypeName.Contains("UnityEngine.") && !sTypeName.Contains(", UnityEngine");
        return System.Type.GetType(sTypeName + ((bForceUnity) ? ", UnityEngine" : string.Empty));
    }
}
