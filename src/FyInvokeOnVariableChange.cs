/*
 * Subscribes InvokeObjects as the change callback of every IFyVariable in m_Variables on enable,
 * and unsubscribes it on disable. Each change reported by any listed variable calls OnInvoke on
 * every invoke object, so changes to two variables trigger the receivers twice. The hierarchy hook
 * warns when either list is empty, checking variables first.
 */
using UnityEngine;

/// <summary>
/// Invokes an ignition callback when a variable value changes. Allows multiple variable registry.
/// </summary>
public class FyInvokeOnVariableChange : MonoBehaviour, IFyEditorHierarchyMessage
{
    public FyCollection     m_Variables = new FyCollection( typeof( IFyVariable ), false );
    public FyCollection     m_InvokeObjects = new FyCollection( typeof( IFyInvoke ), false );






    //------------------------------------------------------------------------
    private void  OnEnable()
    {
        // Registration uses the list as it stands on enable; entries added later are picked up
        // only at the next enable.
        foreach ( IFyVariable hVariable in m_Variables )
        {
            hVariable.Register( InvokeObjects );
        }
    }

	//------------------------------------------------------------------------
    private void  OnDisable()
    {
        foreach ( IFyVariable hVariable in m_Variables )
        {
            hVariable.Deregister( InvokeObjects );
        }
    }

    //------------------------------------------------------------------------
    private void  InvokeObjects( object iNewValue, object iOldValue, UnityEngine.Object hChangedBy )
    {
        // The new value, old value and changer are ignored; receivers see only this component as
        // the source.
        foreach ( IFyInvoke hInvokeObject in m_InvokeObjects )
        {
            hInvokeObject.OnInvoke( this );
        }
    }

    //------------------------------------------------------------------------
    FyEditor.HierarchyState IFyEditorHierarchyMessage.GetHierarchyState( ref string sMessage )
    {
        if ( m_Variables.Length == 0 )
        {
            sMessage = "variable list is empty";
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
