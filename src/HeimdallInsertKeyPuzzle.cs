/*
 * Runs a three-part insert puzzle in sequence, with only the current part's collider enabled. When
 * a notch is released and that part's current notch equals its target, the correct sound and that
 * part's reward sequence play, and the puzzle moves on to the next part. It solves after the third
 * part. A wrong value does nothing and leaves the same part active.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class HeimdallInsertKeyPuzzle : CustomPuzzle
{
    [Header("Sequences")]
    public FySequence m_SequenceArm;
    /// <summary>
    /// Indexed by part, so it needs an entry for each of the first three parts.
    /// </summary>
    public FySequence[] m_SequenceRewards;
    [Serializable]
    public class SwordPart
    {
        public Collider m_Collider;
        public int m_targetNotch;
        public FyInteger m_currentNotch;
    }
    [Space]
    public List<SwordPart> m_AllSwordParts;
    int currentActivePart;


    [Header("Audio")]
    public FyAudioAsset audio_CorrectNotch;

    public override void Awake()
    {
        base.Awake();
        OnDeactivatePuzzle();
    }
    public void OnNotchReleased()
    {
        SwordPart currentPart = m_AllSwordParts[currentActivePart];
        if (currentPart.m_currentNotch.Get() == currentPart.m_targetNotch)
        {
            audio_CorrectNotch.Play(this.gameObject);
            OnDeactivatePuzzle();
            m_SequenceRewards[currentActivePart].Play();
            currentActivePart++;
            // Solves once index 2 is done, so only the first three sword parts count, whatever the
            // list length.
            if (currentActivePart>2)
            {
                OnSolvedByPlayer();
            }
            else
            {
                // Reactivating enables only the new current part's collider.
                OnActivatePuzzle();
            }
        }
    }

    public override void OnActivatePuzzle()
    {
        base.OnActivatePuzzle();
        for (int i = 0; i < m_AllSwordParts.Count; i++)
        {
            m_AllSwordParts[i].m_Collider.enabled = (i == currentActivePart)?true:false;
        }
    }
    public override void OnDeactivatePuzzle()
    {
        base.OnDeactivatePuzzle();
        for (int i = 0; i < m_AllSwordParts.Count; i++)
        {
            m_AllSwordParts[i].m_Collider.enabled = false;
            
        }
    }

    public override void OnSolvedByPlayer()
    {
        base.OnSolvedByPlayer();
        m_EventOnSolve.Invoke(null);
    }
}
