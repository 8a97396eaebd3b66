/*
 * One cell of a hex grid, stored in cube coordinates derived on Awake from axial coordinates, with
 * six on/off borders. Static helpers map each border to a cube offset and to its opposite.
 * BorderingHexesShareState compares the facing borders of two adjacent hexes. A hex joins a
 * PzHexagonCollection only through Register and leaves it on destroy.
 */
using System.Collections.Generic;
using UnityEngine;

public class PzHexagon : MonoBehaviour
{
    public enum Border
    {
        FIRST,
        SECOND,
        THIRD,
        FOURTH,
        FIFTH,
        SIXTH
    };

    [Tooltip("A Hex collection asset to assign this component to.")]
    public PzHexagonCollection m_HexagonCollection;

    /// <summary>
    /// Set only in Awake, so it stays at the origin until then.
    /// </summary>
    private Vector3Int m_Position = new Vector3Int(0, 0, 0);
    public Vector3Int Position
    {
        get { return m_Position; }
    }

    public Vector2Int m_AxialCoordinates = new Vector2Int(0, 0);

    public FyFlags m_StartingBorders = new FyFlags(typeof(Border));

    /// <summary>
    /// Indexed by Border value. All entries are false until RevertBorders copies the starting
    /// flags.
    /// </summary>
    protected bool[] m_Borders = new bool[6];

    protected virtual void Awake()
    {
        m_Position = AxialToCubeCoordinates(m_AxialCoordinates);
    }
    protected virtual void OnDestroy()
    {
        Unregister();
    }

    public void Register()
    {
        if (m_HexagonCollection != null)
        {
            m_HexagonCollection.Add(this);
        }
    }

    public void Unregister()
    {
        if (m_HexagonCollection != null)
        {
            m_HexagonCollection.Remove(this);
        }
    }

    public void RevertBorders()
    {
        for (int i = 0; i < 6; i++)
        {
            m_Borders[i] = m_StartingBorders.IsOn(i);
        }
    }

    public bool GetBorder(Border iBorder)
    {
        return m_Borders[(int) iBorder];
    }

    public void SetBorder(Border iBorder, bool bActive)
    {
        m_Borders[(int)iBorder] = bActive;
    }

    public bool AnyBordersActive()
    {
        for (int i = 0; i < m_Borders.Length; i++)
        {
            if (m_Borders[i])
                return true;
        }

        return false;
    }

    /// <summary>
    /// Cube neighbours differ by a total of 2: for example, (0,0,0) and (1,0,-1) give 1+0+1. A hex
    /// compared with itself gives 0 and is not adjacent.
    /// </summary>
    public bool IsAdjacent(PzHexagon hex)
    {
        int diffs = 0;
        for (int x = 0; x < 3; x++)
        {
            diffs += Mathf.Abs(Position[x] - hex.Position[x]);
        }
        return diffs == 2;
    }

    /// <summary>
    /// Indexed by Border, and each offset sums to zero. Entries i and i+3 are negations of each
    /// other, which GetOppositeBorder relies on.
    /// </summary>
    static readonly Vector3Int[] c_DirectionalCoordinates = new Vector3Int[6] {
        new Vector3Int(0, 1, -1),
        new Vector3Int(1, 0, -1),
        new Vector3Int(1, -1, 0),
        new Vector3Int(0, -1, 1),
        new Vector3Int(-1, 0, 1),
        new Vector3Int(-1, 1, 0),
    };

    public static Border GetOppositeBorder(Border iBorder)
    {
        // For example, FIFTH (4) gives 7 % 6 = 1, which is SECOND.
        return (Border)(((int)iBorder + 3) % 6);
    }

    public static Vector3Int DirectionalCoordinate(Border iBorder)
    {
        return c_DirectionalCoordinates[(int)iBorder];
    }

    public static Vector3Int AxialToCubeCoordinates(Vector2Int vAxial )
    {
        // Makes the components sum to zero; axial (2,-1) becomes (2,-1,-1).
        return new Vector3Int(vAxial.x, -vAxial.x - vAxial.y, vAxial.y);
    }

    public static bool BorderingHexesShareState(PzHexagon hexA, PzHexagon hexB, bool bState)
    {
        if (!hexA.IsAdjacent(hexB))
            return false;

        // Adjacency guarantees this difference is one of the six offsets, so the index is not -1.
        Vector3Int difference = hexB.Position - hexA.Position;
        int directionIndex = BorderByRelativeCoordinate( difference );

        return (hexA.GetBorder((Border)directionIndex) == bState && hexB.GetBorder(GetOppositeBorder((Border)directionIndex)) == bState);
    }

    /// <summary>
    /// Returns the Border index whose offset equals the argument, or -1 when the argument is not a
    /// unit offset.
    /// </summary>
    public static int BorderByRelativeCoordinate( Vector3Int vCubeCoordinate )
    {
        for (int i = 0; i < c_DirectionalCoordinates.Length; i++)
        { 
            if (c_DirectionalCoordinates[i] == vCubeCoordinate )
            {
                return i;
            }
        }

        return -1;
    }
}
