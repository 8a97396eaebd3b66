/*
 * A square grid cell with a 2D position and eight compass directions, ordered clockwise from
 * north. It can register with its collection on Awake and always unregisters on destroy, and
 * static helpers give direction offsets and opposites.
 */
using System.Collections.Generic;
using UnityEngine;

public class PzSquare : MonoBehaviour
{
    public enum Direction
    {
        NORTH,
        NORTHEAST,
        EAST,
        SOUTHEAST,
        SOUTH,
        SOUTHWEST,
        WEST,
        NORTHWEST
    };

    /// <summary>
    /// Indexed by Direction: even indices are orthogonal, odd indices diagonal, and i and i+4 point
    /// opposite ways.
    /// </summary>
    private static readonly Vector2Int[] c_Directions = new Vector2Int[8] {
        new Vector2Int(0, 1),
        new Vector2Int(1, 1),
        new Vector2Int(1, 0),
        new Vector2Int(1, -1),
        new Vector2Int(0, -1),
        new Vector2Int(-1, -1),
        new Vector2Int(-1, 0),
        new Vector2Int(-1, 1)
    };

    [SerializeField]
    private PzSquareCollection m_Collection;

    [FyToggle]
    public bool m_RegisterOnAwake = true;

    [SerializeField]
    private Vector2Int m_Position = Vector2Int.zero;
    public Vector2Int Position
    {
        get { return m_Position; }
        set { m_Position = value; }
    }

    protected virtual void Awake()
    {
        if (m_RegisterOnAwake)
        {
            Register();
        }
    }
    public bool IsNeighbor( PzSquare square, bool bIncludeDiagonal = false )
    {
        // A step of 2 visits only N, E, S and W, while a step of 1 visits all eight. For example,
        // (0,0) and (1,1) are neighbours only when diagonals are included.
        for( int i = 0; i < c_Directions.Length; i += bIncludeDiagonal ? 1 : 2 )
        {
            if (Position + c_Directions[i] == square.Position)
            { 
                return true;
            }
        }

        return false;
    }

    protected virtual void OnDestroy()
    {
        Unregister();
    }

    public void Register()
    {
        // Unity's bool conversion also treats a destroyed collection as absent.
        if (m_Collection)
        {
            m_Collection.Add(this);
        }
    }

    public void Unregister()
    {
        if (m_Collection)
        {
            m_Collection.Remove(this);
        }
    }

    public static Direction OppositeDirection(Direction inputDirection)
    {
        // For example, EAST (2) gives 6, which is WEST.
        return (Direction)(((int)inputDirection +4) % 8);
    }

    public static Vector2Int PositionByDirection( Vector2Int vFrom, Direction iDirection)
    {
        return vFrom + OffsetByDirection(iDirection);
    }

    public static Vector2Int OffsetByDirection( Direction iDirection)
    {
        return c_Directions[ (int)iDirection];
    }
}
