using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Interactable system scriptable object.
/// The interaction system holds a database of 'Interactable' gameobjects and facilitates the translation
/// between screen space touch input and those interactable items.
/// </summary>
[CreateAssetMenu(fileName = "NewInteractableSystem", menuName = "Example Studio/System Assets/Interactable System", order = 1020)]
public class FyInteractableSystemAsset : ScriptableObject
{
    #region Public, Static and Constant Variables

    public Dictionary<ulong, Interactable> m_aRegistry = new Dictionary<ulong, Interactable>();

    #endregion
    #region Private, Protected or Internal Variables

    private Stack<Interactable> m_aInteractablePool = new Stack<Interactable>();

    #endregion
    #region Public and Protected Methods

    /// <param name="hObject">'Interactable' WorldObject object. This can be a GameObject or Transform.</param>
    /// <param name="fnCallback">'Interactable' callback function. Called when Input events are triggered.</param>
    /// <param name="hInteractionSpace">'Interactable' world space or screen space collider. This can be a collider 2D or 3D.</param>
    /// <param name="eBehavior">Interaction behaviour.</param>
    /// <param name="nPriority">Interactable 'priority'. Used to determine what 'Interactable' the is 'on top'.</param>
    /// <param name="hUserData">User data. Can be set to reference scripts (e.g. "this" for MonoBehaviours) to enable multiple components to register for the same event.</param>
    /// <param name="nHashModifier">Use to avoid hash collisions when registering multiple Interactables for a single object/GameObject</param>
    public void Register(object hObject, FyInputController.InputEvent fnCallback, 
        object hInteractionSpace = null, 
        FyInputController.InputBehavior eBehavior = FyInputController.InputBehavior.SINGLE,
        int nPriority = 0, int nHashModifier = 0, object hUserData = null, int nMaxInputCount = 1)
    {
        // The key puts nHashModifier in the upper 32 bits and the object's hash in the lower bits,
        // so one object can hold several entries with different modifiers. Deregister and Find
        // must build the key the same way.
        ulong nHash = ((ulong)nHashModifier << 32) + (ulong)hObject.GetHashCode();

        if(hObject is GameObject)
        {
            GameObject hGameObject = (GameObject)hObject;
            Collider   hCollider = hGameObject.GetComponent<Collider>();

            // A GameObject is swapped for its 3D collider, or its 2D collider if there is none;
            // with neither, the stored object becomes null.
            hObject = (hCollider != null) ? (object)hCollider : hGameObject.GetComponent<Collider2D>();
        }

        if(hInteractionSpace is GameObject)
        {
            GameObject hGameObject = (GameObject)hInteractionSpace;
            Collider hCollider = hGameObject.GetComponent<Collider>();

            hInteractionSpace = (hCollider != null) ? (object)hCollider : hGameObject.GetComponent<Collider2D>();
        }

        // Entries returned by Deregister are reused here, so every field must be assigned again
        // below.
        Interactable hInteractable = (m_aInteractablePool.Count == 0) ? new Interactable() : m_aInteractablePool.Pop();
        hInteractable.m_hObject             = hObject;
        hInteractable.m_hInteractionSpace   = hInteractionSpace;
        hInteractable.m_eBehavior           = eBehavior;
        hInteractable.m_nPriority           = nPriority;
        hInteractable.m_fnEventCallback     = fnCallback;
        hInteractable.m_hUserData           = hUserData;
        hInteractable.m_MaxInputs           = nMaxInputCount;

        // Dictionary.Add throws if the same object and modifier are already registered.
        m_aRegistry.Add(nHash, hInteractable);
    }
    public void Deregister(object hObject, int nHashModifier = 0)
    {
        ulong nHash = ((ulong)nHashModifier << 32) + (ulong)hObject.GetHashCode();
        Interactable hInteractable;

        // An unknown object or modifier is ignored, so Deregister may be called more than once.
        if(m_aRegistry.TryGetValue(nHash, out hInteractable) == true)
        {
            // The entry is cleared before pooling so it holds no references to the object, the
            // callback or the user data while it waits to be reused.
            hInteractable.Clear();
            m_aInteractablePool.Push(hInteractable);

            m_aRegistry.Remove(nHash);
        }
    }
    public bool Find(ulong nHash, out Interactable hInteractable)
    {
        return m_aRegistry.TryGetValue(nHash, out hInteractable);
    }

    #endregion
    #region Public, Protected or Internal Classes, Structs, Delegates and Enumerations

    public class Interactable
    {
        public object                        m_hObject;
        public object                        m_hInteractionSpace;
        public int                           m_nPriority;
        public int                           m_MaxInputs = 1;        // Max inputs to accept (Behaviour dependent)
        public FyInputController.InputBehavior m_eBehavior;
        public FyInputController.InputEvent    m_fnEventCallback;
        public object                          m_hUserData;

        /// <summary>
        /// Only reference fields are cleared; priority, behaviour and max inputs are left as they
        /// are and are set again by Register.
        /// </summary>
        public void Clear()
        {
            m_hObject = m_hInteractionSpace = null;
            m_fnEventCallback = null;
            m_hUserData = null;
        }
    }

    #endregion
    #region Private, Protected or Internal Methods

    #endregion
    #region Unity Callbacks

    #endregion
}
