/*
 * Animates only the x offset of a FyMaterialModifier's texture parameters between the two values
 * in m_EndCaps along an animation curve. A backwards run starts at the second end cap and plays
 * the curve in reverse. It can use its own duration.
 */
using System.Collections;
using UnityEngine;

[ExecuteInEditMode]
public class FyTextureOffsetInterpolator : MonoBehaviour
{
	public FyMaterialModifier m_TargetModifier = null;
	public AnimationCurve m_AnimCurve = null;
	/// <summary>
	/// x is the start offset and y the end offset, defaulting to 0 and 1.
	/// </summary>
	public Vector2 m_EndCaps = Vector2.up;
	public float m_AnimationTime = 1.0f;
	public float m_BackwardsAnimationTime = -1.0f;

	[FyExecuteAttribute("Interpolate")]
	public bool test;

	[FyExecuteAttribute("InterpolateBackwards")]
	public bool testBack;


	Vector4 originalParams;

	void Reset()
	{
		m_TargetModifier = GetComponent<FyMaterialModifier>();
		if (m_TargetModifier == null)
		{
			m_TargetModifier = gameObject.AddComponent<FyMaterialModifier>();
		}

		m_TargetModifier.m_ModifyTexture = true;
		m_TargetModifier.m_ModifyColor = false;
	}

	public void Interpolate()
	{
		StartCoroutine(InterpolateCoroutine());
	}

	public void InterpolateBackwards()
	{
		StartCoroutine(InterpolateCoroutine(true));
	}

	void UpdateOffsetX(float x)
	{
		// Only z, the x offset, changes; tiling and the y offset keep the values read when the run
		// started.
		originalParams.z = x;
		m_TargetModifier.SetTextureParams(originalParams);
	}

	public IEnumerator InterpolateCoroutine(bool backwards = false)
	{
		originalParams = m_TargetModifier.GetTextureParams();
		float t = 0;
		UpdateOffsetX(backwards ? m_EndCaps.y : m_EndCaps.x);
		float animationTime = m_AnimationTime;
		// The default of -1 means a backwards run reuses m_AnimationTime; only a value above -1
		// overrides it.
		if (backwards && m_BackwardsAnimationTime > -1.0f)
		{
			animationTime = m_BackwardsAnimationTime;
		}
		// A duration of zero or less skips the loop and snaps to the end cap.
		if (animationTime > 0f)
		{
			while (t < animationTime)
			{
				yield return 0;
				t += Time.deltaTime;
				float curveLocation = Mathf.Clamp01(t / animationTime);
				if (backwards)
				{
					// Backwards plays the curve from 1 down to 0. For example, halfway through, a
					// linear curve with caps (0, 1) still gives 0.5.
					curveLocation = 1f - curveLocation;
				}
				UpdateOffsetX(Mathf.Lerp(m_EndCaps.x, m_EndCaps.y, m_AnimCurve.Evaluate(curveLocation)));
			}
		}
		UpdateOffsetX(backwards ? m_EndCaps.x : m_EndCaps.y);
		yield break;
	}
}
