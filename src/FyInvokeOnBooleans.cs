using UnityEngine;

/// <summary>
/// Evaluates a combination of booleans whenever one of them reports, then invokes the "true" or
/// "false" list. It is an invoke object itself, so other components can trigger a fresh evaluation.
/// </summary>
public class FyInvokeOnBooleans : MonoBehaviour, IFyInvoke 
{
    public enum InvokeOn
    {
        STATE_CHANGED,      // Invoke when the result of the boolean evaluation differs from the last evaluation result.
        EACH_EVALUTATION,   // Invoke with the evaluation result whenever a boolean triggers an evaluation (even if the result was the same as before.
    }

    [FyToggle( "True", "False" )]   public bool m_StartingState;        // whether to invoke the "on true" (checked) or "on false" (unchecked) invoke objects when the first evaluation result is received
    [FyToggle( "Yes", "No" )]       public bool m_EvaluateOnStart;      // if checked: the method boolean evaluation will be performed once on start (and, if written so ins the above flag, the result it sent to the invoke objects
    public InvokeOn             m_InvokeOn;         // see InvokeOn comments

    private bool                m_InternalState;    // starting state, as read from the starting state flag (even if the state is not invoked)

    public FyCollection         m_InvokeOnTrue              = new FyCollection( typeof( IFyInvoke ), false );   // invoke these objects when the evaluation result is true
    public FyCollection         m_InvokeOnFalse             = new FyCollection( typeof( IFyInvoke ), false );   // invoke these objects when the evaluation result is fale
    public FyBooleanCombination m_Booleans                  = new FyBooleanCombination();                       // collection of boolean assets and subgroups





    //------------------------------------------------------------------------
	private void  Awake()
	{
        // Seeded here so that, under STATE_CHANGED, a first result equal to the starting state
        // invokes nothing; only a differing result fires.
        m_InternalState = m_StartingState;

        if ( m_Booleans.Count == 0 )
        {
            Debug.LogWarning( "There are no boolean checks on InvokeOnBooleans component: " + FyTypes.GetPath( gameObject ) );
        }
	}
    
    //------------------------------------------------------------------------
	private void  Start()
	{
        if ( m_EvaluateOnStart == true )
        {
            // Goes through OnResult, so the STATE_CHANGED filter applies to this start evaluation
            // as well.
            OnResult( m_Booleans.Evaluate() );
        }
    }

	//------------------------------------------------------------------------
	private void OnEnable()
	{
        m_Booleans.RegisterToAssets();
        // Results arrive only while enabled; a disabled component keeps its last state and invokes
        // nothing.
        m_Booleans.Register( OnResult );
	}

	//------------------------------------------------------------------------
	private void  OnDisable()
	{
        m_Booleans.DeregisterFromAssets();
        m_Booleans.Deregister( OnResult );
	}

	//------------------------------------------------------------------------
	private void  OnResult( bool bResult )
	{
        //if the objects should be invoked whenever a  boolean check occurs, or the result differs from the last one
        if ( m_InvokeOn == InvokeOn.EACH_EVALUTATION || bResult != m_InternalState )
        {
            // Stored before invoking, so an invoked object that re-triggers an evaluation already
            // sees the new state and a repeated result is filtered.
            m_InternalState = bResult;
            InvokeInternalState();
        }
	}

    //------------------------------------------------------------------------
    private void InvokeInternalState()
    {
        // if evaluation result is true
        if ( m_InternalState == true )
        {
            InvokeCollection( m_InvokeOnTrue );
        }
        else
        {
            InvokeCollection( m_InvokeOnFalse );
        }
    }

    //------------------------------------------------------------------------
    private void InvokeCollection( FyCollection collection )
    {
        foreach ( IFyInvoke hInvokeObject in collection )
        {
            hInvokeObject.OnInvoke( this );
        }
    }

    //------------------------------------------------------------------------
    public void  OnInvoke( Component hFrom )
    {
        // The caller is ignored; the evaluation runs on demand and its result passes the same
        // filter as registered results.
        OnResult( m_Booleans.Evaluate() );
    }
}
