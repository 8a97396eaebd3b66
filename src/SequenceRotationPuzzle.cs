/*
 * Runs a puzzle of up to three rings that turn in 45-degree notches, with one lens on each ring. A
 * turn cascades to neighbouring rings, updates the notch state at once and animates in a
 * coroutine. When every running turn has finished, input comes back and the lenses are evaluated.
 * Until charged, the lenses must line up in order on their charge notches to build a beam chain
 * from the charger. Once charged, every lens must sit on its exit notch to light its exit beam and
 * fire the solve event.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SequenceRotationPuzzle : MonoBehaviour
{
    /// <summary>
    /// Awake hides the entries beyond this count and removes them from the end of the button, lens
    /// and ring lists, indexing buttons and lenses up to 2.
    /// </summary>
    [RangeAttribute(1,3)]
    public int _NRINGS = 3;
    public FyEventAsset m_SolveEvent;
    public List<SequenceRing> m_AllRings;
    public List<SequenceRotationButton> m_AllButtons;
    private FyInteractionPress[] m_allPresses;

    public LineRenderer m_BeamPreset;
    [Header ("Lenses")]
    public List<SequenceLense> m_AllLenses;


    [SerializeField] private bool m_StartCharged = true;

    private int ringsBusy;
    private bool allcharged;
    private List<LineRenderer> m_AllChargeBeams;

    public Transform[] m_ChargerOriginExit;


    [Header ("AUDIO")]
    public FyAudioAsset audio_ButtonPress;
    public FyAudioAsset audio_BeamOn;
    public FyAudioAsset audio_FlapCharged;
    public FyAudioAsset audio_FlapOpens;
    public FyAudioAsset audio_Solved;
    public FyAudioAsset audio_BeamMiss;

    [Header ("Timing")]
    public float m_rotateTime = 0.4f;
    public float delaytime = 0.1f;

    public void ActivatePuzzle ()
    {
        foreach (var item in m_AllButtons)
        {
            item.SetInput(true);
        }
    }
    public void DeActivatePuzzle ()
    {
        foreach (var item in m_AllButtons)
        {
            item.SetInput(false);
        }
    }
    void Awake()
    {
        m_allPresses = GetComponentsInChildren<FyInteractionPress>();
        for (int i = 0; i < m_AllLenses.Count; i++)
        {
            // Lens i is bound to ring i, so there must be at least as many rings as lenses.
            m_AllLenses[i].m_ring = m_AllRings[i];
            m_AllLenses[i].InitLense(Instantiate(m_BeamPreset));
        }

        for (int i = 0; i < 3 ; i++)
        {
            if (i >= _NRINGS)
            {
                m_AllButtons[i].gameObject.SetActive(false);
                m_AllLenses[i].m_Transform.gameObject.SetActive(false);
            }
        }

        for (int i = 0; i < 3 - _NRINGS; i++)
        {
            m_AllButtons.RemoveAt (m_AllButtons.Count -1);
            m_AllLenses.RemoveAt (m_AllLenses.Count -1);
            m_AllRings.RemoveAt (m_AllRings.Count -1);
        }

        m_AllChargeBeams = new List<LineRenderer> ();
        // There is one beam per link in the charge chain plus one more, at index _NRINGS, drawn
        // from the charger's second point once charging completes.
        for (int i = 0; i < _NRINGS + 1 ; i++)
        {
            LineRenderer beam = Instantiate(m_BeamPreset);
            beam.gameObject.transform.parent = this.transform;
            beam.enabled = false;
            m_AllChargeBeams.Add (beam);
        }

        // The preset is deactivated only after all clones are made, because Instantiate copies the
        // source's active state.
        m_BeamPreset.gameObject.SetActive(false);

        for (int i = 0; i < m_AllRings.Count; i++)
        {
            // Adds startNotch to the serialized currentNotch and turns the ring 45 degrees per
            // notch to match, so eight notches make a full turn.
            m_AllRings[i].AddNotch (m_AllRings[i].startNotch);
            m_AllRings[i].m_Transform.localRotation *= Quaternion.Euler(Vector3.up * 45f * m_AllRings[i].startNotch);
        }
        if (m_StartCharged)
        {
            foreach (var item in m_AllLenses)
            {
                item.ChargeUp ();
                // No notch from 0 to 7 can equal int.MaxValue, so lenses charged at start react
                // only to their exit notch.
                item.chargeNotch = int.MaxValue;
            }
            allcharged = true;
        }
    }

    /// <summary>
    /// Clockwise turns cascade outer to middle to inner, and counter-clockwise turns cascade inner
    /// to middle to outer. With three rings, outer clockwise or inner counter-clockwise turns all
    /// three rings, middle clockwise turns middle and inner, and middle counter-clockwise turns
    /// middle and outer.
    /// </summary>
    public void PlayerClickedOuter (bool clockwise)
    {
        m_AllButtons[0].m_Sequences[clockwise? 0 : 1].Replay ();
        StartCoroutine (AnimateRing(m_AllRings[0], clockwise));
        if (clockwise)
            PlayerClickedMiddle(clockwise);
    }
    public void PlayerClickedMiddle (bool clockwise)
    {
        if (_NRINGS < 2) return;
        m_AllButtons[1].m_Sequences[clockwise? 0 : 1].Replay ();
        StartCoroutine (AnimateRing(m_AllRings[1], clockwise));
        if (clockwise)
            PlayerClickedInner(clockwise);
        else 
        PlayerClickedOuter(clockwise);
    }
    public void PlayerClickedInner (bool clockwise)
    {
        if (_NRINGS < 3) return;
        m_AllButtons[2].m_Sequences[clockwise? 0 : 1].Replay ();
        StartCoroutine (AnimateRing(m_AllRings[2], clockwise));
        if (!clockwise)
            PlayerClickedMiddle(clockwise);
    }

    private void SetInteractability (bool status)
    {
        foreach (var item in m_allPresses)
        {
            item.enabled = status;
        }
    }

    IEnumerator AnimateRing (SequenceRing ring, bool clockwise)
    {
        audio_ButtonPress.Play(this.gameObject);
        ring.AddNotch ( clockwise ? 1 : -1);
        // Each coroutine in a cascade runs this before its first yield, so the last call already
        // sees every ring's new notch.
        HandleRingsStartMoving ();
        TurnOffAllChargeBeams ();
        ringsBusy ++;
        SetInteractability (false);
        // StartCoroutine runs up to this yield immediately. In a cascade, the first ring therefore
        // sees ringsBusy 1 and waits no time, while every later ring waits delaytime.
        yield return new WaitForSeconds( ringsBusy > 1 ? delaytime : 0);
        float t = 0f;
        var originRot = ring.m_Transform.localRotation;
        // The target is relative to the rotation at this moment, so each turn adds exactly 45
        // degrees on top of earlier turns.
        var targetRot = originRot * Quaternion.Euler(Vector3.up * (clockwise ? 45f : -45f));
        while (t < m_rotateTime)
        {
            t += Time.deltaTime;
            yield return null;
            
            // t / m_rotateTime can pass 1 on the last frame; Slerp clamps it, and the assignment
            // below snaps to the exact target.
            ring.m_Transform.localRotation = Quaternion.Slerp (originRot, targetRot, t / m_rotateTime);
        }
        ring.m_Transform.localRotation = targetRot;
        ringsBusy --;
        // Only the last animation to finish restores input and evaluates the lenses. Input is
        // restored before HandleRingStop, so a solve found there can disable it again.
        if (ringsBusy == 0){
            SetInteractability(true);
            HandleRingStop();
        }
        
    }

    void HandleRingStop()
    {
        if (!allcharged) CheckIfAllLensesAimingToCharger ();
        else CheckIfAllLensesAimingToExits ();
    }

    private void CheckIfAllLensesAimingToExits()
    {
        bool allAimingToExits = true;
        foreach (var item in m_AllLenses)
        {
            // There is no break, so every lens updates its flag. lastFrameAimingToExit stops a
            // lens that stays on its exit from relighting its beam and replaying the sound at each
            // stop.
            if (item.exitNotch != item.m_ring.currentNotch)
            {
                allAimingToExits = false;
                item.lastFrameAimingToExit = false;
            }
            else
            {
                if (!item.lastFrameAimingToExit)
                {
                    item.SetExitBeam (true);
                    audio_BeamOn.Play(this.gameObject);
                }
                
                item.lastFrameAimingToExit = true;

            }
        }
        if (allAimingToExits)
            PlayerSolvedPuzzle();
    }
    void PlayerSolvedPuzzle()
    {
        audio_Solved.Play(this.gameObject);
        m_SolveEvent.Invoke(this);
        SetInteractability (false);
    }

    void TurnOffAllChargeBeams ()
    {
        foreach (var item in m_AllChargeBeams)
        {
            item.enabled = false;
        }
    }

    void CheckIfAllLensesAimingToCharger ()
    {
        bool allAimingToCharger = true;
        int activeLenses = 0;
        foreach (var item in m_AllLenses)
        {
            // Counts the leading run of lenses on their charge notch, stopping at the first miss.
            // Example with three lenses: lenses 0 and 1 aligned and lens 2 not gives activeLenses
            // 2, a miss sound, beams from charger to lens 0 and from lens 0 to lens 1, and beam 2
            // off. If lens 0 misses, no sound plays.
            if (item.chargeNotch != item.m_ring.currentNotch)
            {
                allAimingToCharger = false;
                break;
            }
            activeLenses ++;
        }
        if (activeLenses > 0 && !allAimingToCharger)
            audio_BeamMiss.Play(this.gameObject);
        for (int i = 0; i < m_AllLenses.Count; i++)
        {
            if (i < activeLenses)
            {
                m_AllChargeBeams[i].enabled = true;
                m_AllChargeBeams[i].SetPositions(new Vector3[] 
                {   i == 0 ? m_ChargerOriginExit[0].position : m_AllLenses[i -1].m_Transform.position,
                    m_AllLenses[i].m_Transform.position,
                });
            }
            else m_AllChargeBeams[i].enabled = false;
        }
        if (allAimingToCharger)
        {
            audio_FlapCharged.Play(this.gameObject);
            m_AllChargeBeams[_NRINGS].enabled = true;
            m_AllChargeBeams[_NRINGS].SetPositions(new Vector3[] 
            {
                m_ChargerOriginExit[1].position,
                m_AllLenses[m_AllLenses.Count - 1].m_Transform.position,
            });
            // From now on, ring stops check exits instead; the charge beams stay until the next
            // turn clears them.
            allcharged = true;
            foreach (var item in m_AllLenses)
            {
                item.ChargeUp ();
            }
        }

    }

    void HandleRingsStartMoving ()
    {
        foreach (var item in m_AllLenses)
        {
            // A lens at either its charge or exit notch gets sequence 0 and any other lens gets
            // sequence 1. A charged lens off its exit also loses its exit beam.
            if (item.chargeNotch == item.m_ring.currentNotch || item.exitNotch == item.m_ring.currentNotch)
            {
                item.SetLenseOrientation (true);
                audio_FlapOpens.Play(this.gameObject);
            }
            else item.SetLenseOrientation (false);
        }
    }

    [Serializable]
    public class SequenceRing
    {
        public Transform m_Transform;
        public int startNotch;
        public int currentNotch;
        private int maxNotches = 7;
        public void AddNotch (int step)
        {
            // Steps of one wrap around eight notches, 0 to 7. A sum outside that range snaps to 0
            // above 7 or to 7 below 0, so 6 + 3 gives 0.
            currentNotch += step;
            if (currentNotch < 0)
                currentNotch = maxNotches;
            if (currentNotch > maxNotches)
                currentNotch = 0;
        }
    }

    public void HideAllLasers ()
    {
        for (int i = 0; i < m_AllLenses.Count; i++)
        {
            m_AllLenses[i].m_beam.enabled = false;
            m_AllLenses[i].m_BeamStartEffect.SetActive (false);
            m_AllLenses[i].m_BeamEndEffect.SetActive (false);
        }
    }
    public void ShowAllLasers ()
    {
        for (int i = 0; i < m_AllLenses.Count; i++)
        {
            // Restores each lens to its exit-beam state, which HideAllLasers leaves unchanged.
            m_AllLenses[i].m_beam.enabled = m_AllLenses[i].m_ReachedExit;
            m_AllLenses[i].m_BeamStartEffect.SetActive (m_AllLenses[i].m_ReachedExit);
            m_AllLenses[i].m_BeamEndEffect.SetActive (m_AllLenses[i].m_ReachedExit);
        }
    }

    [Serializable]
    public class SequenceLense
    {
        [HideInInspector] public bool isCharged ;
        public Transform m_Transform;
        public int chargeNotch;
        public int exitNotch;
        public Transform beamRootTransform;
        public Transform exitTransform;
        public SequenceRing m_ring;
        public FySequence[] m_sequences; 
        [HideInInspector] public LineRenderer m_beam;
        public GameObject m_BeamStartEffect;
        public GameObject m_BeamEndEffect;

        public bool m_ReachedExit;
        public bool lastFrameAimingToExit;


        public void SetLenseOrientation (bool status)
        {
            // Index 0 plays when status is true and index 1 otherwise. ChargeUp uses index 2, so
            // InitLense must find at least three FySequence components, in hierarchy order.
            m_sequences[status ? 0 : 1].Replay ();
            if (isCharged && m_ring.currentNotch != exitNotch)
            {
                SetExitBeam (false);
            }
        }

        public void InitLense (LineRenderer beam)
        {
            m_sequences = m_Transform.gameObject.GetComponentsInChildren<FySequence>();
            m_beam = beam;
            beam.enabled = false;
            beam.transform.parent = m_Transform;
            if (m_BeamStartEffect != null)
                m_BeamStartEffect.SetActive (false);
            if (m_BeamEndEffect != null)
                m_BeamEndEffect.SetActive (false);
        }

        public void ChargeUp ()
        {
            isCharged = true;
            m_sequences[2].Replay ();
        }

        public void SetExitBeam (bool status)
        {
            m_ReachedExit = status;
            m_beam.enabled = m_ReachedExit;
            // The positions are refreshed even when the beam is turned off. The beam runs from
            // beamRootTransform if it is set, else from the lens itself, to exitTransform.
            m_beam.SetPositions (new Vector3[]
            {beamRootTransform != null ? beamRootTransform.position : m_Transform.position,
            exitTransform.position});
            if (m_BeamStartEffect != null)
                m_BeamStartEffect.SetActive (status);
            if (m_BeamEndEffect != null)
                m_BeamEndEffect.SetActive (status);
        }
    }

      
}
