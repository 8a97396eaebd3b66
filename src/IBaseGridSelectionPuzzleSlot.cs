/*
 * Defines a grid puzzle slot. It is initialized with its parent puzzle, reports its neighbours,
 * holds one current tile and receives tile presses.
 */
using System.Collections.Generic;
using UnityEngine;

public interface IBaseGridSelectionPuzzleSlot
{
    void Initialize(BaseGridSelectionPuzzle puzzleParent);

    List<IBaseGridSelectionPuzzleSlot> GetAllNeighbours();

    bool IsSlotNeighbour(IBaseGridSelectionPuzzleSlot slot);

    Transform GetTransform();

    IBaseGridSelectionPuzzleTile GetCurrentTile();

    void SetNewCurrentTile(IBaseGridSelectionPuzzleTile tile);

    void TilePressed(IBaseGridSelectionPuzzleTile tile);
}
