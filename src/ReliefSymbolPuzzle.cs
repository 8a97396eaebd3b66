/*
 * Tracks which relief symbols sit at the centre and, on confirm, checks that exactly the required
 * ones are there. Start sizes a flag array to match the symbol list and registers two callbacks on
 * every symbol. Reaching the centre sets a flag and replays the centre sequence, and grabbing a
 * symbol clears its flag. ConfirmInput either completes the puzzle asset or resets all symbols.
 * Deactivate resets an unsolved puzzle before it disables input.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
public class ReliefSymbolPuzzle : MonoBehaviour
{
    [SerializeField]
    private int[] m_CorrectSymbols;

    [SerializeField]
    private PzPuzzleAsset m_Puzzle;
    [SerializeField]
    private List<ReliefSymbol> m_Symbols = new List<ReliefSymbol>();
    [SerializeField]
    private FySequence m_ResetSequence;
    [SerializeField]
    private FySequence m_CompleteSequence;

    [SerializeField]
    private FyAudioPlayer m_AudioReset;
    [SerializeField]
    private FyAudioPlayer m_AudioCorrectPiece;
    [SerializeField]
    private FyInteractionPress m_ConfirmButton;
    [SerializeField]
    private FySequence m_ActivateCenter;

    /// <summary>
    /// Runs in parallel with m_Symbols, so index i refers to the same symbol in both.
    /// </summary>
    private bool[] m_IsCentered;

    private void Start()
    {
        m_IsCentered = new bool[m_Symbols.Count];

        foreach (ReliefSymbol symbol in m_Symbols)
        {
            symbol.Register(OnSymbolReachedCenter, OnSymbolGrabbed);
        }
    }

    private void OnSymbolReachedCenter(ReliefSymbol symbol)
    {
        // Only symbols registered in Start call back here, so IndexOf finds them.
        int i = m_Symbols.IndexOf(symbol);
        m_IsCentered[i] = true;
        m_ActivateCenter.Replay();
    }

    private void OnSymbolGrabbed(ReliefSymbol symbol)
    {
        int i = m_Symbols.IndexOf(symbol);
        m_IsCentered[i] = false;
    }

    public void ConfirmInput()
    {
        if (IsComplete())
        {
            DoComplete();
        }
        else
        {
            ResetPuzzle();
        }
    }

    private void DoComplete()
    {
        m_CompleteSequence.Replay();
        m_Puzzle.DoComplete();
    }

    public void ResetPuzzle()
    {
        m_AudioReset.Play();
        m_ResetSequence.Replay();

        // Loops over every symbol, sending each one back to its start and clearing its flag.
        for (int i = 0; i < m_IsCentered.Length; i++)
        {
            m_Symbols[i].Revert();
            m_IsCentered[i] = false;
        }
    }

    public void Activate()
    {
        foreach (ReliefSymbol symbol in m_Symbols)
        {
            symbol.Activate();
        }

        m_ConfirmButton.enabled = true;
    }

    public void Deactivate()
    {
        // A solved puzzle is not reset, so its finished layout stays in place.
        if (!m_Puzzle.IsCompleted)
        {
            ResetPuzzle();
        }
        foreach (ReliefSymbol symbol in m_Symbols)
        {
            symbol.Deactivate();
        }

        m_ConfirmButton.enabled = false;
    }

    private bool IsComplete()
    {
        int inPlaceCount = 0;

        //Check if all not wrongly placed
        for (int i = 0; i < m_IsCentered.Length; i++)
        {
            if (m_IsCentered[i])
                inPlaceCount++;
        }

        // Any extra centred symbol makes the count differ. For example, with correct [0, 3],
        // centring 0, 1 and 3 gives 3 against 2 and fails. Centring only 0 and 3 passes the count
        // check and then passes the check below.
        if (inPlaceCount != m_CorrectSymbols.Length)
            return false;

        //Check if all correctly placed
        foreach (int symbolIndex in m_CorrectSymbols)
        {
            if (!m_IsCentered[symbolIndex])
            {
                return false;
            }
        }

        return true;
    }
}
