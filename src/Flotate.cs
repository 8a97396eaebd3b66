/*
 * Bobs the object up and down around its starting local position, as a sine of m_frequency cycles
 * per second and m_Amplitude height, after Start sets a random rotation and phase.
 */
using UnityEngine;

public class Flotate : MonoBehaviour
{
    public float m_frequency;
    public float m_Amplitude;
    private float m_Phase;

    private Vector3 m_OriginalLocalPosition;

    void Start()
    {
        m_OriginalLocalPosition = transform.localPosition;
        transform.rotation = Random.rotation;
        m_Phase = Random.Range(0f, 3f);
    }
    void Update()
    {
        transform.localPosition = m_OriginalLocalPosition + Vector3.up * Mathf.Sin(Mathf.PI * 2f * m_frequency * Time.time + m_Phase) * m_Amplitude;
    }
}
