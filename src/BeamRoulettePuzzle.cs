/*
 * Casts one thin beam per child of the emitter parent and treats the puzzle as solved once every
 * beam has run its full length unblocked for long enough. Awake builds a RouletteBeam for each
 * emitter, with its own line renderer and hit effect under a generated holder. Each Update,
 * CheckBeam sphere-casts every beam, records whether it is clear and sets an end point that
 * RouletteBeam.UpdateBeamAppearence eases toward. CheckWin then times how long all beams stay
 * clear and completes the puzzle asset.
 */
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using UnityEngine;


public class BeamRoulettePuzzle : MonoBehaviour
{

    public PzPuzzleAsset m_PuzzleAsset;
    public Transform m_LaserEmitterParent;
    List<RouletteBeam> m_AllBeams;
    /// <summary>
    /// Seconds that all beams have been clear in a row; CheckWin resets it to zero on any frame
    /// with a blocked beam.
    /// </summary>
    float currentSolveTime;

    public LayerMask m_layerMask;
    [Header("BEAMS")]
    public float m_beamLenght;
    public LineRenderer m_beamPrefabLR;
    public Transform m_beamPrefabHit;
    public bool m_AlwaysShotHitEffects;

    [Header("Audio")]
    public FyAudioAsset audio_BeamHitsCenter;
    public Transform m_CenterCrystal;
    Transform m_LaserHolder;

    public FyAudioAsset audio_BeamExtends;

    public float m_RequiredSolveTime = 4.0f;


    /// <summary>
    /// Turning beams on moves each drawn end back to the ray origin, so UpdateBeamAppearence grows
    /// the beams out again instead of showing their last length.
    /// </summary>
    void SetBeams(bool status)
    {
        foreach (RouletteBeam rb in m_AllBeams)
        {
            rb.m_lineRenderer.enabled = status;
            rb.m_HitEffect.gameObject.SetActive(status);
            if (status)
            {
                rb.m_lineRenderer.SetPosition(1, rb.m_ray.origin);
            }
        }
    }

    public void OnActivate()
    {
        enabled = true;
        SetBeams(true);
    }

    /// <summary>
    /// Only stops Update; line renderers and hit effects keep whatever state they had.
    /// </summary>
    public void OnDeactivate()
    {
        enabled = false;
    }

    private void Awake()
    {
        m_AllBeams = new List<RouletteBeam>();

        // Parent for all spawned renderers and effects, so ShowLasers and HideLasers can toggle
        // them together.
        m_LaserHolder = new GameObject("LaserHolder").transform;
        m_LaserHolder.parent = GetComponent<Transform>();

        List<Transform> emitters = new List<Transform>();
        for (int i = 0; i < m_LaserEmitterParent.childCount; i++)
        {
            emitters.Add(m_LaserEmitterParent.GetChild(i));
        }

        foreach (Transform emt in emitters)
        {

            RouletteBeam r = new RouletteBeam();
            r.m_EmmiterTransform = emt;
            // The ray is fixed here from the emitter's pose at Awake; later emitter movement does
            // not change where the beam is cast.
            r.m_ray = new Ray(emt.position, emt.forward);

            r.m_lineRenderer = Instantiate(m_beamPrefabLR, transform);
            r.m_lineRenderer.SetPosition(0, r.m_ray.origin);
            r.m_lineRenderer.transform.parent = m_LaserHolder;

            r.m_HitEffect = Instantiate(m_beamPrefabHit, transform);
            r.m_HitEffect.gameObject.SetActive(false);
            r.m_HitEffect.parent = m_LaserHolder;

            r.mrp = this;

            r.m_lineRenderer.enabled = false;
            r.m_HitEffect.gameObject.SetActive(false);

            m_AllBeams.Add(r);
        }

        // Disabled only after all clones exist, because clones made from an inactive object would
        // start inactive.
        m_beamPrefabLR.gameObject.SetActive(false);
        m_beamPrefabHit.gameObject.SetActive(false);
    }

    void Update()
    {
        UpdateBeams();
    }

    #region BeamLogic

    void UpdateBeams() {

        foreach (RouletteBeam rb in m_AllBeams)
        {
            CheckBeam(rb);
        }

        CheckWin();
    }

