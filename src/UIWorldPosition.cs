/*
 * Pins a UI element over a world object. Each LateUpdate, the main camera's viewport point for the
 * object is scaled to the canvas size and shifted by half of it. Objects behind the camera are
 * moved far off-screen.
 */
using UnityEngine;

public class UIWorldPosition : MonoBehaviour
{
	public GameObject m_ObjectInWorldSpace;
	private Camera m_Camera;
	public RectTransform m_CanvasRect;
	public RectTransform m_RootTransform;

	private void Awake()
	{
		// The camera is cached once, so a later change of main camera is not followed.
		m_Camera = Camera.main;
	}

	private void LateUpdate()
	{
		if (m_Camera == null)
		{
			return;
		}

		UpdatePosition (m_ObjectInWorldSpace.transform.position, Vector3.Distance (m_Camera.transform.position, m_ObjectInWorldSpace.transform.position), m_CanvasRect.sizeDelta, m_CanvasRect.sizeDelta / 2, m_Camera);
	}

	private void UpdatePosition(Vector3 vWorldTarget, float fDistance, Vector2 vCanvasSize, Vector2 vScreenOffset, Camera camera)
	{
		Vector3 vCameraPos = camera.transform.position;

		// x and y are 0–1 across the view; z is the depth in front of the camera.
		Vector3 vPoint = camera.WorldToViewportPoint(vWorldTarget);

		if (vPoint.z <= 0)
		{
			// A non-positive depth means the object is behind the camera, so the element is pushed
			// out of sight.
			m_RootTransform.anchoredPosition = new Vector2 (10000, 10000);
		}
		else
		{
			// The result is measured from the canvas centre. Viewport (0.5, 0.5) on a 1920×1080
			// canvas gives (960, 540) − (960, 540) = (0, 0).
			m_RootTransform.anchoredPosition = new Vector2(vPoint.x * vCanvasSize.x, vPoint.y * vCanvasSize.y) - vScreenOffset;
		}
	}
}
