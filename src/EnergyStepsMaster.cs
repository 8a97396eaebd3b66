/*
 * Coordinates the energy steps puzzle, where each section pairs a selector button with a progress
 * bar. Pressing execute locks input and runs a coroutine that goes through the sections in list
 * order. For each section it advances the bar once per point (button value plus the section's
 * fixed points) and updates the two center crystals after every step. If all bars then sit exactly
 * full, the puzzle solves; otherwise input comes back and m_OnExecuteEnds fires. Bars wrap past
 * their notch count, so overshooting restarts them from one.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

public class EnergyStepsMaster : CustomPuzzle
{
    [System.Serializable]
    public class EnergyStepsSection
    {
        /// <summary>
        /// Fixed points added on top of the button value on every execute.
        /// </summary>
        public int m_pointsToAdd;
        public EnergyStepsButton m_Button;
        public EnergyStepsProgressBar m_ProgressBar;
        public int m_Notches = 6;
    }

    [SerializeField] List<EnergyStepsSection> m_allSections;
    [SerializeField] private float m_ExecutionWait = 0.1f;
   

    bool isExecuteButtonEnabled;

    [SerializeField] MeshRenderer[] m_allCenterCrystals;
    [SerializeField] Material m_MaterialOn;
    Material m_MaterialOff;

    [SerializeField] UnityEvent m_OnExecuteStarts;
    [SerializeField] UnityEvent m_OnExecuteEnds;

    [Space]
    [Header("Audio")]
    [SerializeField] FyAudioAsset audio_PressButton;
    [SerializeField] FyAudioAsset audio_AdvanceProgressBar;

    public override void Awake()
    {
        base.Awake();
        // The off material is read from the first crystal and reused for both crystals.
        m_MaterialOff = m_allCenterCrystals[0].material;
    }

    void Start()
    {
        foreach (var section in m_allSections)
        {
           // The bars are set up here, in list order, so their cached material parameters exist
           // before the notch count is applied.
           section.m_ProgressBar.CustomAwake();
            section.m_ProgressBar.SetNotches(section.m_Notches);
        }
    }

    public override void OnActivatePuzzle()
    {
        base.OnActivatePuzzle();
        foreach (var section in m_allSections)
        {
            section.m_Button.SetInteractability(true);
        }
        isExecuteButtonEnabled = true;
    }
    public override void OnDeactivatePuzzle()
    {
        base.OnDeactivatePuzzle();
        foreach (var section in m_allSections)
        {
            section.m_Button.SetInteractability(false);
        }
        isExecuteButtonEnabled = false;
    }

    public override void OnSolvedByPlayer()
    {
        base.OnSolvedByPlayer();
        m_EventOnSolve.Invoke(null);
    }

    public void OnPlayerPressedExecute()
    {
        if (!isExecuteButtonEnabled)
            return;

        // Locks buttons and execute at once, so a second press can't start another run while this
        // one plays.
        OnDeactivatePuzzle();
        StartCoroutine(ExecuteCO());
    }
    IEnumerator ExecuteCO()
    {
        yield return 0;
        if (m_OnExecuteStarts != null)
            m_OnExecuteStarts.Invoke();

        audio_PressButton.Play(this.gameObject);

        yield return new WaitForSeconds(m_ExecutionWait);

        foreach (var section in m_allSections)
        {
            // Example: button value 3 plus m_pointsToAdd 1 gives four steps; a 6-notch bar at
            // charge 4 goes to 5, 6, 1 and then 2.
            int pointsToAdd = section.m_Button.GetValue() + section.m_pointsToAdd;
            for (int i = 0; i < pointsToAdd; i++)
            {
                audio_AdvanceProgressBar.Play(this.gameObject);
                // Waits for each fill animation to finish before the next step.
                yield return StartCoroutine(section.m_ProgressBar.AdvanceChargeCO());
                HandleCenterCrystalsMaterial();
                yield return new WaitForSeconds(m_ExecutionWait);
            }            
        }
        // Checked only after every section has been stepped.
        if (CheckWin())
        {
            OnSolvedByPlayer();
        }
        else
        {
            OnActivatePuzzle();
            if (m_OnExecuteEnds != null)
                m_OnExecuteEnds.Invoke();
        }
    }

    bool CheckWin()
    {
        foreach (var section in m_allSections)
        {
            if (!section.m_ProgressBar.IsFullyCharged())
            {
                return false;
            }
        }
        return true;
    }

    void HandleCenterCrystalsMaterial()
    {
        // Needs at least four sections and two crystals: crystal 0 lights when sections 2 and 1
        // are full, and crystal 1 when sections 0 and 3 are.
        m_allCenterCrystals[0].material = (m_allSections[2].m_ProgressBar.IsFullyCharged() && m_allSections[1].m_ProgressBar.IsFullyCharged()) 
            ? m_MaterialOn : m_MaterialOff;

        m_allCenterCrystals[1].material = (m_allSections[0].m_ProgressBar.IsFullyCharged() && m_allSections[3].m_ProgressBar.IsFullyCharged())
            ? m_MaterialOn : m_MaterialOff;
    }
}
