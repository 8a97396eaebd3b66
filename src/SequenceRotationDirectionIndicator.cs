/*
 * Slides a mask texture sideways by animating the X offset of _MaskTex_ST over m_Duration. Right
 * moves from the minimum to the maximum offset and left moves back, and the exact end value is set
 * once time runs out.
 */
using System.Collections;
using UnityEngine;

public class SequenceRotationDirectionIndicator : MonoBehaviour
{
    [SerializeField]
    private float m_Duration = 0.2f;
    [SerializeField]
    private float m_MinOffset = 0.1f;
    [SerializeField]
    private float m_MaxOffset = 0.6f;

    private IEnumerator Animate(bool left)
    {
        MaterialPropertyBlock mpb = new MaterialPropertyBlock();
        // This object must carry a Renderer.
        Renderer renderer = GetComponent<Renderer>();

        float t = 0;
        while (t < m_Duration)
        {
            float p = Mathf.Clamp01(t / m_Duration);

            if (left)
            {
                // Reversing p makes left run from max to min. For example, with duration 0.2 at t
                // = 0.05, p is 0.25, so right gives 0.225 and left gives 0.475.
                p = 1.0f - p;
            }

            float val = Mathf.Lerp(m_MinOffset, m_MaxOffset, p);

            mpb.Clear();
            // Scale stays at 1 and the Y offset at 0, so only the X offset moves.
            mpb.SetVector("_MaskTex_ST", new Vector4(1, 1, val, 0));
            renderer.SetPropertyBlock(mpb);

            t += Time.deltaTime;

            yield return null;
        }

        mpb.Clear();
        // The loop ends just short of p = 1, so the end offset is written exactly here.
        mpb.SetVector("_MaskTex_ST", new Vector4(1, 1, left ? m_MinOffset : m_MaxOffset, 0));
        renderer.SetPropertyBlock(mpb);
    }
    [ContextMenu("Animate Left")]
    public void AnimateLeft()
    {
        StartCoroutine(Animate(true));
    }
    [ContextMenu("Animate Right")]
    public void AnimateRight()
    {
        StartCoroutine(Animate(false));
    }
}
