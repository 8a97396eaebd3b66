/*
 * Enables, disables or toggles a list of objects when one of up to three event assets fires. Awake
 * registers this listener with each assigned event and OnDestroy deregisters it. OnEvent maps the
 * firing asset to a state and passes it to Invoke. Invoke walks m_Objects and picks an action by
 * exact runtime type. Behaviours and component assets get their enabled flag set, GameObjects and
 * game object assets get SetActive, and collection assets apply the state to each Behaviour they
 * yield. OnValidate strips unsupported entries in the editor.
 */
using UnityEngine;

//---------------------------------------------------------------------------------------------------------------------------------
#region Class: FyEventEnableDisable
//---------------------------------------------------------------------------------------------------------------------------------
/// <summary>
/// This component provides support for registration of an event to enable or disable a set of referenced objects, supporting 
/// FyComponentAsset.
/// </summary>
public class FyEventEnableDisable : MonoBehaviour, IFyEventListener, IFyEditorHierarchyMessage
{
    //-----------------------------------------------------------------------------------------------------------------------------
    #region Private Enumerators

    private enum State { ENABLE, DISABLE, TOGGLE }

    #endregion //Private Enumerators

    //-----------------------------------------------------------------------------------------------------------------------------
    #region Public Variables

    public FyEventAsset     m_EnableEvent;
    public FyEventAsset     m_DisableEvent;
    public FyEventAsset     m_ToggleEvent;
    /// <summary>
    /// Entries are plain Objects, so mixed kinds can sit in one list; Invoke and OnValidate decide
    /// per entry what it is.
    /// </summary>
    public FyCollection     m_Objects = new FyCollection(typeof(Object), false);

    #endregion //Public Variables

    #region MonoBehaviour Functions

    private void OnValidate()
    {
        //Make sure only the supported types are provided!
        int nIndex = 0;
        foreach(Object iObject in m_Objects)
        {
            // The counter is incremented before any check, so it is one-based for the entry being
            // examined.
            nIndex++;

            // Null entries are left in place here; Invoke reports them instead.
            if(iObject == null) continue;
            System.Type tType = iObject.GetType();

            // These asset checks use exact type equality, so a subclass of an asset type falls
            // through and is rejected.
            if(tType == typeof(FyCollectionAsset)) continue;

            if(tType == typeof(FyGameObjectAsset)) continue;
            if(tType == typeof(GameObject)) continue;

            if(tType == typeof(FyComponentAsset)) continue;
            // IsSubclassOf is false for Behaviour itself, so the exact type needs its own check
            // before the subclass test.
            if(tType == typeof(Behaviour)) continue;
            if(tType.IsSubclassOf(typeof(Behaviour))) continue;

            Debug.LogErrorFormat("Invalid object type <i><color=red>{0}</color></i> for enable/disable!\n"
                                 + "Supported types are: "
                                 + "<i><color=yellow>Behaviour, GameObject, FyComponentAsset, FyGameObjectAsset, FyCollectionAsset</color></i>", tType);

            // nIndex-1 turns the one-based count back into the array position. For example, an
            // invalid third entry gives nIndex 3 and removes element 2.
            FyTypes.ArrayRemoveAt(ref m_Objects.m_Value, nIndex-1);
            // Only the first unsupported entry is removed per call. Leaving the loop here avoids
            // continuing to enumerate a collection whose array was just replaced.
            break;
        }
    }

    private void Awake()
    {
        // Registration lasts from Awake to OnDestroy, independent of whether this component is
        // enabled. Unassigned fields are skipped.
        if(m_EnableEvent != null) m_EnableEvent.Register(this);
        if(m_DisableEvent != null) m_DisableEvent.Register(this);
        if(m_ToggleEvent != null) m_ToggleEvent.Register(this);
    }

    private void OnDestroy()
    {
        // Deregistration mirrors Awake with the same null checks, so only events that were
        // registered are removed.
        if(m_EnableEvent != null) m_EnableEvent.Deregister(this);
        if(m_DisableEvent != null) m_DisableEvent.Deregister(this);
        if(m_ToggleEvent != null) m_ToggleEvent.Deregister(this);
    }

    #endregion //MonoBehaviour Functions

    //-----------------------------------------------------------------------------------------------------------------------------
    #region Private Functions

