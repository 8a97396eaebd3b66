/*
 * Animates a FyMaterialModifier's color between the color read at Start and m_TargetColor along an
 * animation curve, in either direction. It can deactivate its object when finished, and it can
 * create two child objects carrying action components.
 */
using System.Collections;
using UnityEngine;

[ExecuteInEditMode]
public class FyTextureColorInterpolator : MonoBehaviour
{
	public FyMaterialModifier m_TargetModifier = null;
	public AnimationCurve m_AnimCurve = null;

	[ColorUsage(true, true)]
	public Color m_TargetColor = Color.black;

	public float m_AnimationTime = 1.0f;
	Color originalColor;
	public bool m_DisableOnUse = false;
	/// <summary>
	/// Shared by every running coroutine, so starting a second run flips the direction of any run
	/// still in progress.
	/// </summary>
	bool m_Reverse = false;

	[FyExecuteAttribute("Interpolate")]
	public bool test;

	[FyExecuteAttribute("ReverseInterpolate")]
	public bool testReverse;

	[FyExecuteAttribute("GenerateChildEvents")]
	public bool m_GenerateEvents = false;

	void Start()
	{
		// Captured once, so later color changes are not treated as the starting color.
		originalColor = m_TargetModifier.GetColor();
	}

	void Reset()
	{
		m_TargetModifier = GetComponent<FyMaterialModifier>();
		if (m_TargetModifier == null)
		{
			m_TargetModifier = gameObject.AddComponent<FyMaterialModifier>();
		}

		m_TargetModifier.m_ModifyTexture = false;
		m_TargetModifier.m_ModifyColor = true;
	}

	public void Interpolate()
	{
		StartCoroutine(InterpolateCoroutine(false));
	}
	public void ReverseInterpolate()
	{
		StartCoroutine(InterpolateCoroutine(true));
	}

	void UpdateEmission(float x)
	{
		// m_Reverse swaps the endpoints, so a reversed run starts at the target color and ends at
		// the original.
		m_TargetModifier.SetColor(Color.Lerp(m_Reverse ? m_TargetColor : originalColor, m_Reverse ? originalColor : m_TargetColor, x));
	}

	/// <summary>
	/// Creates two children under this transform, one with FyInvokeOnEvent and one with
	/// FyInvokeOnState, each also given a FyAction.
	/// </summary>
	void GenerateChildEvents()
	{
		GameObject onEnableObject = new GameObject("AnimationTurnOn");
		onEnableObject.transform.parent = transform;
		onEnableObject.AddComponent<FyAction>();
		onEnableObject.AddComponent<FyInvokeOnEvent>();

		GameObject onDisableObject = new GameObject("AnimationTurnOff");
		onDisableObject.transform.parent = transform;
		onDisableObject.AddComponent<FyAction>();
		onDisableObject.AddComponent<FyInvokeOnState>();
	}

	public IEnumerator InterpolateCoroutine(bool isReversed)
	{
		m_Reverse = isReversed;
		float t = 0;
		UpdateEmission(0);
		// If m_AnimationTime is zero or less, the loop is skipped and the color jumps straight to
		// the end value.
		while (t < m_AnimationTime)
		{
			yield return 0;
			t += Time.deltaTime;
			// Mathf.Lerp from 0 to 1 clamps the curve output to 0..1. For example, with a time of
			// 2 and t at 1, the curve is sampled at 0.5.
			UpdateEmission(Mathf.Lerp(0f, 1f, m_AnimCurve.Evaluate(t / m_AnimationTime)));
		}
		// Guarantees the exact end color even when the last frame overshot the time.
		UpdateEmission(1f);
		if (m_DisableOnUse)
		{
			gameObject.SetActive(false);
		}
	}
}
