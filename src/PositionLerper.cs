/*
 * Each frame places the object between m_Origin and m_Target at fraction m_lerpValue. LerpTo eases
 * that fraction to a target over m_AutoLerpTime using SmoothStep.
 */
using System.Collections;
using UnityEngine;

public class PositionLerper : MonoBehaviour
{
    public Transform m_Origin;
    public Transform m_Target;
    public float m_lerpValue;

    public float m_AutoLerpTime;

    private void Update()
    {
        transform.position = Vector3.Lerp(m_Origin.position, m_Target.position, m_lerpValue);
    }

    public void LerpTo(float targetValue)
    {
        StartCoroutine(LerpToCoroutine(targetValue));
    }

    IEnumerator LerpToCoroutine(float targetValue)
    {
        float t = 0;
        float startValue = m_lerpValue;
        
        while (t< m_AutoLerpTime)
        {
            yield return 0;
            t += Time.deltaTime;
            m_lerpValue = Mathf.SmoothStep(startValue, targetValue, t/m_AutoLerpTime);

        }
        // If m_AutoLerpTime is zero or less, the loop is skipped and the value jumps straight
        // here.
        m_lerpValue = targetValue;
    }
}
