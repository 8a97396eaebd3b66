/*
 * Defines a grid tile that exposes its transform and material-modifier object and is told its
 * current slot.
 */
using UnityEngine;

public interface IBaseGridSelectionPuzzleTile
{
    GameObject GetMaterialModifierGameObject();

    Transform GetTransform();

    void SetCurrentSlot(IBaseGridSelectionPuzzleSlot slot);
}
