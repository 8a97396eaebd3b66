using UnityEngine;

/// <summary>
/// This component manages the registration of a specified game object into a FyGameObjectAsset.
/// </summary>
public class FyGameObjectRegistrar : MonoBehaviour
{
    //-----------------------------------------------------------------------------------------------------------------------------
    #region Public Variables

    /// <summary>
    /// The variable holding the registration of the gameobject object.
    /// </summary>
    [FyRequired]
    public FyGameObjectAsset m_Variable;

    /// <summary>
    /// The Object which will be registered into the variable provided.
    /// <para>If no value is setup within this object, the current GameObject will be the one registered.</para>
    /// </summary>
    [FyRequired]
    public GameObject m_Object;

    #endregion //Public Variables

    //-----------------------------------------------------------------------------------------------------------------------------
    #region MonoBehaviour Functions

    private void Reset()
    { 
        // Defaults to the owning object when the component is first added in the editor.
        m_Object = gameObject;
    }
    private void OnEnable()
    {
        // Registers on every enable, so the asset always holds the object of whichever registrar
        // was enabled most recently. A null m_Object falls back to this GameObject.
        m_Variable.Set((m_Object == null) ? gameObject : m_Object);                                			        
    }

    private void OnDisable()
    {
        // Clears the asset only while it still holds this registrar's object.
        if (ReferenceEquals(m_Variable.Get(), (m_Object == null) ? gameObject : m_Object)) { m_Variable.Set(null); }
    }

    #endregion //MonoBehaviour Functions
}
