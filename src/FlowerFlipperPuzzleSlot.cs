/*
 * A grid slot that holds one tile as its child, passes presses of that tile up to its parent
 * puzzle, and judges whether the tile it holds is both the right tile and turned the right way.
 * Initialize must run first: it takes the first tile found among its children and links the two
 * both ways, storing the tile here and giving the tile a reference back to this slot through
 * SetCurrentSlot. Neighbours come from a hand-set array, not from grid positions.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class FlowerFlipperPuzzleSlot : MonoBehaviour, IBaseGridSelectionPuzzleSlot
{
  [SerializeField]
  private FlowerFlipperPuzzleSlot[] m_Neighbours;
  [SerializeField]
  private Vector2Int m_Coordinate;
  private FlowerFlipperPuzzle m_ParentPuzzle;
  private Transform m_CachedTransform;
  private IBaseGridSelectionPuzzleTile m_CurrentTile;

  public Vector2Int Coordinate => this.m_Coordinate;

  public void Initialize(BaseGridSelectionPuzzle puzzleParent)
  {
    this.m_ParentPuzzle = puzzleParent as FlowerFlipperPuzzle;
    this.SetNewCurrentTile(this.GetComponentInChildren<IBaseGridSelectionPuzzleTile>());
  }

  public void SetNewCurrentTile(IBaseGridSelectionPuzzleTile tile)
  {
    this.m_CurrentTile = tile;
    // Reparenting and then zeroing the local position snaps the tile onto the slot's origin, but
    // its rotation is left untouched, so a tile keeps the orientation it had before.
    this.GetCurrentTile().GetTransform().parent = this.GetTransform();
    this.GetCurrentTile().GetTransform().localPosition = Vector3.zero;
    this.GetCurrentTile().SetCurrentSlot(this);
  }

  public bool IsCurrentTileCorrect()
  {
    // Both conditions must hold, and the angle test uses forward vectors with a 1 degree
    // tolerance; for example, a tile at its correct coordinate but turned 180 degrees fails.
    return (this.GetCurrentTile() as FlowerFlipperPuzzleTile).SolutionCoordinate == this.m_Coordinate && Vector3.Angle(this.GetTransform().forward, this.GetCurrentTile().GetTransform().forward) < 1f;
  }

  public void TilePressed(IBaseGridSelectionPuzzleTile tile)
  {
    // Only a press from the tile this slot currently holds is forwarded; a press from any other
    // tile is dropped.
    if (tile != this.GetCurrentTile())
      return;
    this.m_ParentPuzzle.SlotTilePressed(this);
  }

  public bool IsSlotNeighbour(IBaseGridSelectionPuzzleSlot slot)
  {
    return this.GetAllNeighbours().Contains(slot);
  }

  public List<IBaseGridSelectionPuzzleSlot> GetAllNeighbours()
  {
    // A new list is built on every call, and IsSlotNeighbour checks whether a slot reference is in
    // it.
    return this.m_Neighbours.Select(x => (IBaseGridSelectionPuzzleSlot) x).ToList();
  }

  public Transform GetTransform()
  {
    if (this.m_CachedTransform == null)
      this.m_CachedTransform = this.transform;
    return this.m_CachedTransform;
  }

  public IBaseGridSelectionPuzzleTile GetCurrentTile() => this.m_CurrentTile;
}
