/*
 * A tile that records which slot holds it, sends presses to that slot, and exposes the grid
 * coordinate where it belongs, along with a material-modifier object that is looked up only when
 * first needed. The slot sets the back-reference when it takes the tile.
 */
using UnityEngine;

public class FlowerFlipperPuzzleTile : MonoBehaviour, IBaseGridSelectionPuzzleTile
{
  [SerializeField]
  private Vector2Int m_SolutionCoordinate;
  private FyMaterialModifier m_MaterialModifier;
  private Transform m_CachedTransform;
  private IBaseGridSelectionPuzzleSlot m_CurrentSlot;

  public Vector2Int SolutionCoordinate => this.m_SolutionCoordinate;

  public void SetCurrentSlot(IBaseGridSelectionPuzzleSlot slot) => this.m_CurrentSlot = slot;

  [ContextMenu("Simulate Press")]
  public void OnPressed() => this.m_CurrentSlot.TilePressed(this);

  public GameObject GetMaterialModifierGameObject()
  {
    // Searches this object and its children once, then reuses the cached result.
    if (this.m_MaterialModifier == null)
      this.m_MaterialModifier = this.GetComponentInChildren<FyMaterialModifier>();
    return this.m_MaterialModifier.gameObject;
  }

  public Transform GetTransform()
  {
    if (this.m_CachedTransform == null)
      this.m_CachedTransform = this.transform;
    return this.m_CachedTransform;
  }
}
