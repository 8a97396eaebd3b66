/*
 * Activates or deactivates a GameObject, or enables or disables a Behaviour, according to the
 * Release environment flag and the flag for the running platform. The check runs in Awake and
 * again after each inspector edit of an object in a scene.
 */
using UnityEngine;

public class FyPlatformEnabled : MonoBehaviour
{
    [FyRequired]
    public Object m_Object = null;
    public State m_State = State.ENABLE_OR_DISABLE;
    public FyFlags m_Platforms = new FyFlags(typeof(FyPlatform), false, (int)FyPlatform.Editor);
    public FyFlags m_Environment = new FyFlags(typeof(FyEnvironment), true);

    public enum State
    {
        ENABLE_OR_DISABLE = 0,
        ENABLE_ONLY,
        DISABLE_ONLY,
    }

    void Reset()
    {
        m_Object = gameObject;
    }

    void OnValidate()
    {
        // An object whose scene has no root objects, as with a prefab asset, is skipped.
        if(gameObject.scene.rootCount == 0)
        {
            return;
        }
        Awake();
    }

    void Awake()
    {
        if(m_Object == null)
        {
            return;
        }

        bool bGameEnvironment = false;
        bGameEnvironment |= m_Environment.IsOn((int)FyEnvironment.Release);

        int nPlatform = (int)Application.platform;
        bool bEnable = bGameEnvironment && m_Platforms.IsOn(nPlatform);
        // ENABLE_ONLY acts only when the result is enable, and DISABLE_ONLY only when it is
        // disable. For example, ENABLE_ONLY on a platform whose flag is off leaves the object as
        // it is.
        if(m_State == State.ENABLE_ONLY && !bEnable)
        {
            return;
        }
        if(m_State == State.DISABLE_ONLY && bEnable)
        {
            return;
        }

        GameObject hGameObject = (m_Object as GameObject);
        Behaviour hBehaviour = (m_Object as Behaviour);
        if(hGameObject != null)
        {
            hGameObject.SetActive(bEnable);
        }
        else if(hBehaviour != null)
        {
            hBehaviour.enabled = bEnable;
        }
        else
        {
            Debug.LogErrorFormat("Object '{0}' cannot be enabled/disabled!", m_Object);
        }
    }
}
