/*
 * Collects dots that the white aiming dot reaches. Each white dot scans a sphere every frame and
 * calls Hit on any red or blue dot it finds. Hit hides that dot and fires its event once, and the
 * dot stays collected until ResetToOrigin.
 */
using UnityEngine;

public class VortexAlignmentDot : MonoBehaviour
{
    public enum EDotType
    {
        RED,
        BLUE,
        WHITE
    }

    [Tooltip("What type of dot is this?\nRED are dangerous and will reset the puzzle.\nBLUE is the targets that should be collected.\nWHITE is the aiming dot that the player moves around.")]
    [SerializeField] private EDotType m_DotType;
    [Tooltip("How far away can the dot detect other dots? Only applies to WHITE dots.")]
    [SerializeField] private float m_DetectionRadius;
    [Tooltip("Event that will be triggered when the dot is touched by another dot. Only applies to RED and BLUE dots.")]
    [SerializeField] private FyEventAsset m_EventOnTouched;

    private Renderer m_CachedRenderer;
    private Renderer CachedRenderer
    {
        get
        {
            if (m_CachedRenderer == null)
            {
                m_CachedRenderer = GetComponent<Renderer>();
            }

            return m_CachedRenderer;
        }
    }
    private Transform m_CachedTransform;
    private Transform CachedTransform
    {
        get
        {
            if (m_CachedTransform == null)
            {
                m_CachedTransform = GetComponent<Transform>();
            }

            return m_CachedTransform;
        }
    }

    /// <summary>
    /// With this fixed buffer, a scan returns at most ten colliders, so extra dots in a crowded
    /// radius are missed for that frame.
    /// </summary>
    private Collider[] m_OverlapColliders = new Collider[10];
    private bool m_Collected;

    public bool Collected => m_Collected;
    public EDotType DotType => m_DotType;

    private void Update()
    {
        // Only applies to the WHITE dot
        if (DotType == EDotType.WHITE)
        {
            int t_Count = Physics.OverlapSphereNonAlloc(CachedTransform.position, m_DetectionRadius, m_OverlapColliders);

            for (int i = 0; i < t_Count; i++)
            {
                // The white dot's own collider may be returned; the type check skips it, along
                // with any collider that lacks this component.
                VortexAlignmentDot t_Dot = m_OverlapColliders[i].GetComponent<VortexAlignmentDot>();

                if (t_Dot != null && t_Dot.DotType != EDotType.WHITE)
                {
                    t_Dot.Hit(this);
                }
            }
        }
    }

    public void Hit(VortexAlignmentDot otherDot)
    {
        // Only RED and BLUE dots are being hit, so we don't need to worry about the WHITE dot colliding with itself.
        if (otherDot.DotType == EDotType.WHITE && !m_Collected)
        {
            // The collider stays active, so later overlaps still call Hit but are ignored through
            // this flag.
            m_Collected = true;
            CachedRenderer.enabled = false;

            if (m_EventOnTouched != null)
            {
                m_EventOnTouched.Invoke(this);
            }
        }
    }

    public void ResetToOrigin()
    {
        // Re-arms the dot so the next white overlap collects it again.
        m_Collected = false;
        CachedRenderer.enabled = true;
    }
}
