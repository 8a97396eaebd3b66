/*
 * Fires its invoke objects from Unity lifecycle messages. Each of Awake, OnEnable, Start,
 * OnDisable and OnDestroy tests its own InvokeOn value in m_InvokeOn and, if set, calls OnInvoke
 * on every invoke object with this component as the source. Each handler tests on its own, so any
 * combination of points can fire; with ENABLED and DISABLED both set, receivers run on every
 * activation toggle. Unity calls OnDisable before OnDestroy on an enabled object, so DISABLED
 * together with DESTROY invokes twice during destruction.
 */
using UnityEngine;

/// <summary>
/// Invokes an ignition callback on game object state change (awake, start, enable, disable, destroy).
/// </summary>
public class FyInvokeOnState : MonoBehaviour, IFyEditorHierarchyMessage
{
    public enum   InvokeOn
    {
        AWAKE,
        ENABLED,
        DISABLED,
        START,
        DESTROY,
    }





    /// <summary>
    /// START is the value passed in at construction and is the one Start tests; the hierarchy
    /// warning looks only at the invoke list, never at these flags.
    /// </summary>
    public FyFlags       m_InvokeOn      = new FyFlags(typeof(InvokeOn),
                                                 false,
                                                 (int)InvokeOn.START );

    public FyCollection  m_InvokeObjects = new FyCollection(typeof(IFyInvoke), false);






    //------------------------------------------------------------------------
	private void  Awake()
	{
        if ( m_InvokeOn.AllOn( (int)InvokeOn.AWAKE ) )
        {
            InvokeObjects();
        }
	}
    
    //------------------------------------------------------------------------
    private void OnEnable()
    {
        if ( m_InvokeOn.AllOn( (int)InvokeOn.ENABLED ) )
        {
            InvokeObjects();
        }
    }

	//------------------------------------------------------------------------
    private void  OnDisable()
    {
        if ( m_InvokeOn.AllOn( (int)InvokeOn.DISABLED ) )
        {
            InvokeObjects();
        }
    }

    //------------------------------------------------------------------------
    private void  Start()
    {
        if ( m_InvokeOn.AllOn( (int)InvokeOn.START ) )
        {
            InvokeObjects();
        }
    }

    //------------------------------------------------------------------------
    private void OnDestroy()
    {
        if ( m_InvokeOn.AllOn( (int)InvokeOn.DESTROY ) )
        {
            InvokeObjects();
        }
    }

    //------------------------------------------------------------------------
    private void InvokeObjects()
    {
        foreach ( IFyInvoke hInvokeObject in m_InvokeObjects )
        {
            hInvokeObject.OnInvoke( this );
        }
    }

    //------------------------------------------------------------------------
    FyEditor.HierarchyState IFyEditorHierarchyMessage.GetHierarchyState( ref string sMessage )
    {
        if ( m_InvokeObjects.Length == 0 )
        {
            sMessage = "invoke list is empty";
            return FyEditor.HierarchyState.WARNING;
        }

        return FyEditor.HierarchyState.EMPTY;
    }
}
