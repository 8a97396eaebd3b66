/*
 * Runs a sequence of trackball sub-puzzles. Each PuzzleSet pairs renderers, which show an
 * inactive, active or solved material, with the pentagon and notch combinations that solve it.
 * Awake copies the three materials into static fields shared by all sets, marks every set inactive
 * and activates the first. CheckPuzzleDelayed waits, then compares the shared pentagon index and a
 * wrapped notch sum with the active set's tuples. A match marks the set solved and disables input,
 * then either activates the next set or raises On_Solve after the last.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PuzzleHandleBall : MonoBehaviour
{
    public FyIntegerAsset m_TrackballPentagramIndex;
    public FyIntegerAsset m_TrackballPentagramNotch;
    public FyFloatAsset m_TrackballBaseAngle;

    [System.Serializable]
    public class PuzzleSet
    {
        [System.Serializable]
        public class PentagonNotchTuple
        {
            public int m_CorrectPentagonIndex = 99;
            public List<int> m_CorrectAddedIndex = new List<int>();
        }

        /// <summary>
        /// These are static, so every PuzzleSet uses the materials assigned by the most recent
        /// Awake of any PuzzleHandleBall.
        /// </summary>
        public static Material m_MatInactive;
        public static Material m_MatActive;
        public static Material m_MatSolved;

        public List<MeshRenderer> m_RotatorCouple = new List<MeshRenderer>();
        public List<PentagonNotchTuple> m_allPentagonTuples = new List<PentagonNotchTuple>();

        /// <summary>
        /// Holds 0 when inactive, 1 when active and 2 when solved, as written by the three methods
        /// below.
        /// </summary>
        public int status;

        public void SetInactivePuzzle()
        {
            status = 0;
            foreach (var pentagon in m_RotatorCouple)
            {
                pentagon.material = m_MatInactive;
            }
        }

        public PuzzleSet SetActivePuzzle()
        {
            status = 1;
            foreach (var pentagon in m_RotatorCouple)
            {
                pentagon.material = m_MatActive;
            }
            return this;
        }

        public void SetSolvedPuzzle()
        {
            status = 2;
            foreach (var pentagon in m_RotatorCouple)
            {
                pentagon.material = m_MatSolved;
            }
        }
    }

    public List<MeshRenderer> m_IluminatedCrystalsInTrackball;


    public List<PuzzleSet> m_allPuzzles;
    PuzzleSet m_activePuzzle;
    int m_currentPuzzleIndex;

    public Material m_MatInactive;
    public Material m_MatActive;
    public Material m_MatSolved;

    public Material m_MatIluminatedCrystal;


    public FyEvent On_Solve;

    [Header("Input")]
    public FyAction a_EnableInput;
    public FyAction a_DisableInput;

    [Header("Audio")]
    public FyAudioAsset audio_CorrectPosition;
    public FyAudioAsset audio_NewPuzzleRevealed;


    void Awake()
    {
        PuzzleSet.m_MatActive = m_MatActive;
        PuzzleSet.m_MatInactive = m_MatInactive;
        PuzzleSet.m_MatSolved = m_MatSolved;

        foreach (var set in m_allPuzzles)
        {
            set.SetInactivePuzzle();
        }

        m_currentPuzzleIndex = 0;
        // Indexing the first entry throws if m_allPuzzles is empty.
        m_activePuzzle = m_allPuzzles[m_currentPuzzleIndex].SetActivePuzzle();

        foreach (var item in m_IluminatedCrystalsInTrackball)
        {
            item.material = m_MatIluminatedCrystal;
        }
    }

    IEnumerator CheckPuzzle(float delay)
    {
        yield return new WaitForSeconds(delay);
        // Converts the base angle to tenths of a turn at 36° each. For example, 110° / 36 = 3.06,
        // which rounds to 3.
        int basenotch = Mathf.RoundToInt((m_TrackballBaseAngle.m_Value) / 36f);
        foreach (var tuple in m_activePuzzle.m_allPentagonTuples)
        {
            // Several tuples may name the same pentagon. The first one whose accepted list
            // contains the wrapped sum solves the set, and the coroutine ends there.
            if (m_TrackballPentagramIndex.m_Value == tuple.m_CorrectPentagonIndex)
            {

                // Wraps any sum into 0..9, e.g. 7 + 5 = 12 becomes 2 and -4 + 2 = -2 becomes 8.
                int addedIndex = ((basenotch + m_TrackballPentagramNotch.m_Value) % 10 + 10) % 10;

                bool isCorrect = false;

                foreach (var index in tuple.m_CorrectAddedIndex)
                {
                    if (index == addedIndex)
                    {
                        isCorrect = true;
                    }
                }

                if (isCorrect)
                {
                    yield return CurrentPuzzleIsCorrect();
                    yield break;
                }
            }
        }
        yield return 0;
    }


    IEnumerator CurrentPuzzleIsCorrect()
    {
        audio_CorrectPosition.Play(transform.gameObject);
        a_DisableInput.Invoke();
        m_activePuzzle.SetSolvedPuzzle();
        m_activePuzzle = null;
        m_currentPuzzleIndex++;

        yield return new WaitForSeconds(0.2f);

        // This is true once the index passes the last set: with 3 sets, solving index 2 makes it
        // 3. In that case input stays disabled and only On_Solve is raised.
        if (m_currentPuzzleIndex > m_allPuzzles.Count - 1)
        {
            On_Solve.Invoke();
        }
        else
        {
            audio_NewPuzzleRevealed.Play(gameObject);
            m_activePuzzle = m_allPuzzles[m_currentPuzzleIndex].SetActivePuzzle();
            // Input returns only after the next set has been activated.
            a_EnableInput.Invoke();
        }
        yield return 0;
    }

    public void CheckPuzzleDelayed(float delay)
    {
        StartCoroutine(CheckPuzzle(delay));
    }



}
