/*
 * A hexagon tile that defines its wall layout as flags and draws one laser line from its centre
 * toward each open border, plus a centre piece, all visible only while the tile is lit. Awake
 * builds every visual once as a child of the tile, and TurnOn and TurnOff only switch them on and
 * off afterwards. The slot reads GetBorders when it takes the tile and receives presses through
 * the reference set by SetCurrentSlot.
 */
using System.Collections.Generic;
using UnityEngine;

public class HexSwitchPuzzleTile : MonoBehaviour, IBaseGridSelectionPuzzleTile
{
  [SerializeField]
  private LineRenderer m_LaserPrefab = null;

  [SerializeField]
  private HexSwitchPuzzleBorderPoints m_BorderPointsPrefab = null;

  [SerializeField]
  private GameObject m_CenterPiecePrefab = null;

  [SerializeField]
  private FyFlags m_Borders = new FyFlags(typeof(PzHexagon.Border));

  private IBaseGridSelectionPuzzleSlot m_CurrentSlot = null;
  private HexSwitchPuzzleBorderPoints m_BorderPointInstance = null;
  private GameObject m_CenterPieceInstance = null;
  private Dictionary<PzHexagon.Border, LineRenderer> m_LaserInstances = new Dictionary<PzHexagon.Border, LineRenderer>();
  private GameObject m_CachedGameObject = null;
  private Transform m_CachedTransform = null;

  private void Awake()
  {
    // Border points (instantiate a prefab) and transform to match localy and so forth

    // Only spawn and care about lasers with borders set to "ON"
    m_BorderPointInstance = Instantiate(m_BorderPointsPrefab, GetTransform());
    m_BorderPointInstance.transform.localPosition = Vector3.zero;
    // Negating the tile's local Euler angles counters its own rotation (exactly so when it turns
    // about a single axis), so the border points are not turned along with the tile.
    m_BorderPointInstance.transform.localRotation = Quaternion.Euler(-GetTransform().localEulerAngles);

    m_CenterPieceInstance = Instantiate(m_CenterPiecePrefab, GetTransform());
    m_CenterPieceInstance.transform.localRotation = Quaternion.Euler(-GetTransform().localEulerAngles);

    // Offset tile to center between hexagon point and center of hexagon
    m_BorderPointInstance.transform.localPosition = m_CenterPiecePrefab.transform.localPosition;
    // Hidden until TurnOn is called.
    m_CenterPieceInstance.SetActive(false);

    int numBorders = System.Enum.GetValues(typeof(PzHexagon.Border)).Length;
    for (int i = 0; i < numBorders; ++i)
    {
      // A border that is off has no wall, so only open borders get a laser, and the dictionary
      // holds exactly those.
      if (m_Borders.IsOff(i))
      {
        LineRenderer instance = Instantiate(m_LaserPrefab, GetTransform());
        instance.transform.localPosition = Vector3.zero;
        instance.transform.localRotation = Quaternion.identity;
        // Each line runs from the tile's centre to the border point, with the end point expressed
        // in the tile's local space as measured during Awake.
        instance.SetPositions(new Vector3[] { Vector3.zero, GetTransform().InverseTransformPoint(m_BorderPointInstance.GetPoint(i).position) });
        // Lines start switched off; TurnOn enables them all.
        instance.enabled = false;
        m_LaserInstances.Add((PzHexagon.Border)i, instance);
      }
    }
  }

  public void SetCurrentSlot(IBaseGridSelectionPuzzleSlot slot)
  {
    m_CurrentSlot = slot;
  }

  public FyFlags GetBorders()
  {
    return m_Borders;
  }

  public void TurnOn()
  {
    foreach (var pair in m_LaserInstances)
    {
      pair.Value.enabled = true;
    }
    m_CenterPieceInstance.SetActive(true);
  }

  public void TurnOff()
  {
    foreach (var pair in m_LaserInstances)
    {
      pair.Value.enabled = false;
    }
    m_CenterPieceInstance.SetActive(false);
  }

  [ContextMenu("Simulate Press")]
  public void OnPressed()
  {
    m_CurrentSlot.TilePressed(this);
  }

  public GameObject GetMaterialModifierGameObject()
  {
    // Unlike the flower tile, this returns the tile's own GameObject, which is what the solve
    // animation highlights.
    if (m_CachedGameObject == null)
    {
      m_CachedGameObject = gameObject;
    }
    return m_CachedGameObject;
  }

  public Transform GetTransform()
  {
    if (m_CachedTransform == null)
    {
      m_CachedTransform = transform;
    }
    return m_CachedTransform;
  }
}
