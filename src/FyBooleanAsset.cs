/*
 * Boolean variable asset whose setter and logic helpers all pass through SetValue, which forwards
 * to the base Set with true as its second argument.
 */
using System;
using UnityEngine;
using UnityEngine.Rendering;

[CreateAssetMenu(fileName = "NewBoolean", menuName = "Weldalia/Boolean", order = 1120)]
public class FyBooleanAsset : FyVariableAsset<bool>
{
    public void SetValue(bool bValue)
    {
        Set(bValue, true);
    }
    public bool GetValue()
    {
        return Get();
    }
    public void And(FyBooleanAsset hOther)
    {
        // Reads this asset's value from m_Value directly and the other asset's value through Get.
        SetValue(m_Value && hOther.Get());
    }
    public void Or(FyBooleanAsset hOther)
    {
        SetValue(m_Value || hOther.Get());
    }
    public void Not()
    {
        SetValue(!m_Value);
    }
    
    [ContextMenu("Regenerate GUID")]
    public new void RegenerateGUID()
    {
        base.RegenerateGUID();
    }

    public override void ResetVariable()
    {
        base.ResetVariable();
    }
}
