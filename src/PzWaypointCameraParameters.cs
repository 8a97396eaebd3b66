/*
 * At edit time, validation keeps the camera node at its parent's origin with zero roll and keeps
 * each limit pair ordered.
 */
using UnityEngine;

public class PzWaypointCameraParameters : MonoBehaviour
{
    [FyToggle("Yes", "No")]
    public bool m_LockPan = false;
    public Vector2 m_HorizontalLimits = new Vector2(-180.0f, 180.0f);
    public Vector2 m_VerticalLimits = new Vector2(-70.0f, 70.0f);

    void OnValidate()
    {
        transform.localPosition = Vector3.zero;
        Vector3 v = transform.localEulerAngles;
        v.z = 0.0f;
        transform.localEulerAngles = v;

        m_HorizontalLimits.x = Mathf.Clamp(m_HorizontalLimits.x, -360.0f, 360.0f);
        // Keeps y between x and x+360, so the span never exceeds a full turn; with x=-10 and
        // y=400, y becomes 350.
        m_HorizontalLimits.y = Mathf.Clamp(m_HorizontalLimits.y, m_HorizontalLimits.x, m_HorizontalLimits.x + 360.0f);
        m_VerticalLimits.x = Mathf.Clamp(m_VerticalLimits.x, -90.0f, 90.0f);
        m_VerticalLimits.y = Mathf.Clamp(m_VerticalLimits.y, m_VerticalLimits.x, 90.0f);
    }
}
