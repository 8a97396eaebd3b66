/*
 * Animates one float, _Fresnel, on this object's Renderer through a MaterialPropertyBlock, between
 * a minimum for faded out and a maximum for faded in. FadeIn and FadeOut stop any running fade and
 * start FadeCouroutine, while SetFadedIn and SetFadedOut apply the end value at once. Toggle
 * chooses a direction from the last requested state.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class FresnelAnimator : MonoBehaviour
{
    [SerializeField]
    float m_FresnelMinValue;

    [SerializeField]
    float m_FresnelMaxValue;

    [SerializeField]
    float m_Duration;

    [SerializeField]
    AnimationCurve m_Curve;

    [SerializeField]
    bool m_UseDifferentCurvesForInAndOut;

    [SerializeField]
    AnimationCurve m_CurveIn;

    [SerializeField]
    AnimationCurve m_CurveOut;

    MaterialPropertyBlock m_MaterialPropertyBlock;

    Renderer m_Renderer;

    /// <summary>
    /// Target state of the latest request, set before the fade finishes.
    /// </summary>
    bool m_FadedIn;

    /// <summary>
    /// The running fade, kept so a new request can stop it first.
    /// </summary>
    IEnumerator m_FadeCR;

    void Awake()
    {
        m_MaterialPropertyBlock = new MaterialPropertyBlock();
        m_Renderer = GetComponent<Renderer>();
    }

    [ContextMenu("Fade Out")]
    public void FadeOut()
    {
        m_FadedIn = false;
        if (m_FadeCR != null)
        {
            StopCoroutine(m_FadeCR);
        }

        m_FadeCR = FadeCouroutine(true);

        StartCoroutine(m_FadeCR);
    }

    [ContextMenu("Fade In")]
    public void FadeIn()
    {
        m_FadedIn = true;
        if (m_FadeCR != null)
        {
            StopCoroutine(m_FadeCR);
        }

        m_FadeCR = FadeCouroutine(false);

        StartCoroutine(m_FadeCR);
    }

    [ContextMenu("Toggle")]
    public void Toggle()
    {
        if (m_FadedIn)
        {
            FadeOut();
        }
        else
        {
            FadeIn();
        }
    }

    public void SetFadedOut()
    {
        // Created lazily here so this also works when called before Awake has run.
        if (m_MaterialPropertyBlock == null)
        {
            m_MaterialPropertyBlock = new MaterialPropertyBlock();
        }
        if (m_Renderer == null)
        {
            m_Renderer = GetComponent<Renderer>();
        
        }
        m_FadedIn = false;

        m_MaterialPropertyBlock.Clear();
        m_MaterialPropertyBlock.SetFloat("_Fresnel", m_FresnelMinValue);

        m_Renderer.SetPropertyBlock(m_MaterialPropertyBlock);
    }

    public void SetFadedIn()
    {
        if (m_MaterialPropertyBlock == null)
        {
            m_MaterialPropertyBlock = new MaterialPropertyBlock();
        }
        if (m_Renderer == null)
        {
            m_Renderer = GetComponent<Renderer>();
        
        }
        m_FadedIn = true;

        m_MaterialPropertyBlock.Clear();
        m_MaterialPropertyBlock.SetFloat("_Fresnel", m_FresnelMaxValue);

        m_Renderer.SetPropertyBlock(m_MaterialPropertyBlock);
    }

    /// <summary>
    /// With backward true the fade goes out, running the curve parameter from 1 to 0. Example:
    /// duration 0.5 and t 0.125 give p 0.25, reversed to 0.75, and the value is the min-to-max lerp
    /// at curve(0.75). When separate curves are used, the out curve is also read at the reversed
    /// parameter.
    /// </summary>
    IEnumerator FadeCouroutine(bool backward = false)
    {
        if (m_MaterialPropertyBlock == null)
        {
            m_MaterialPropertyBlock = new MaterialPropertyBlock();
        }
        if (m_Renderer == null)
        {
            m_Renderer = GetComponent<Renderer>();
        }

        AnimationCurve curve = m_Curve;
        if (m_UseDifferentCurvesForInAndOut)
        {
            curve = backward ? m_CurveOut : m_CurveIn;
        }

        float t = 0f;
        while (t < m_Duration)
        {
            float p = Mathf.Clamp01(t / m_Duration);
            if (backward)
            {
                p = 1f - p;
            }

            float val = Mathf.Lerp(m_FresnelMinValue, m_FresnelMaxValue, curve.Evaluate(p));

            // Clearing first leaves _Fresnel as the only property the block overrides.
            m_MaterialPropertyBlock.Clear();
            m_MaterialPropertyBlock.SetFloat("_Fresnel", val);
            m_Renderer.SetPropertyBlock(m_MaterialPropertyBlock);

            t += Time.deltaTime;
            yield return null;
        }

        // The loop can stop short of the last value, and with a duration of zero or less it does
        // not run at all, so the end value is set here.
        m_MaterialPropertyBlock.Clear();
        m_MaterialPropertyBlock.SetFloat("_Fresnel", backward ? m_FresnelMinValue : m_FresnelMaxValue);
        m_Renderer.SetPropertyBlock(m_MaterialPropertyBlock);

    }
}
