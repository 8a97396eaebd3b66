/*
 * Draws a straight line between two points with a LineRenderer found on or added to this object,
 * coloured by a gradient that fades from black to white over a short inset at each end. Start gets
 * the renderer and fills the point list from the children when none were assigned. It then turns
 * off world space, shadows and probes, sets the gradient and lays out four vertices. Both the
 * gradient and the vertices use the same inset fraction, so the inner vertices sit at the
 * fractions where the gradient keys turn white.
 */
using UnityEngine;
using UnityEngine.Rendering;

[ExecuteInEditMode]
public class EnergyLineRenderer : MonoBehaviour
{
    [SerializeField]
    private Transform[] m_points;

    /// <summary>
    /// Kept below 0.5 so m_inset stays under 1 - m_inset, and the gradient keys and inner vertices
    /// keep their order.
    /// </summary>
    [SerializeField, Range(0.01f, 0.49f)]
    private float m_inset = 0.02f;

    private LineRenderer m_LineRenderer;

    private void UpdateGradient()
    {
        Gradient lineGradient = new Gradient();
        lineGradient.SetKeys(
            new GradientColorKey[]
            {
                new GradientColorKey(Color.black, 0f),
                new GradientColorKey(Color.white, m_inset),
                new GradientColorKey(Color.white, 1f - m_inset),
                new GradientColorKey(Color.black, 1f)
            },
            new GradientAlphaKey[]
            {
                new GradientAlphaKey(1f, 0f)
            }
        );

        m_LineRenderer.colorGradient = lineGradient;
    }

    private void UpdatePositions()
    {
        // Only a two-point layout is built; any other count returns and leaves the renderer's
        // positions unchanged.
        if (m_points.Length != 2)
            return;
        
        int index = 0;
        int len = m_points.Length;
        // For two points this holds four vertices. For a line from (0,0,0) to (10,0,0) with inset
        // 0.02, they fall at 0, 0.2, 9.8 and 10 along x.
        Vector3[] positions = new Vector3[len + 2];

        for (int i = 0; i < len; i++)
        {
            if (i == 0)
            {
                positions[index] = m_points[i].localPosition;
                index++;

                positions[index] = m_points[i].localPosition +
                (m_points[i+1].localPosition - m_points[i].localPosition) * m_inset;
                index++;
            }
            else if (i == len - 1)
            {
                positions[index] = m_points[i-1].localPosition +
                (m_points[i].localPosition - m_points[i-1].localPosition) * (1f - m_inset);
                index++;

                positions[index] = m_points[i].localPosition;
            }
            else
            {
                positions[index] = m_points[i].localPosition;
                index++;
            }
        }

        m_LineRenderer.positionCount = len + 2;
        m_LineRenderer.SetPositions(positions);
    }

    private void Start()
    {
        //setup line renderer
        if (m_LineRenderer == null) {
            m_LineRenderer = GetComponent<LineRenderer>();
            if (m_LineRenderer == null)
                m_LineRenderer = gameObject.AddComponent<LineRenderer>();
        }

        //setup m_points
        if (m_points == null || m_points.Length == 0)
        {
            m_points = new Transform[transform.childCount];
            for (int i = 0; i < transform.childCount; i++)
            {
                m_points[i] = transform.GetChild(i);
            }
        }
        
        //setup line renderer component
        m_LineRenderer.loop = false;
        // Turned off so the localPosition values written in UpdatePositions are read in this
        // object's space, which matches when the points are its children.
        m_LineRenderer.useWorldSpace = false;
        m_LineRenderer.receiveShadows = false;
        m_LineRenderer.lightProbeUsage = LightProbeUsage.Off;
        m_LineRenderer.shadowCastingMode = ShadowCastingMode.Off;
        m_LineRenderer.reflectionProbeUsage = ReflectionProbeUsage.Off;

        UpdateGradient();
        UpdatePositions();
    }
}
