/*
 * Sways a HUD canvas against camera rotation. Awake records the canvas's original rect and
 * subscribes to camera changes, and OnEnable pulls the current camera. Each Update turns the
 * change in the camera's forward vector into a smoothed, clamped offset from the original centre.
 * With no camera, the canvas sits at that centre.
 */
using UnityEngine;

public class HUDOffset : MonoBehaviour
{
	public FyComponentAsset m_Camera;
	public float m_Strength = 0.2f;
	public RectTransform m_CanvasTransform;
	public float m_ClampDistance = 25;
	public float m_Dampening = 5f;

	private Rect m_OriginalRect;
	private Transform m_CameraTransform;
	private Vector3 m_PreviousForward;
	private Vector2 m_Velocity;

	private void Awake()
	{
		m_OriginalRect = m_CanvasTransform.rect;

		m_Camera.Register(OnCameraChange);
	}

	private void OnEnable()
	{
		OnCameraChange(m_Camera.Get(), null, null);
	}

	private void OnDestroy()
	{
		m_Camera.Deregister(OnCameraChange);
	}

	private void OnCameraChange(object newCamera, object oldCamera, Object changedBy)
	{
		Camera camera = newCamera as Camera;
		if (camera != null)
		{
			m_CameraTransform = camera.transform;
			// Resets the previous forward vector so that switching cameras does not read as one
			// large rotation.
			m_PreviousForward = m_CameraTransform.forward;
		}
	}

	private void Update()
	{
		if (m_CameraTransform != null)
		{
			UpdateHUDPosition();
		}
		else
		{
			ResetHUDPosition();
		}
	}

	private void UpdateHUDPosition()
	{
		Vector3 forwardDelta = m_CameraTransform.forward - m_PreviousForward;

		// use z from camera, if camera point upward, move it in the opposite direction.
		Vector2 targetVelocity = new Vector2(Mathf.Sign(m_CameraTransform.forward.z) * forwardDelta.x, forwardDelta.y);
		// Eases velocity toward the latest per-frame delta, with a larger m_Dampening giving a
		// faster response.
		m_Velocity = Vector2.Lerp(m_Velocity, targetVelocity, Time.deltaTime * m_Dampening);
		// Scales the velocity, then limits its length. With velocity (0.1, 0) and strength 0.2 the
		// offset is (0.02, 0), and it can never exceed 25 units.
		Vector2 targetPosition = Vector2.ClampMagnitude(m_Velocity * m_Strength, m_ClampDistance);
		m_CanvasTransform.anchoredPosition = m_OriginalRect.center - targetPosition;
		// Stored after use so the next frame measures only that frame's rotation.
		m_PreviousForward = m_CameraTransform.forward;
	}

	private void ResetHUDPosition()
	{
		m_CanvasTransform.anchoredPosition = m_OriginalRect.center;
	}
}
