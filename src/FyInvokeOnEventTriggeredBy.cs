using UnityEngine;

/// <summary>
/// Receives an event; if the event was not called by a game object from the list of game objects the should check against - ignores the event.
/// If it was called from such an object - invokes a list of invoke component.
/// </summary>
public class FyInvokeOnEventTriggeredBy : MonoBehaviour, IFyEventListener
{
    public FyCollection  m_Events        = new FyCollection( typeof(FyEventAsset), false );
    public FyCollection  m_InvokeObjects = new FyCollection( typeof(IFyInvoke), false );
    public FyCollection  m_ValidCallers  = new FyCollection( typeof(GameObject), false );





    //------------------------------------------------------------------------
    private void OnEnable()
    {
        foreach ( FyEventAsset hEvent in m_Events )
        {
            hEvent.Register( this );
        }
    }

	//------------------------------------------------------------------------
    private void OnDisable()
    {
        foreach ( FyEventAsset hEvent in m_Events )
        {
            hEvent.Deregister( this );
        }
    }

    //------------------------------------------------------------------------
    void IFyEventListener.OnEvent( FyEventAsset hAsset, Component hTriggeredBy )
    {
        if ( hTriggeredBy == null )
        {
            // An event without a caller cannot be matched against the list, so it is logged and
            // dropped.
            Debug.LogWarning( "Event listener: " + FyTypes.GetPath( gameObject ) + " received an event callback with the caller not being assigned." );
            return;
        }

        // check if the object which triggered the event is in the list of allowed objects
        bool  bPass = false;
        foreach ( GameObject hObject in m_ValidCallers )
        {
            // Compared by reference with the caller's game object, so only those exact objects
            // pass. Any component on a listed object also passes.
            if ( System.Object.ReferenceEquals( hObject, hTriggeredBy.gameObject ) )
            {
                bPass = true;
            }
        }

        if ( bPass == false )
            return;


        // now invoke objects
        foreach ( IFyInvoke hInvokeObject in m_InvokeObjects )
        {
            // Unlike the plain event invoker, the original caller is passed on as the sender.
            hInvokeObject.OnInvoke( hTriggeredBy );
        }
    }
}
