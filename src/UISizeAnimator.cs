/*
 * Animates a RectTransform's sizeDelta toward a target size over a set time, shaped by a curve. A
 * new request stops the running animation and starts from the current size.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class UISizeAnimator : MonoBehaviour
{
	public RectTransform	m_TargetTransform;
	public AnimationCurve	m_Curve;

	private Coroutine		m_Coroutine;

    public void DoSize(Vector2 vSize, float fTime)
	{
		if (m_Coroutine != null)
		{
			StopCoroutine(m_Coroutine);
		}

		m_Coroutine = StartCoroutine(DoSizeCO(vSize, fTime));
	}

	private IEnumerator DoSizeCO(Vector2 vTargetSize, float fTime)
	{
		float fElapsed = 0;
		Vector2 vInitialSize = m_TargetTransform.sizeDelta;
		Vector2 vCurrentSize = vInitialSize;
		// If fTime is zero or less, the loop never runs and the size stays unchanged.
		while (fElapsed < fTime)
		{
			fElapsed += Time.deltaTime;
			// The curve is sampled at the elapsed fraction, which can go past 1 on the last frame
			// when deltaTime overshoots.
			float fLerp = m_Curve.Evaluate(fElapsed / fTime);

			vCurrentSize = Vector2.Lerp(vInitialSize, vTargetSize, fLerp);
			m_TargetTransform.sizeDelta = vCurrentSize;

			yield return null;
		}
	}
}
