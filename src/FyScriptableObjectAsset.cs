/*
 * Variable asset holding a ScriptableObject reference, with SetValue and GetValue forwarding to
 * the base Set and Get.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "NewScriptableObject", menuName = "Example Studio/ScriptableObject", order = 1120)]
public class FyScriptableObjectAsset : FyVariableAsset<ScriptableObject>
{
    public void SetValue(ScriptableObject hValue)
    {
        Set(hValue);
    }
    public ScriptableObject GetValue()
    {
        return Get();
    }
}
