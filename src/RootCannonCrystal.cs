/*
 * Each frame while the charging flag is true, rotates the pivot about its local Y axis between the
 * minimum and maximum angles by the clamped charge progress. When charging stops, the pivot keeps
 * its last rotation.
 */
using UnityEngine;
public class RootCannonCrystal : MonoBehaviour
{
    [Tooltip("Reference to the transform that makes the crystal rise."), SerializeField]
    Transform m_ChargeRotationPivot;
    [Tooltip("The local y-rotation of the 'Charge Rotation Pivot' when charge is 0."), SerializeField]
    float m_MinChargeRotation;
    [Tooltip("The local y-rotation of the 'Charge Rotation Pivot' when charge is 1."), SerializeField]
    float m_MaxChargeRotation;

    [Tooltip("Reference to the bool asset that tells whether the root cannon is charging."), SerializeField]
    FyBooleanAsset m_IsChargingAsset;
    [Tooltip("Reference to the float asset that contains the charge progress. This value will be kept in the range [0;1]."), SerializeField]
    FyFloatAsset m_ChargeProgress;

    void Update()
    {
        if (m_IsChargingAsset.Get())
        {
            // For example, with min 0 and max 90, a progress of 0.5 gives 45 degrees, and a
            // progress of 1.3 is clamped to 1, giving 90.
            float chargeProgress = Mathf.Clamp01(m_ChargeProgress.Get());
            m_ChargeRotationPivot.localRotation = Quaternion.Euler(0, Mathf.Lerp(m_MinChargeRotation, m_MaxChargeRotation, chargeProgress), 0);
        }
    }
}