    private void Invoke(State eState)
    {
        //Invoke the enable/disable state for all the provided references!
        int nIndex = 0;
        foreach(Object iObject in m_Objects)
        {
            nIndex++;
            if(iObject == null)
            {
                // The logged index is one-based, matching the counter incremented above.
                Debug.LogErrorFormat("Object reference at index {0} is <b><color=red>NULL</color></b>!", nIndex);
                continue;
            }

            //Check if it's a Behaviour...
            System.Type tType = iObject.GetType();
            // Any Behaviour subclass matches here, so a Behaviour entry never reaches the asset
            // checks below.
            if((tType == typeof(Behaviour)) || tType.IsSubclassOf(typeof(Behaviour)))
            {
                Behaviour iBehaviour = ((Behaviour)iObject);
                // ENABLE gives true and DISABLE gives false. TOGGLE inverts the current flag, so
                // each TOGGLE event flips it again.
                iBehaviour.enabled = (eState == State.ENABLE) ?                                     true :      // Enable
                                     (eState == State.DISABLE) ?                                    false :     // Disable
                                     !iBehaviour.enabled  ;                                                     // Toggle
                continue;
            }

            //Check if it's a FyComponentAsset with a Behaviour...
            if(tType == typeof(FyComponentAsset))
            {
                FyComponentAsset hComponentAsset = ((FyComponentAsset)iObject);
                // The cast yields null both for a non-Behaviour component and for a handle that
                // resolves to nothing. Both cases log and skip the entry.
                Behaviour iBehaviour = hComponentAsset.Get() as Behaviour;
                if(iBehaviour == null)
                {
                    Debug.LogErrorFormat("<i><color=yellow>FyComponentAsset</color></i> at index {0} contains a non-Behaviour component type, or invalid handle!", nIndex);
                    continue;
                }

                iBehaviour.enabled = (eState == State.ENABLE) ?                                     true :      // Enable
                                     (eState == State.DISABLE) ?                                    false :     // Disable
                                     !iBehaviour.enabled  ;                                                     // Toggle
                continue;
            }

            //Check if it's a GameObject...
            if(tType == typeof(GameObject))
            {
                GameObject hGameObject = ((GameObject)iObject);
                // Toggle reads activeSelf, the object's own flag, so an object under an inactive
                // parent still has its own flag flipped.
                hGameObject.SetActive((eState == State.ENABLE) ?                    true :      // Enable
                                      (eState == State.DISABLE) ?                   false :     // Disable
                                      !hGameObject.activeSelf)  ;                               // Toggle

                continue;
            }

            //Check if it's a FyGameObjectAsset...
            if(tType == typeof(FyGameObjectAsset))
            {
                FyGameObjectAsset hGameObjectAsset = ((FyGameObjectAsset)iObject);
                // A null result means the asset currently holds no object, and the entry is
                // skipped with an error.
                GameObject hObject = hGameObjectAsset.Get();
                if(hObject == null)
                {
                    Debug.LogErrorFormat("<i><color=yellow>FyGameObjectAsset</color></i> at index {0} contains an invalid handle!", nIndex);
                    continue;
                }

                hObject.SetActive((eState == State.ENABLE) ?                    true :      // Enable
                                  (eState == State.DISABLE) ?                   false :     // Disable
                                  !hObject.activeSelf)  ;                                   // Toggle

                continue;
            }

            //Check if it's a FyCollectionAsset...
            if(tType == typeof(FyCollectionAsset))
            {
                FyCollectionAsset hCollectionAsset = ((FyCollectionAsset)iObject);
                // The state is applied to each component the collection yields. Non-Behaviour
                // components are reported individually but carry the collection's index, not their
                // own.
                foreach(Component iComponent in hCollectionAsset)
                {
                    Behaviour iBehaviour = iComponent as Behaviour;
                    if(iBehaviour == null)
                    {
                        Debug.LogErrorFormat("<i><color=yellow>FyCollectionAsset</color></i> at index {0} contains a non-Behaviour component type, or invalid handle!!", nIndex);
                        continue;
                    }

                    iBehaviour.enabled = (eState == State.ENABLE) ?                                     true :      // Enable
                                         (eState == State.DISABLE) ?                                    false :     // Disable
                                         !iBehaviour.enabled  ;                                                     // Toggle
                }

                continue;
            }

            // This is reached by types that pass none of the exact checks above, such as
            // subclasses of the asset types.
            Debug.LogErrorFormat("Invalid object type <i><color=red>{0}</color></i> for enable/disable, at index {1}!\n"
                                 + "Supported types are: "
                                 + "<i><color=yellow>Component, GameObject, FyComponentAsset, FyGameObjectAsset, FyCollectionAsset</color></i>", tType, nIndex);
        }
    }

    #endregion //Private Functions
    //-----------------------------------------------------------------------------------------------------------------------------
    #region IFyEventListener Functions

    void IFyEventListener.OnEvent(FyEventAsset hAsset, Component hTriggeredBy)
    {
        // The branches are tested in order. If one asset is assigned to several fields, enable
        // takes precedence over disable, and disable over toggle. Events from any other asset are
        // ignored.
        if(hAsset == m_EnableEvent) Invoke(State.ENABLE);
        else if(hAsset == m_DisableEvent) Invoke(State.DISABLE);
        else if(hAsset == m_ToggleEvent) Invoke(State.TOGGLE);
    }

    #endregion //IFyEventListener Functions
    //-----------------------------------------------------------------------------------------------------------------------------
    #region IFyEditorHierarchyMessage Functions

    FyEditor.HierarchyState IFyEditorHierarchyMessage.GetHierarchyState(ref string sMessage)
    {
        // The warning appears only when all three fields are empty; one assigned event is enough
        // to clear it.
        if((m_EnableEvent == null) && (m_DisableEvent == null) && (m_ToggleEvent == null))
        {
            sMessage = "no events have been set";
            return FyEditor.HierarchyState.WARNING;
        }

        // With at least one event assigned, the hierarchy shows no message for this component.
        return FyEditor.HierarchyState.EMPTY;
    }

    #endregion //IFyEditorHierarchyMessage Functions
}

#endregion //FyEventEnableDisable
