/*
 * Fades a CanvasGroup's alpha from m_FromTo.x to m_FromTo.y over m_TransitionTime seconds with
 * smoothstep easing, started by DoLerp.
 */
using UnityEngine;

public class CanvasGroupAlphaLerper : MonoBehaviour
{
	[SerializeField]
	private CanvasGroup m_CanvasGroup;
	[SerializeField]
	private Vector2 m_FromTo = Vector2.right;
	[SerializeField]
	private float m_TransitionTime = 1.0f;

	public void DoLerp()
	{
		StartCoroutine( DoLerpCoroutine() );
	}

	private System.Collections.IEnumerator DoLerpCoroutine()
	{
		float time = 0f;
		while( time < m_TransitionTime )
		{
			// Waits one frame before each step, so alpha first changes the frame after DoLerp.
			yield return 0;
			time += Time.deltaTime;
			m_CanvasGroup.alpha = Mathf.SmoothStep( m_FromTo.x, m_FromTo.y, time / m_TransitionTime );
		}
	}
}
