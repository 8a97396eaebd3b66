/*
 * Integer variable asset with optional clamping or wrapping to m_MinMax, and arithmetic and
 * bitwise helpers that all route through SetValue, so the bound applies to each result.
 */
using System;
using UnityEngine;

[CreateAssetMenu(fileName = "NewInteger", menuName = "Weldalia/Integer", order = 1120)]
public class FyIntegerAsset : FyVariableAsset<int>
{
    [FyToggle]
    public bool m_Wrap = false;
    public Vector2Int m_MinMax = Vector2Int.zero;

    void OnValidate()
    {
        if (m_MinMax != Vector2Int.zero)
        {
            if (m_Wrap)
            {
                m_StartingValue = FyTypes.Wrap(m_StartingValue, m_MinMax.x, m_MinMax.y);
            }
            else
            {
                // Clamping takes the Max of the minimum and the Min of the maximum: with range (1,
                // 5), a starting value of 9 becomes 5.
                m_StartingValue = Math.Max(m_MinMax.x, Math.Min(m_MinMax.y, m_StartingValue));
            }
        }
    }

    public void SetValue(int nValue, bool bNotify = false, UnityEngine.Object hFromObject = null)
    {
        if (m_MinMax != Vector2Int.zero)
        {
            if (m_Wrap)
            {
                nValue = FyTypes.Wrap(nValue, m_MinMax.x, m_MinMax.y);
            }
            else
            {
                nValue = Math.Max(m_MinMax.x, Math.Min(m_MinMax.y, nValue));
            }
        }
        Set(nValue, true);
    }
    public int GetValue()
    {
        return Get();
    }
    public override void ResetVariable()
    {
        base.ResetVariable();
    }

    public void Add(int nIncrement)
    {
        SetValue(m_Value + nIncrement);
    }
    public void Subtract(int nDecrement)
    {
        SetValue(m_Value - nDecrement);
    }
    public void Multiply(int nScalar)
    {
        SetValue(m_Value * nScalar);
    }
    public void Divide(int nDivisor)
    {
        // A zero divisor throws DivideByZeroException here, before SetValue runs, and Modulo
        // behaves the same way.
        SetValue(m_Value / nDivisor);
    }
    public void Modulo(int nDivisor)
    {
        SetValue(m_Value % nDivisor);
    }

    public void And(int nFlags)
    {
        SetValue(m_Value & nFlags);
    }

    public void Or(int nFlags)
    {
        SetValue(m_Value | nFlags);
    }

    public void Xor(int nFlags)
    {
        SetValue(m_Value ^ nFlags);
    }

    public void Not()
    {
        SetValue(~m_Value);
    }

    public void ShiftL(int nBits)
    {
        // C# uses only the low five bits of an int shift count, so ShiftL(33) shifts by 1.
        SetValue(m_Value << nBits);
    }

    public void ShiftR(int nBits)
    {
        SetValue(m_Value >> nBits);
    }

    [ContextMenu("Regenerate GUID")]
    public new void RegenerateGUID()
    {
        base.RegenerateGUID();
    }
}
