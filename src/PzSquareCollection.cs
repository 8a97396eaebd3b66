using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Keeps an unordered set of squares. Get scans it for the first square at a position and returns
/// null when none is there, and neighbour queries look up offset positions in the chosen search
/// mode.
/// </summary>
public class PzSquareCollection : MonoBehaviour, IEnumerable
{
    public enum NeighborSearchMode
    { 
        HORIZONTAL_VERTICAL,
        DIAGONAL_ONLY,
        BOTH,
    };

    private HashSet<PzSquare> m_Squares = new HashSet<PzSquare>();

    public int Count
    {
        get { return m_Squares.Count; }
    }

    public PzSquare Get(Vector2Int vPosition)
    {
        foreach (PzSquare square in m_Squares)
        {
            if (square.Position == vPosition)
            {
                return square;
            }
        }

        return null;
    }

    public PzSquare GetNeighbor(PzSquare square, PzSquare.Direction iDirection)
    {
        return Get(PzSquare.PositionByDirection(square.Position, iDirection));
    }

    public void GetNeighbors(PzSquare square, NeighborSearchMode mode, ref PzSquare[] neighbors)
    {
        // HORIZONTAL_VERTICAL fills indices 0, 2, 4 and 6, DIAGONAL_ONLY fills 1, 3, 5 and 7, and
        // BOTH fills 0 to 7. The array needs eight slots, and slots that are not visited keep
        // their old values.
        int nStart = mode == NeighborSearchMode.DIAGONAL_ONLY ? 1 : 0;
        int nIncrements = mode == NeighborSearchMode.BOTH ? 1 : 2;

        for (int i = nStart; i < 8; i += nIncrements)
        {
            neighbors[i] = GetNeighbor(square, (PzSquare.Direction)i);
        }
    }

    public bool Contains(PzSquare square)
    {
        return m_Squares.Contains(square);
    }


    public void Clear()
    {
        m_Squares.Clear();
    }

    public void Add(PzSquare square)
    {
        m_Squares.Add(square);
    }

    public void Remove(PzSquare square)
    {
        m_Squares.Remove(square);
    }

    /// <summary>
    /// Non-generic, so foreach yields objects that callers cast to PzSquare.
    /// </summary>
    public IEnumerator GetEnumerator()
    {
        return m_Squares.GetEnumerator() as IEnumerator;
    }
}
