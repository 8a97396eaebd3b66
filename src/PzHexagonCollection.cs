/*
 * Keeps an unordered set of hexagons, where adding a duplicate has no effect. Get scans the set
 * for the first hex whose cube position matches and returns null when none does. Neighbour queries
 * add a border's offset to a hex's position and look that position up.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;

public class PzHexagonCollection : MonoBehaviour, IEnumerable
{
    private HashSet<PzHexagon> m_Hexes = new HashSet<PzHexagon>();

    public int Count
    {
        get { return m_Hexes.Count; }
    }

    public PzHexagon Get( Vector3Int vPosition )
    { 
        foreach (PzHexagon hex in m_Hexes)
        {
            if ( hex.Position == vPosition)
            {
                return hex;
            }
        }

        return null;
    }

    public PzHexagon GetNeighbor(PzHexagon hex, PzHexagon.Border iBorder)
    {
        return Get(hex.Position + PzHexagon.DirectionalCoordinate(iBorder));
    }


    /// <summary>
    /// neighbors needs at least six slots, indexed by Border; missing neighbours are stored as
    /// null.
    /// </summary>
    public void GetNeighbors(PzHexagon hex, ref PzHexagon[] neighbors )
    {
        for (int i = 0; i < 6; i++)
        {
            neighbors[i] = GetNeighbor(hex, (PzHexagon.Border)i);
        }
    }

    public void Add( PzHexagon hex )
    {
        m_Hexes.Add(hex);
    }

    public void Remove( PzHexagon hex )
    {
        m_Hexes.Remove(hex);
    }


    /// <summary>
    /// Non-generic, so foreach yields objects that callers cast to PzHexagon.
    /// </summary>
    public IEnumerator GetEnumerator()
    {
        return m_Hexes.GetEnumerator() as IEnumerator;
    }
}
