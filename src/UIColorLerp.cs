/*
 * Blends a graphic's color from its current value to a target color over the transition time,
 * started either directly or through the invoke interface.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class UIColorLerp : MonoBehaviour, IFyInvoke
{
	public Color m_TargetColor;
	public Graphic m_TargetGraphic;
	public float m_TransitionTime = 2.0f;

	public void DoTransition()
	{
		StartCoroutine( Transition() );
	}

	IEnumerator Transition()
	{
		Color colorFrom = m_TargetGraphic.color;

		float fElapsed = 0.0f;
		while( fElapsed < m_TransitionTime )
		{
			float fT = Mathf.Clamp01( fElapsed / m_TransitionTime );
			m_TargetGraphic.color = Color.Lerp( colorFrom, m_TargetColor, fT );
			fElapsed += Time.deltaTime;

			yield return null;
		}
		// The exact target is set after the loop because the last interpolated frame stops short
		// of t = 1.
		m_TargetGraphic.color = m_TargetColor;
	}


	//	[ IFyInvoke ]
	public void OnInvoke(Component hFrom)
	{
		DoTransition();
	}
	//	[/ IFyInvoke ]
}
