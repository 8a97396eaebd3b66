/*
 * A hexagon cell that holds one tile, takes its wall layout from that tile, and spreads light to
 * its neighbours through open borders. Initialize calls the inherited Register and binds the first
 * tile found among its children. Each later tile change copies the new tile's border flags into
 * m_Borders, so the wall checks always match the tile being held. The lit state is stored here and
 * mirrored onto the tile's visuals.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class HexSwitchPuzzleSlot : PzHexagon, IBaseGridSelectionPuzzleSlot
{
  private HexSwitchPuzzle m_ParentPuzzle = null;
  private IBaseGridSelectionPuzzleTile m_CurrentTile = null;
  private bool m_IsLit = false;
  private Transform m_CachedTransform = null;

  public void Initialize(BaseGridSelectionPuzzle puzzleParent)
  {
    m_ParentPuzzle = puzzleParent as HexSwitchPuzzle;
    Register();
    SetNewCurrentTile(GetComponentInChildren<IBaseGridSelectionPuzzleTile>());
  }

  public void SetNewCurrentTile(IBaseGridSelectionPuzzleTile tile)
  {
    m_CurrentTile = tile;
    // Unlike the flower slot, the local position is not reset here; the swap animation has already
    // moved the tile into place.
    GetCurrentTile().GetTransform().parent = GetTransform();
    GetCurrentTile().SetCurrentSlot(this);
    m_StartingBorders = (GetCurrentTile() as HexSwitchPuzzleTile).GetBorders();

    // Copy starting border states
    for (int i = 0; i < 6; ++i)
    {
      // Entries 0 to 5 follow the Border order, and true means a wall.
      m_Borders[i] = m_StartingBorders.IsOn(i);
    }
  }

  public void TilePressed(IBaseGridSelectionPuzzleTile tile)
  {
    if (tile != GetCurrentTile())
    {
      return;
    }

    m_ParentPuzzle.SlotTilePressed(this);
  }

  public bool IsSlotNeighbour(IBaseGridSelectionPuzzleSlot slot)
  {
    return GetAllNeighbours().Contains(slot);
  }

  public HexSwitchPuzzleSlot GetNeighbour(Border border)
  {
    // Returns null when there is no cell at that border or when the cell found is not a
    // HexSwitchPuzzleSlot.
    return m_HexagonCollection.GetNeighbor(this, border) as HexSwitchPuzzleSlot;
  }

  public List<IBaseGridSelectionPuzzleSlot> GetAllNeighbours()
  {
    var neighbours = new PzHexagon[6];
    // The array has a fixed size of six; entries left null are skipped, so the list holds between
    // zero and six slots.
    m_HexagonCollection.GetNeighbors(this, ref neighbours);

    // Casting is gross since I don't know how to cast a List<PzHexagon> to List<IBaseGridSelectionPuzzleSlot>
    List<IBaseGridSelectionPuzzleSlot> realNeighbours = new List<IBaseGridSelectionPuzzleSlot>();
    for (int i = 0; i < neighbours.Length; ++i)
    {
      if (neighbours[i] != null)
      {
        realNeighbours.Add(neighbours[i] as IBaseGridSelectionPuzzleSlot);
      }
    }
    return realNeighbours;
  }

  public bool IsOpenAtEdge(Border border)
  {
    // A true entry in m_Borders is a wall, so an edge is open when its entry is false.
    return !m_Borders[(int) border];
  }

  public void SetLit(bool lit)
  {
    m_IsLit = lit;
    if (m_IsLit)
    {
      (GetCurrentTile() as HexSwitchPuzzleTile).TurnOn();
    }
    else
    {
      (GetCurrentTile() as HexSwitchPuzzleTile).TurnOff();
    }
  }

  public bool IsLit()
  {
    return m_IsLit;
  }

  /// <summary>
  /// Depth-first flood fill. A neighbour is lit only through an open border on this side that
  /// BorderingHexesShareState also accepts, and the fill goes on from a neighbour only if it was
  /// not already lit. This means each slot spreads light once and loops come to an end; for
  /// example, if A lights B, B's attempt to light A back finds A already lit and stops there.
  /// </summary>
  public void LightNeighboursRecursively()
  {
    for (int i = 0; i < 6; ++i)
    {
      if (!m_Borders[i])
      {
        HexSwitchPuzzleSlot neighbour = GetNeighbour((Border)i);
        if ((neighbour != null) && BorderingHexesShareState(this, neighbour, false))
        {
          bool wasLit = neighbour.IsLit();
          neighbour.SetLit(true);
          if (!wasLit)
          {
            neighbour.LightNeighboursRecursively();
          }
        }
      }
    }
  }

  public Transform GetTransform()
  {
    if (m_CachedTransform == null)
    {
      m_CachedTransform = transform;
    }
    return m_CachedTransform;
  }

  public IBaseGridSelectionPuzzleTile GetCurrentTile()
  {
    return m_CurrentTile;
  }
}
