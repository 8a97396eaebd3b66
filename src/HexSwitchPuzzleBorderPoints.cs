/*
 * Holds six marker transforms, one for each hexagon border, and returns them by index 0 to 5 or by
 * a Border value cast to int. Any other index returns null. The tile uses these points as the end
 * points of its lasers.
 */
using UnityEngine;

public class HexSwitchPuzzleBorderPoints : MonoBehaviour
{
  [SerializeField]
  private Transform m_FirstPoint;

  [SerializeField]
  private Transform m_SecondPoint;

  [SerializeField]
  private Transform m_ThirdPoint;

  [SerializeField]
  private Transform m_FourthPoint;

  [SerializeField]
  private Transform m_FifthPoint;
  
  [SerializeField]
  private Transform m_SixthPoint;

  public Transform GetPoint(int index)
  {
    switch(index)
    {
      case (0):
        return m_FirstPoint;
      case (1):
        return m_SecondPoint;
      case (2):
        return m_ThirdPoint;
      case (3):
        return m_FourthPoint;
      case (4):
        return m_FifthPoint;
      case (5):
        return m_SixthPoint;
    }
    return null;
  }

  public Transform GetPoint(PzHexagon.Border border)
  {
    // This relies on the Border values being 0 to 5 in the same order as the six points.
    return GetPoint((int)border);
  }
}
