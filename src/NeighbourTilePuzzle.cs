/*
 * Variant of the cheese wheel puzzle in which pieces flip 180 degrees about Z per notch, a leaf
 * fade shows whether the starting notch is even or odd, and a press turns only the pieces next to
 * the pressed one in a ring.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class NeighbourTilePuzzle : CheeseWheelPuzzle
{

    void OnEnable()
    {
        // Reapplies the starting rotations one frame after each enable.
        StartCoroutine(SetInitialRotationsDelayed());
    }

    IEnumerator SetInitialRotationsDelayed()
    {
        yield return null;
        SetInitialRotations();
    }

    [ContextMenu("Set Initial Rotations")]
    protected override void SetInitialRotations()
    {
        for (int i = 0; i < m_AllPieces.Count; i++)
        {
            m_AllPieces[i].SetLocalRotation(Quaternion.Euler(Vector3.forward * 180.0f * m_StartingRotations[i]));
            if (m_StartingRotations[i] == 0 || m_StartingRotations[i] % 2 == 0)
            {
                m_AllPieces[i].SetLeafFadedIn();
            }
            else {
                m_AllPieces[i].SetLeafFadedOut();
            }

            m_AllPieces[i].CurrentNotch = m_StartingRotations[i];
        }
    }

    protected override void HandlePressRules(int currentIndex, int pressedIndex)
    {
        if (currentIndex == pressedIndex) { return; }
        // Neighbours by index with wrap-around: with five pieces, pressing 0 turns pieces 1 and 4.
        if (Mathf.Abs(currentIndex - pressedIndex) < 2 || Mathf.Abs(currentIndex - pressedIndex) == m_AllPieces.Count - 1)
        {
            m_AllPieces[currentIndex].PlayRotationSequence();
            m_AllPieces[currentIndex].IncreaseNotch();
        }
    }
}
