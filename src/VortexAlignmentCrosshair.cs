/*
 * Drives a crosshair from a slider angle. Each frame it maps the angle onto a sideways offset of
 * one transform. While rotation is switched on, it also spins another transform about that
 * transform's own forward axis.
 */
using UnityEngine;

public class VortexAlignmentCrosshair : MonoBehaviour
{
    [Header("Translation")]
    [Tooltip("Reference to the float asset that contains the rotation value of the slider based on the input the user has given. Value is in degrees.")]
    [SerializeField] private FyFloatAsset m_SliderRotationValue;
    [Tooltip("The minimum value of the slider rotation. This should be the same value as the x-value of the endcap on the interaction component.")]
    [SerializeField] private float m_MinSliderRotationValue;
    [Tooltip("The maximum value of the slider rotation. This should be the same value as the y-value of the endcap on the interaction component.")]
    [SerializeField] private float m_MaxSliderRotationValue;
    [Tooltip("Reference to the transform that will translate the crosshair/aim-dot along the local x.")]
    [SerializeField] private Transform m_TranslationTransform;
    [Tooltip("How far the crosshair/aim-dot can be moved away from the center in local space.")]
    [SerializeField] private float m_TranslationRange;

    [Header("Rotation")]
    [Tooltip("Reference to the transform that will rotate the crosshair/aim-dot around it's center pivot.")]
    [SerializeField] private Transform m_RotationTransform;
    [Tooltip("How fast the rotation will be.")]
    [SerializeField] private float m_RotationSpeed;

    private bool m_IsRotating;


    private void Update()
    {
        // Min and max must differ. Example: min -30, max 30, range 0.5 and value 15 give 0.75, and
        // Lerp gives 0.25, which the negation turns into x -0.25. So min maps to +range and max to
        // -range, and Lerp clamps values beyond either end.
        float sliderValueNormalized = (m_SliderRotationValue.Get() - m_MinSliderRotationValue) / (m_MaxSliderRotationValue - m_MinSliderRotationValue);
        m_TranslationTransform.localPosition = new Vector3(-Mathf.Lerp(-m_TranslationRange, m_TranslationRange, sliderValueNormalized), 0, 0);

        if (m_IsRotating)
        {
            // m_RotationSpeed is in degrees per second.
            m_RotationTransform.RotateAround(m_RotationTransform.position, m_RotationTransform.forward, m_RotationSpeed * Time.deltaTime);
        }
    }

    public void StartRotation()
    {
        m_IsRotating = true;
    }

    public void StopRotation()
    {
        m_IsRotating = false;
    }

    public void ResetToOrigin()
    {
        m_RotationTransform.localRotation = Quaternion.identity;
        // The next Update recomputes this position from the slider, so the dot stays centred only
        // while the slider value is midway.
        m_TranslationTransform.localPosition = Vector3.zero;
    }
}
