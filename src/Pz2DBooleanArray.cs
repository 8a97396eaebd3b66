/*
 * Holds a width-by-height grid of booleans in a BitArray. The BitArray is built lazily from
 * m_InitialValues on the first call to any public method, and later changes live only in it, not
 * in the serialized values.
 */
using System.Collections;
using UnityEngine;

[CreateAssetMenu(fileName = "2DBooleanArray", menuName = "Weldalia/Pz Framework/2DBooleanArray", order = 1020)]
public class Pz2DBooleanArray : ScriptableObject
{
    public Vector2Int m_ArrayDimensions;
    public bool[] m_InitialValues;
    private BitArray m_BitArray;

    public bool GetPoint(int x, int y)
    {
        EnsureBitArrayNotNull();
        int bitIndex = GetBitIndex(x, y);
        return m_BitArray.Get(bitIndex);
    }

    public void SetPoint(int x, int y, bool bValue)
    {
        EnsureBitArrayNotNull();
        int bitIndex = GetBitIndex(x, y);
        m_BitArray.Set(bitIndex, bValue);
    }

    public void TogglePoint(int x, int y)
    {
        EnsureBitArrayNotNull();
        int bitIndex = GetBitIndex(x, y);
        m_BitArray.Set(bitIndex, !m_BitArray.Get(bitIndex));
    }

    public bool Compare(Pz2DBooleanArray compare)
    {
        EnsureBitArrayNotNull();
        compare.EnsureBitArrayNotNull();
        // Only the total bit count is compared, so a 2x3 grid and a 3x2 grid holding the same bits
        // count as equal.
        if(this.m_BitArray.Count != compare.m_BitArray.Count)
        {
            return false;
        }
        for (int i = 0; i < m_BitArray.Count; ++i)
        {
            if (m_BitArray.Get(i) != compare.m_BitArray.Get(i)) return false;
        }
        return true;
    }

    public void Randomize()
    {
        EnsureBitArrayNotNull();
        for(int i = 0; i < m_BitArray.Count; ++i)
        {
            // The upper bound is exclusive, so each bit becomes 0 or 1 with equal odds.
            var rnd = Random.Range(0, 2);
            m_BitArray.Set(i, rnd == 0 ? false : true);
        }
    }

    public void FlipAll()
    {
        EnsureBitArrayNotNull();
        m_BitArray = m_BitArray.Not();
    }

    private void EnsureBitArrayNotNull()
    {
        if(m_BitArray == null)
        {
            m_BitArray = new BitArray(m_ArrayDimensions.x * m_ArrayDimensions.y);
            for (int i = 0; i < m_BitArray.Count; ++i)
            {
                // m_InitialValues must hold at least x*y entries, read in row-major order.
                m_BitArray.Set(i, m_InitialValues[i]);
            }
        }
    }

    private int GetBitIndex(int x, int y)
    {
        // Row-major: in a 4x3 grid, point (1,2) maps to 2*4+1 = 9. x must stay below the width, or
        // it addresses the next row.
        return y * m_ArrayDimensions.x + x;
    }
}
