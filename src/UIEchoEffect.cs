/*
 * Plays a pulse on an image. Over the effect time the transform scales up from one by the scale
 * curve times the multiplier, while the alpha falls by the alpha curve from the color captured in
 * Awake. Starting a new pulse stops any running one.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class UIEchoEffect : MonoBehaviour
{
	public Image m_Image;
	public RectTransform m_Transform;
	public float m_EffectTime = 0.5f;
	public AnimationCurve m_ScaleCurve;
	public AnimationCurve m_AlphaCurve;
	public float m_ScaleMult = 1.5f;
	Color m_OriginalColor;
	Coroutine m_Coroutine;

	private void Awake()
	{
		m_OriginalColor = m_Image.color;
	}

	public void DoEcho()
	{
		if (m_Coroutine != null)
			StopCoroutine(m_Coroutine);
		m_Coroutine = StartCoroutine(DoEffect());
	}

	IEnumerator DoEffect()
	{
		float fElapsed = 0.0f;

		Color cCurrent = m_OriginalColor;
		cCurrent.a = 1.0f;

		Vector3 vScale = Vector3.one;

		while (fElapsed < m_EffectTime)
		{
			fElapsed += Time.deltaTime;
			// Lerp clamps its input, so fT stays within 0 to 1 even when the last frame overshoots
			// the effect time.
			float fT = Mathf.Lerp(0.0f, 1.0f, fElapsed / m_EffectTime);

			vScale = Vector3.one + ( Vector3.one * m_ScaleCurve.Evaluate(fT) * m_ScaleMult );

			m_Transform.localScale = vScale;

			cCurrent.a = 1.0f - m_AlphaCurve.Evaluate(fT);
			m_Image.color = cCurrent;

			yield return null;
		}
	}
}
