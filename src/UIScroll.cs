/*
 * Moves a RectTransform upward at a fixed speed every frame, starting from the origin. It fires an
 * event when it passes a target height, or at once when Skip is called.
 */
using UnityEngine;
using UnityEngine.Events;

public class UIScroll : MonoBehaviour
{
	public RectTransform	m_ScrollRect;
	public float			m_ScrollSpeed;
	public UnityEvent		m_OnScrollEnded;

	private float			m_TargetHeight;

	void OnEnable()
	{
		m_ScrollRect.anchoredPosition = Vector2.zero;
		// The target is the content height plus 1.5 screen heights, e.g. 1000 + 1080 * 1.5 = 2620.
		m_TargetHeight = m_ScrollRect.rect.height + Screen.height * 1.5f;
	}

	public void Skip()
	{
		m_OnScrollEnded.Invoke();
	}

	void Update()
	{
		Vector3 scrollPos = m_ScrollRect.anchoredPosition;
		scrollPos.y += m_ScrollSpeed * Time.deltaTime;

		// The event fires only on the frame that crosses the target; scrolling continues
		// afterwards.
		if (scrollPos.y > m_TargetHeight && m_ScrollRect.anchoredPosition.y <= m_TargetHeight)
		{
			m_OnScrollEnded.Invoke();
		}

		m_ScrollRect.anchoredPosition = scrollPos;
	}
}
