/*
 * Swapping two selected tiles flips them half a turn around their shared midpoint. The puzzle
 * counts as solved only when every slot reports its current tile as correct. The swap coroutine
 * starts deselection in parallel and rotates both tiles on the shared pivot. It then waits for
 * deselection to end and tells each slot it now holds the other's tile.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class FlowerFlipperPuzzle : BaseGridSelectionPuzzle
{
    [Header("Flipping tiles")]
    [SerializeField] float m_FlipDuration = 0.5f;

    protected override bool CheckSolution()
    {
        // Returns false at the first wrong slot, and an empty slot array counts as solved.
        for (int i = 0; i < m_AllSlots.Length; i++)
        {
            Debug.Log("Slot #" + i + " solved? " + (m_AllSlots[i] as FlowerFlipperPuzzleSlot).IsCurrentTileCorrect());
            if (!(m_AllSlots[i] as FlowerFlipperPuzzleSlot).IsCurrentTileCorrect())
            {
                return false;
            }
        }
        return true;
    }

    // PUZZLE SPECIFIC LOGIC - can be overwritten

    protected override IEnumerator PuzzleSpecificSlotSwap(IBaseGridSelectionPuzzleSlot slotA, IBaseGridSelectionPuzzleSlot slotB)
    {
        IBaseGridSelectionPuzzleTile tileA = slotA.GetCurrentTile();
        IBaseGridSelectionPuzzleTile tileB = slotB.GetCurrentTile();

        StartCoroutine(DeselectAll());

        Vector3 averagePos = (tileA.GetTransform().position + tileB.GetTransform().position) * 0.5f;
        Vector3 bToA = (tileA.GetTransform().position - tileB.GetTransform().position).normalized;
        // The axis is perpendicular to both the line between the tiles and tile A's forward. A
        // 180° turn about it through the midpoint therefore exchanges the two tile positions and
        // turns both over.
        Vector3 axis = Vector3.Cross(bToA, tileA.GetTransform().forward);

        m_RotationPivotTransform.position = averagePos;
        // Both tiles are parented to the pivot so that rotating the pivot carries them together.
        tileA.GetTransform().parent = m_RotationPivotTransform;
        tileB.GetTransform().parent = m_RotationPivotTransform;

        yield return StartCoroutine(RotateTransformAroundPoint(m_RotationPivotTransform, m_RotationPivotTransform.position, axis, 180f, m_FlipDuration));

        while (IsDeselecting())
        {
            yield return null;
        }
        // One extra frame passes after deselection ends before the slots are reassigned.
        yield return null;

        slotA.SetNewCurrentTile(tileB);
        slotB.SetNewCurrentTile(tileA);
    }
}
