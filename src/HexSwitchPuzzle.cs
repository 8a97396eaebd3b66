/*
 * A hexagonal grid puzzle in which the player swaps tiles between slots to open a continuous lit
 * path from a start slot's edge to an end slot's edge. CheckSolution clears the light on every
 * slot, then floods light outward from the start slot through open borders and reports success
 * only if the end slot is reached. PuzzleSpecificSlotSwap animates two tiles with one of two
 * styles and then assigns each tile to the other's slot. The solve animation highlights tiles in
 * order of their distance from the start. The two laser objects are switched on when the puzzle is
 * activated and when it is completed.
 */
using System.Collections;
using System.Linq;
using UnityEngine;

public class HexSwitchPuzzle : BaseGridSelectionPuzzle
{
  public enum TileSwapMethod
  {
    SHIFT,
    FLIP
  }

  [HeaderAttribute("Puzzle Specific")]
  [SerializeField]
  private PzHexagonCollection m_HexagonCollection;

  [SerializeField]
  private GameObject m_StartLaserObject;

  [SerializeField]
  private GameObject m_EndLaserObject;

  [HeaderAttribute("Swapping Tiles")]
  [SerializeField]
  [Tooltip("How to visually swap the tiles. Both methods will have the same end result, but the way to get there is different.\n" +
           "SHIFT will shift the two tiles in the grid. One tile will lift slightly off the grid, then the two tiles will swap location and the lifted tile will drop back into the grid.\n" +
           "FLIP will rotate the tiles 180 degrees around the center point between them, while also rotating each tile 180 degrees around their individual center point.")]
  private TileSwapMethod m_TileSwapMethod;

  [SerializeField]
  [Tooltip("How long it takes to lift the first tile from the grid. Only applies for SHIFT swapping.")]
  private float m_LiftDuration;

  [SerializeField]
  [Tooltip("How long it takes for the tiles to move to their new location. Only applies for SHIFT swapping.")]
  private float m_SwapDuration;

  [SerializeField]
  [Tooltip("How long it takes to drop the first tile back to the grid. Only applies for SHIFT swapping.")]
  private float m_DropDuration;


  [SerializeField]
  [Tooltip("How long it takes for the tiles to rotate around their shared center. Only applies for FLIP swapping.")]
  private float m_SharedRotationDuration;

  [SerializeField]
  [Tooltip("How long it takes for the tiles to rotate around their own center. Only applies for FLIP swapping.")]
  private float m_IndividualRotationDuration;


  [HeaderAttribute("Solution")]
  [SerializeField]
  private HexSwitchPuzzleSlot m_StartSlot;

  [SerializeField]
  private PzHexagon.Border m_StartEdge;

  [SerializeField]
  private HexSwitchPuzzleSlot m_EndSlot;

  [SerializeField]
  private PzHexagon.Border m_EndEdge;

  protected override void OnActivated()
  {
    base.OnActivated();
    m_StartLaserObject.SetActive(true);
  }

  protected override void OnCompleted()
  {
    base.OnCompleted();
    m_EndLaserObject.SetActive(true);
  }

  protected override bool CheckSolution()
  {
    // Start by disabling all laser/light states
    for (int i = 0; i < m_AllSlots.Length; ++i)
    {
      (m_AllSlots[i] as HexSwitchPuzzleSlot).SetLit(false);
    }

    // If the start slot has a wall at the entry edge, no light can enter; every slot has already
    // been darkened, so the check fails at once.
    if (!m_StartSlot.IsOpenAtEdge(m_StartEdge))
    {
      m_StartSlot.SetLit(false);
      return false;
    }

    // Light recursively
    m_StartSlot.SetLit(true);
    // The flood marks every slot that can be reached through open borders starting from the start
    // slot.
    m_StartSlot.LightNeighboursRecursively();

    // Check if a path exists
    if ((m_EndSlot.IsLit()) && m_EndSlot.IsOpenAtEdge(m_EndEdge))
    {
      // Reaching the end slot is not enough on its own; its exit edge must also be open, so a lit
      // end slot with a wall at m_EndEdge still returns false.
      return true;
    }
    else
    {
      return false;
    }
  }

