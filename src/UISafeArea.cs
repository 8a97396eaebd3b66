/*
 * Holds settings for moving a RectTransform within the safe area: an adjust toggle and an offset
 * per axis, plus its saved original position.
 */
using UnityEngine;

public class UISafeArea : MonoBehaviour
{
	public RectTransform    m_RectTransform;

	[FyToggle]
	public bool				m_AdjustX;
	public float			m_OffsetX;

	[FyToggle]
	public bool				m_AdjustY;
	public float			m_OffsetY;

	private Vector2			m_OriginalPosition;
}
