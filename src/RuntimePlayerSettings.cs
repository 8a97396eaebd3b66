/*
 * Applies the target frame rate and, if enabled, stops the screen from sleeping, once when the
 * object wakes.
 */
using UnityEngine;

public class RuntimePlayerSettings : MonoBehaviour
{
    public int m_Fps;
    public bool m_KeepScreenAwake;

    private void Awake()
    {
        Application.targetFrameRate = m_Fps;
        if (m_KeepScreenAwake)
        {
            Screen.sleepTimeout = SleepTimeout.NeverSleep;
        }
    }
}