  protected override IEnumerator PuzzleSpecificSlotSwap(IBaseGridSelectionPuzzleSlot slotA, IBaseGridSelectionPuzzleSlot slotB)
  {
    IBaseGridSelectionPuzzleTile tileA = slotA.GetCurrentTile();
    IBaseGridSelectionPuzzleTile tileB = slotB.GetCurrentTile();

    // SHIFT sequence: raise tile A by 0.05, slide both tiles across at the same time with A kept
    // raised, then lower A into slot B.
    if (m_TileSwapMethod == TileSwapMethod.SHIFT)
    {
      (tileA as HexSwitchPuzzleTile).TurnOff();

      // Lift up the first tile
      float timestamp = Time.time;
      // The lift runs alongside DeselectAll, and the timestamp loop below waits out whatever is
      // left of m_LiftDuration once deselection has finished.
      StartCoroutine(MoveTransform(tileA.GetTransform(), Vector3.zero, Vector3.up * 0.05f, m_LiftDuration, true));

      yield return StartCoroutine(DeselectAll());

      // Wait until lifted up
      while (Time.time - timestamp <= m_LiftDuration)
      {
        yield return null;
      }

      // Swap in place
      (tileB as HexSwitchPuzzleTile).TurnOff();
      StartCoroutine(MoveTransform(tileB.GetTransform(), tileB.GetTransform().position, slotA.GetTransform().position, m_SwapDuration, false));
      // Tile A moves toward slot B while still raised 0.05 along B's up axis, so it passes over
      // tile B instead of through it.
      StartCoroutine(MoveTransform(tileA.GetTransform(), tileA.GetTransform().position, slotB.GetTransform().position + slotB.GetTransform().up * 0.05f, m_SwapDuration, false));
      // The extra 0.01 seconds lets both slides finish before the drop starts.
      yield return new WaitForSeconds(m_SwapDuration + 0.01f);

      // The drop takes A from its raised spot to slot B's exact position.
      yield return StartCoroutine(MoveTransform(tileA.GetTransform(), tileA.GetTransform().position, slotB.GetTransform().position, m_DropDuration, false));
    }
    else if (m_TileSwapMethod == TileSwapMethod.FLIP)
    {
      // We're flipping the tiles here, so no tile should be lit
      (tileA as HexSwitchPuzzleTile).TurnOff();
      (tileB as HexSwitchPuzzleTile).TurnOff();

      // Will turn off highlights
      StartCoroutine(DeselectAll());

      // Set up a pivot object for shared rotation
      Vector3 averagePos = (tileA.GetTransform().position + tileB.GetTransform().position) * 0.5f;
      // The axis is perpendicular both to the line between the tiles and to tile A's up axis, so a
      // 180 degree turn about the midpoint trades the tiles' places by flipping them over.
      Vector3 bToA = (tileA.GetTransform().position - tileB.GetTransform().position).normalized;
      Vector3 axis = Vector3.Cross(bToA, tileA.GetTransform().up);
      m_RotationPivotTransform.position = averagePos;

      // Parenting both tiles to the pivot makes the pivot's rotation carry them; SetNewCurrentTile
      // reparents them to their slots afterwards.
      tileA.GetTransform().parent = m_RotationPivotTransform;
      tileB.GetTransform().parent = m_RotationPivotTransform;

      // Do shared rotation
      StartCoroutine(RotateTransformAroundPoint(m_RotationPivotTransform, m_RotationPivotTransform.position, axis, 180f, m_SharedRotationDuration));

      // Do individual rotations at the same time
      StartCoroutine(RotateTransformAroundPoint(tileA.GetTransform(), tileA.GetTransform().position, axis, 180f, m_IndividualRotationDuration));
      // Each tile also turns 180 degrees about the same axis through its own centre; added to the
      // shared 180 degrees, this brings its orientation back to where it started, so only the
      // positions are exchanged.
      StartCoroutine(RotateTransformAroundPoint(tileB.GetTransform(), tileB.GetTransform().position, axis, 180f, m_IndividualRotationDuration));

      // Waits for the longer of the two rotation durations.
      yield return new WaitForSeconds(Mathf.Max(m_IndividualRotationDuration, m_SharedRotationDuration));

      // DeselectAll was not awaited in this branch, so wait here until it is done.
      while (IsDeselecting())
      {
        yield return null;
      }
    }

    yield return null;

    // Update slots to contain tiles
    slotA.SetNewCurrentTile(tileB);
    // Reassigns the tiles only after the animation; for hex slots this also copies the new tile's
    // border flags into the slot before the next solution check.
    slotB.SetNewCurrentTile(tileA);
  }

  protected override IEnumerator PuzzleSpecificSolveAnimation()
  {
    // Yielding once puts off the sequence by one frame.
    yield return 0;
    var allTiles = new System.Collections.Generic.List<GameObject>();
    for (int i = 0; i < m_AllSlots.Length; ++i)
    {
      allTiles.Add(m_AllSlots[i].GetCurrentTile().GetMaterialModifierGameObject());
    }

    // Sort the tiles in order of distance to the start tile
    allTiles = allTiles.OrderBy(i => Vector3.SqrMagnitude(i.transform.position - m_StartSlot.GetCurrentTile().GetTransform().position)).ToList();

    for (int i = 0; i < allTiles.Count; ++i)
    {
      // Each tile starts 0.1 seconds after the previous one; with 10 tiles, the last highlight
      // begins about 1 second in.
      yield return new WaitForSeconds(0.1f);
      HighlightOptions(new GameObject[] { allTiles[i] });
    }

    // Wait until the last tile finishes animating
    while (IsHighlighting())
    {
      yield return null;
    }
  }
}
