/*
 * Serialized variable that copies m_StartingValue into m_Value on enable and tells registered
 * listeners the new value, old value and source object whenever Set changes it.
 */
using System;
using UnityEngine;

#pragma warning disable CS0649

/// <summary>
/// A variable that can have events fired on change!
/// </summary>
public abstract class FyVariableAsset<T> : ScriptableObject, IFyVariable
{
    #region Public, Static and Constant Variables

    public T m_StartingValue;
    public T m_Value;

    #endregion
    #region Private, Protected or Internal Variables

    OnVariableChanged m_fnOnChanged;

    [SerializeField, FyReadOnly]
    private string m_GUID = string.Empty;

    #endregion
    #region Public and Protected Methods

    public string GUID { get { return m_GUID; } }

    [ContextMenu("Regenerate GUID")]
    public void RegenerateGUID()
    {
        FyIdentifierHelper.RegenerateGUID(ref m_GUID);
    }

    #endregion
    #region Private, Protected or Internal Methods

    private void OnEnable()
    {
        m_Value = m_StartingValue;
    }
    private void OnValidate()
    {
        if (m_fnOnChanged != null)
        {
            // An editor edit fires listeners with the current value as both new and old, and with
            // this asset as the source.
            m_fnOnChanged(m_Value, m_Value, this);
        }
    }

    #endregion
    #region Unity Callbacks

    /// <summary>
    /// Restores the starting value without notifying listeners.
    /// </summary>
    public virtual void ResetVariable()
    {
        m_Value = m_StartingValue;
    }
    public void Register(OnVariableChanged fnChanged)
    {
        m_fnOnChanged += fnChanged;
    }
    public void Deregister(OnVariableChanged fnChanged)
    {
        m_fnOnChanged -= fnChanged;
    }
    /// <summary>
    /// Does nothing when the value is unchanged, judged by both being null or by Equals; for value
    /// types only Equals decides. Passing bNotify false changes the value silently.
    /// </summary>
    public void Set(T iNewValue, bool bNotify = true, UnityEngine.Object hFromObject = null)
    {
        if (iNewValue == null && m_Value == null)
            return;

        if (iNewValue != null && m_Value != null && iNewValue.Equals(m_Value) == true)
            return;

        T oldValue = m_Value;
        m_Value = iNewValue;

        if (bNotify == true && m_fnOnChanged != null)
            m_fnOnChanged(m_Value, oldValue, hFromObject);
    }
    public T Get()
    {
        return m_Value;
    }

    #endregion
}
