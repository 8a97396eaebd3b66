using UnityEngine;

public class FyInvokeOnInterval : MonoBehaviour, IFyEditorHierarchyMessage
{
    [FyToggle]      public bool         m_MultipleInvokesPerFrame   = false;    // set to true if multiple invokes per frame are allowed (i.e. interval time is low and there's a lot of time to fill), inactive by default

    public float    m_Interval  = 5f;   // time, in seconds, between the invocation of objects
    private float   m_fTime     = 0f;   // accumulator variable, measuring how much time has elapsed since the last invocation

    public FyCollection m_InvokeObjects = new FyCollection( typeof(IFyInvoke), false ); // list of invoke objects to be called on interval





    //------------------------------------------------------------------------
    private void  Reset()
    {
        OnValidate();
    }

    //------------------------------------------------------------------------
    private void  OnValidate()
    {
        // A floor above zero keeps the catch-up loop in Update finite; with an interval of zero it
        // would never end.
        m_Interval = Mathf.Max( 0.005f, m_Interval );
    }

    //------------------------------------------------------------------------
	private void  Update()
	{
        bool bInvokedAtLeastOnce = false;

        // Scaled delta time, so a time scale of zero pauses the timer.
        m_fTime += Time.deltaTime;

        // while there is more time to fill
        while ( m_fTime >= m_Interval )
        {
            // Excess time is drained either way, so without multiple invokes, missed ticks are
            // dropped rather than deferred. An interval of 0.5 and a 1.2 s frame invoke once, or
            // twice if allowed, leaving 0.2 s.
            if ( m_MultipleInvokesPerFrame == true || bInvokedAtLeastOnce == false )
            {
                foreach ( IFyInvoke hInvokeObject in m_InvokeObjects )
                {
                    hInvokeObject.OnInvoke( this );
                }

                bInvokedAtLeastOnce = true;
            }

            m_fTime -= m_Interval;
        }
	}

    //------------------------------------------------------------------------
    public void  ResetTime()
    {
        m_fTime = 0f;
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
