/*
 * Invokes a configured FyMethod, either on Start when m_InvokeOnStart is set or on demand through
 * Invoke. It runs only when the Release environment flag is on and the flag for the running
 * platform, taken as its integer value, is set. Reset points the method at this GameObject.
 */
using UnityEngine;

public class FyPlatformAction : MonoBehaviour
{
    public FyFlags m_Platforms = new FyFlags(typeof(FyPlatform), false, (int)FyPlatform.Editor);
    public FyFlags m_Environment = new FyFlags(typeof(FyEnvironment), true);

    [FyToggle]
    public bool m_InvokeOnStart = true;
    public FyMethod m_Method = new FyMethod();

    void Reset()
    {
        m_Method.m_hObject = gameObject;
    }

    void Start()
    {
        if(m_InvokeOnStart)
        {
            Invoke();
        }
    }

    public void Invoke()
    {
        bool bGameEnvironment = false;
        bGameEnvironment |= m_Environment.IsOn((int)FyEnvironment.Release);

        int nPlatform = (int)Application.platform;
        bool bShouldInvoke = bGameEnvironment && m_Platforms.IsOn(nPlatform);
        if(bShouldInvoke)
        {
            m_Method.Initialize();
            m_Method.InvokeVoid();
        }
    }
}
