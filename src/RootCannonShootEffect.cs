/*
 * Reveals a glowing screen by hiding its plain counterpart, then fades the screen's emission
 * colour from the initial to the final colour over m_SwitchDuration. The colour is written through
 * a material property block, so the material itself is not edited. Awake shows the plain object
 * until DoEffect is called.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class RootCannonShootEffect : MonoBehaviour
{
    [SerializeField]
    GameObject m_NoEmissionScreenObject;
    [SerializeField]
    GameObject m_EmissionScreenObject;

    [SerializeField]
    float m_SwitchDuration;

    [SerializeField, ColorUsage(true, true)]
    Color m_InitialEmissionColor;
    [SerializeField, ColorUsage(true, true)]
    Color m_FinalEmissionColor;

    void Awake()
    {
        m_NoEmissionScreenObject.SetActive(true);
        m_EmissionScreenObject.SetActive(false);
    }

    [ContextMenu("Play Effect")]
    public void DoEffect()
    {
        StartCoroutine(PlayEffectCoroutine());
    }

    IEnumerator PlayEffectCoroutine()
    {
        m_NoEmissionScreenObject.SetActive(false);
        m_EmissionScreenObject.SetActive(true);

        // The emissive object must carry a Renderer.
        var renderer = m_EmissionScreenObject.GetComponent<Renderer>();
        MaterialPropertyBlock mpb = new MaterialPropertyBlock();
        mpb.Clear();
        mpb.SetColor("_EmissionColor", m_InitialEmissionColor);
        renderer.SetPropertyBlock(mpb);

        float t = 0;
        // If the duration is zero or less, the loop is skipped and only the final colour below is
        // applied.
        while (t < m_SwitchDuration)
        {
            float percent = Mathf.Clamp01(t / m_SwitchDuration);
            mpb.Clear();
            mpb.SetColor("_EmissionColor", Color.Lerp(m_InitialEmissionColor, m_FinalEmissionColor, percent));
            renderer.SetPropertyBlock(mpb);

            t += Time.deltaTime;

            yield return null;
        }

        // The loop exits with the last percentage below 1, so the exact final colour is written
        // after it.
        mpb.Clear();
        mpb.SetColor("_EmissionColor", m_FinalEmissionColor);
        renderer.SetPropertyBlock(mpb);
    }
}
