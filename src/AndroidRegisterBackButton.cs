/*
 * While enabled, this object sits on the back-button stack held by AndroidBackButtonHandler, and
 * it is removed on disable or destroy, as the two inspector flags allow. When it is on top and the
 * back key is released, each object in m_InvokeObjects is invoked.
 */
using UnityEngine;

public class AndroidRegisterBackButton : MonoBehaviour
{
    [SerializeField]
    private bool m_RegisterAutomatically=true;
    [SerializeField]
    private bool m_DeregisterAutomatically=true;
    [SerializeField]
    private FyCollection m_InvokeObjects = new FyCollection(typeof(IFyInvoke),false);
    
    private void OnEnable()
    {
        if(m_RegisterAutomatically==true)
        {
            Register();
        }
    }

    void OnDisable()
	{
        if (m_DeregisterAutomatically == true)
        {
            Deregister();
        }
	}

	void OnDestroy()
    {
        // Deregisters even when the disable flag is off.
        Deregister();
    }


    public void Register()
    {
        AndroidBackButtonHandler.Instance.Register( this );
    }

    public void Deregister()
    {
        AndroidBackButtonHandler.Instance.Deregister( this );
    }

    public void OnBackButtonPressed()
    {
        Debug.Log("Escape Pressed on " + name);
        foreach( IFyInvoke iInvoke in m_InvokeObjects )
            iInvoke.OnInvoke( this );
    }
}
