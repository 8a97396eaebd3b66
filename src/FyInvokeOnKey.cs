/*
 * Polls the legacy Input manager each frame for m_Key and calls OnInvoke on every invoke object
 * when the selected condition holds, passing this component as the source. DOWN and UP match only
 * the frame on which the key changes state. HOLD matches every frame the key stays pressed, so
 * receivers run once per frame for as long as it is held.
 */
using UnityEngine;

public class FyInvokeOnKey : MonoBehaviour
{
    public enum InputType
    {
        DOWN,
        UP,
        HOLD,
    }





    public KeyCode      m_Key;          // key to check for using an Input system
    public InputType    m_InputType;    // invoke on key up, down or while being held

    public FyCollection m_InvokeObjects = new FyCollection( typeof(IFyInvoke), false );   // list of invoke component to call when the input condition is met





    //------------------------------------------------------------------------
    private void  Update()
	{
        // && binds tighter than ||, so each line pairs one mode with its query, and
        // short-circuiting means only the selected mode's query is evaluated.
        if ( m_InputType == InputType.DOWN && GetDown( m_Key ) ||
             m_InputType == InputType.UP   && GetUp( m_Key )   ||
             m_InputType == InputType.HOLD && GetHold( m_Key ) )
        {
            InvokeAll();
        }
	}

    //------------------------------------------------------------------------
    private void InvokeAll()
    {
        foreach ( IFyInvoke hInvokeObject in m_InvokeObjects )
        {
            hInvokeObject.OnInvoke( this );
        }
    }

    //------------------------------------------------------------------------
    private bool  GetDown( KeyCode keyCode )
    {
        return Input.GetKeyDown( keyCode );
    }

    //------------------------------------------------------------------------
    private bool  GetUp( KeyCode keyCode )
    {
        return Input.GetKeyUp( keyCode );
    }

    //------------------------------------------------------------------------
    private bool  GetHold( KeyCode keyCode )
    {
        return Input.GetKey( keyCode );
    }
}
