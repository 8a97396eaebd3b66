/*
 * Float variable asset that can bound its value to m_MinMax by clamping or wrapping, with
 * arithmetic helpers that all route through SetValue, so the bound applies to their results.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "NewFloat", menuName = "Weldalia/Float", order = 1120)]
public class FyFloatAsset : FyVariableAsset<float>
{
    [FyToggle]
    public bool m_Wrap = false;
    public Vector2 m_MinMax = Vector2.zero;

    void OnValidate()
    {
        // A zero range means unbounded; when edited in the inspector, the starting value is
        // bounded the same way.
        if (m_MinMax != Vector2Int.zero)
        {
            if (m_Wrap)
            {
                m_StartingValue = FyTypes.Wrap(m_StartingValue, m_MinMax.x, m_MinMax.y);
            }
            else
            {
                m_StartingValue = Mathf.Clamp(m_StartingValue, m_MinMax.x, m_MinMax.y);
            }
        }
    }

    public void SetValue(float fValue)
    {
        if (m_MinMax != Vector2.zero)
        {
            if (m_Wrap)
            {
                fValue = FyTypes.Wrap(fValue, m_MinMax.x, m_MinMax.y);
            }
            else
            {
                // For example, with range (0, 10), setting 12 stores 10 and setting -3 stores 0.
                fValue = Mathf.Clamp(fValue, m_MinMax.x, m_MinMax.y);
            }
        }
        Set(fValue, true);
    }
    public float GetValue()
    {
        return Get();
    }

    public override void ResetVariable()
    {
        base.ResetVariable();
    }

    public void Add(float fIncrement)
    {
        SetValue(m_Value + fIncrement);
    }
    public void Subtract(float fDecrement)
    {
        SetValue(m_Value - fDecrement);
    }
    public void Multiply(float fScalar)
    {
        SetValue(m_Value * fScalar);
    }
    public void Divide(float fDivisor)
    {
        SetValue(m_Value / fDivisor);
    }
    public void Modulo(float fDivisor)
    {
        SetValue(m_Value % fDivisor);
    }
}
