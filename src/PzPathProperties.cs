/*
 * Holds per-end tuning for a path. Each of end A and end B has a look-at target with its curve and
 * view lock, plus speed, acceleration, deceleration and horizontal and vertical limits. OnValidate
 * caches the FyPath on the same GameObject.
 */
using JetBrains.Annotations;
using UnityEngine;

public class PzPathProperties : MonoBehaviour
{
    [CanBeNull] public Transform m_LookAtA;
    public AnimationCurve m_LookAtCurveA;
    
    [FyToggle] public bool m_LockViewA = false;

    [CanBeNull] public Transform m_LookAtB;
    public AnimationCurve m_LookAtCurveB;
    
    [FyToggle] public bool m_LockViewB = false;

    private FyPath m_Path;

    // Control at A
    public float m_SpeedA = 3.0f;
    public float m_AccelerationA = 5.0f;
    public float m_DecelerationA = 10.0f;
    public Vector2 m_HorizontalLimitsA = new Vector2(-10.0f, 10.0f);
    public Vector2 m_VerticalLimitsA = new Vector2(-70.0f, 70.0f);

    // Control at B
    public float m_SpeedB = 3.0f;
    /// <summary>
    /// The defaults mirror end A, with acceleration and deceleration swapped (10 and 5 here against
    /// 5 and 10 at A).
    /// </summary>
    public float m_AccelerationB = 10.0f;
    public float m_DecelerationB = 5.0f;
    public Vector2 m_HorizontalLimitsB = new Vector2(-10.0f, 10.0f);
    public Vector2 m_VerticalLimitsB = new Vector2(-70.0f, 70.0f);

    void OnValidate()
    {
        m_Path = GetComponent<FyPath>();
        if (m_Path == null)
        {
            return;
        }
    }
}
