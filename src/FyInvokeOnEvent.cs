/*
 * Relays events to invoke objects. OnEnable registers this listener with each event asset in
 * m_Events and OnDisable deregisters it from each. When any registered event fires, every entry of
 * m_InvokeObjects is invoked in list order. The editor hierarchy hook shows a warning while either
 * list is empty.
 */
using UnityEngine;

/// <summary>
/// Receives an event and invokes a list of invoke components.
/// </summary>
public class FyInvokeOnEvent : MonoBehaviour, IFyEventListener, IFyEditorHierarchyMessage
{
    public FyCollection  m_Events = new FyCollection(typeof(FyEventAsset), false);
    public FyCollection  m_InvokeObjects = new FyCollection(typeof(IFyInvoke), false);






    //------------------------------------------------------------------------
	private void OnEnable()
    {
        // The list is read at enable time, so events added to m_Events while the component is
        // enabled are not registered until the next OnEnable.
        foreach (FyEventAsset hEvent in m_Events)
        {
            hEvent.Register(this);
        }
    }

	//------------------------------------------------------------------------
    private void OnDisable()
    {
        foreach (FyEventAsset hEvent in m_Events)
        {
            hEvent.Deregister(this);
        }
    }

    //------------------------------------------------------------------------
    public void InvokeIndex( IFyInvoke hInvokeObject )
    {

    }

    //------------------------------------------------------------------------
    void IFyEventListener.OnEvent(FyEventAsset hAsset, Component hTriggeredBy)
    {
        // The firing event asset and the component that triggered it are not passed on; receivers
        // get this component as the source.
        foreach ( IFyInvoke hInvokeObject in m_InvokeObjects )
        {
            hInvokeObject.OnInvoke( this );
        }
    }

    //------------------------------------------------------------------------
    FyEditor.HierarchyState IFyEditorHierarchyMessage.GetHierarchyState( ref string sMessage )
    {
        // Events are checked first, so when both lists are empty only the event warning is
        // reported.
        if ( m_Events.Length == 0 )
        {
            sMessage = "event list is empty";
            return FyEditor.HierarchyState.WARNING;
        }

        if ( m_InvokeObjects.Length == 0 )
        {
            sMessage = "invoke list is empty";
            return FyEditor.HierarchyState.WARNING;
        }

        return FyEditor.HierarchyState.EMPTY;
    }
}
