/*
 * Turns the slider to the angle held in a shared float every frame. On reset, it eases that value
 * back to zero and then fires the reset event.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class VortexAlignmentSlider : MonoBehaviour
{
    [Tooltip("Reference to the float asset that contain the current rotation value.")]
    [SerializeField] private FyFloatAsset m_RotationValue;
    [Tooltip("Reference to event that will be invoked when slider reaches its center position after a red dot has been hit. This is when the puzzle resets.")]
    [SerializeField] private FyEventAsset m_ResetEvent;
    [Tooltip("How fast will the slider reset to its center position when a red dot is hit.")]
    [SerializeField] private float m_ResetSpeed = 1;

    private Quaternion m_DefaultRotation;
    private bool m_HasDefaultRotation;

    private void OnEnable()
    {
        // Captures the rotation the first time the slider is enabled, and the slider angle is added
        // to this base every frame.
        if (!m_HasDefaultRotation)
        {
            m_DefaultRotation = transform.localRotation;
            m_HasDefaultRotation = true;
        }
    }

    private void Update()
    {
        // Starting from the default every frame keeps the angle absolute, so the value is not
        // added up from frame to frame.
        transform.localRotation = m_DefaultRotation;
        transform.RotateAround(transform.position, transform.up, m_RotationValue.Get());
    }

    public void ResetToOrigin()
    {
        StartCoroutine(ResetCoroutine());
    }

    private IEnumerator ResetCoroutine()
    {
        float t_InitialRotationValue = m_RotationValue.Get();
        float t = 0;

        // The reset lasts 1 / m_ResetSpeed seconds, for example 0.5 s at speed 2, and the speed
        // must be positive for the loop to end.
        while (t < 1.0f)
        {
            t += Time.deltaTime * m_ResetSpeed;
            float t_NewRotationValue = Mathf.Lerp(t_InitialRotationValue, 0, t);
            m_RotationValue.SetValue(t_NewRotationValue);

            yield return null;
        }

        m_RotationValue.SetValue(0);
        // The reset event fires only after the value has reached zero.
        m_ResetEvent.Invoke(this);
    }
}
