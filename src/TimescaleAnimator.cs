/*
 * Writes m_OverrideTimescale to the global time scale every frame and resets it to 1 when
 * disabled.
 */
using UnityEngine;

public class TimescaleAnimator : MonoBehaviour
{
    public float m_OverrideTimescale = 1.0f;

    private void Update()
    {
        Time.timeScale = m_OverrideTimescale;
    }

    private void OnDisable()
    {
        Time.timeScale = 1.0f;
    }
}