    void CheckWin()
    {
        // Counts down from the beam total once per blocked beam. Any blocked beam also resets the
        // timer, so the required time must pass without a single blocked frame.
        int hitTargetCounter = m_AllBeams.Count;
        foreach (RouletteBeam rb in m_AllBeams)
        {
            if (!rb.isHittingTarget)
            {
                hitTargetCounter--;
                currentSolveTime = 0.0f;
            }
        }

        if (hitTargetCounter == m_AllBeams.Count)
        {
            currentSolveTime += Time.deltaTime;
            
            // Spins the center crystal at 550 degrees per second while all beams are clear.
            m_CenterCrystal.Rotate(Vector3.up, Time.deltaTime * 550.0f, Space.Self);

            // Example: with m_RequiredSolveTime 4 at 60 frames per second, completion comes on
            // about the 241st consecutive clear frame.
            if (currentSolveTime > m_RequiredSolveTime)
            {
                PlayerCompletedPuzzle();
            }
        }
    }

    void PlayerCompletedPuzzle()
    {
        m_PuzzleAsset.DoComplete();
        // Disabling stops Update, so DoComplete is reached once per enable.
        this.enabled = false;
    }

    void CheckBeam(RouletteBeam beam) {
        // Hits Something
        if (Physics.SphereCast(beam.m_ray, 0.001f, out beam.m_rhit, m_beamLenght, m_layerMask))
        {
            Debug.DrawLine(beam.m_ray.origin, beam.m_rhit.point, Color.red);  
            beam.SetBeamTargetPosition(beam.m_rhit.point);

            // Play Audio when hitting a different object
            if (beam.m_rhit.collider.gameObject.transform.parent != beam.hitObjectParent)
            {
                audio_BeamExtends.Play(Camera.main.gameObject);
            }
            beam.hitObjectParent = beam.m_rhit.collider.gameObject.transform.parent;
            beam.isHittingTarget = false;
        }

        // Direct shot
        else
        {    
            Debug.DrawLine(beam.m_ray.origin, beam.m_ray.origin + beam.m_ray.direction * m_beamLenght, Color.red);
            beam.SetBeamTargetPosition(beam.m_ray.origin + beam.m_ray.direction * m_beamLenght);
            beam.hitObjectParent = null;

            if (!beam.isHittingTarget)
            {
                beam.isHittingTarget = true;
                audio_BeamHitsCenter.Play(Camera.main.gameObject);
            }
        }

        beam.UpdateBeamAppearence(m_AlwaysShotHitEffects);
    }

    #endregion

    #region Helpers
    public void ShowLasers()
    {
        m_LaserEmitterParent.gameObject.SetActive(true);
        m_LaserHolder.gameObject.SetActive(true);
    }

    public void HideLasers()
    {
        m_LaserEmitterParent.gameObject.SetActive(false);
        m_LaserHolder.gameObject.SetActive(false);
    }
    #endregion

    public class RouletteBeam
    {
        // Public
        public Transform m_EmmiterTransform;
        /// <summary>
        /// Cast origin and direction, set once in Awake.
        /// </summary>
        public Ray m_ray;
        /// <summary>
        /// Filled by the sphere cast in CheckBeam and read only after a hit.
        /// </summary>
        public RaycastHit m_rhit;

        public LineRenderer m_lineRenderer;
        public Transform m_HitEffect;

        // Internal
        public bool isHittingTarget;
        public BeamRoulettePuzzle mrp;
        public Transform hitObjectParent;

        // Lerp
        Vector3 targetEndPosition = Vector3.zero;


        public void SetBeamTargetPosition(Vector3 endPoint)
        {
            this.targetEndPosition = endPoint;
        }

        /// <summary>
        /// Shows the hit effect when forced, or when the target is more than 0.1 units from the
        /// emitter. If the target lies farther than the drawn end, the beam grows each frame by a
        /// 25 × deltaTime fraction of the gap; at 0.02 seconds per frame that is half the gap. A
        /// nearer target is snapped to at once. The effect then sits at the drawn end, facing along
        /// the beam.
        /// </summary>
        public void UpdateBeamAppearence(bool forceShowEndEffect)
        {
            this.m_HitEffect.gameObject.SetActive(forceShowEndEffect || (m_EmmiterTransform.position - targetEndPosition).sqrMagnitude > 0.01f);

            if (Vector3.SqrMagnitude(this.m_ray.origin - targetEndPosition) > Vector3.SqrMagnitude(this.m_ray.origin - this.m_lineRenderer.GetPosition(1)))
            {
                this.m_lineRenderer.SetPosition(1, Vector3.Lerp(this.m_lineRenderer.GetPosition(1), targetEndPosition, Time.deltaTime * 25.0f));
            }
            else {
                this.m_lineRenderer.SetPosition(1, targetEndPosition);
            }

            this.m_HitEffect.position = this.m_lineRenderer.GetPosition(1);
            this.m_HitEffect.forward = (this.m_lineRenderer.GetPosition(1) - this.m_lineRenderer.GetPosition(0)).normalized;
        }

    }

}
