using UnityEngine;

/// <summary>
/// Runs in the editor too, so the blended placement shows while editing.
/// </summary>
[ExecuteInEditMode]
public class AveragePosition : MonoBehaviour
{

    [SerializeField]
    private Transform[] m_Transforms; // Store the transforms to be used for the average.

    [SerializeField, Range(0.0f, 1.0f)]
    private float m_Blending = 1.0f; // The amount of blending between the initial position and the average of the transforms.

    private void LateUpdate()
    {
        // Zero blending or no transforms leaves the position untouched and avoids dividing by
        // zero.
        if (m_Blending > 0.0f && m_Transforms.Length > 0)
        {
            Vector3 positionSum = Vector3.zero; // Store the position used for the average.

            for (int t = 0; t < m_Transforms.Length; t++)
            {
                positionSum += m_Transforms[t].position; // Sum the positions of the transforms,
            }

            // Moves a fraction of the way toward the average each frame; below 1 this eases in
            // gradually rather than a fixed mix.
            transform.position = Vector3.Lerp(transform.position, positionSum / m_Transforms.Length, m_Blending); // Set the position based on the averaged sum.
        }
    }
}
