/*
 * Variable asset holding a Component, with SetValue forwarding to the base Set with true as its
 * second argument.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "NewComponent", menuName = "Weldalia/Component", order = 1120)]
public class FyComponentAsset : FyVariableAsset<Component>
{
    public void SetValue(Component hValue)
    {
        Set(hValue, true);
    }
    public Component GetValue()
    {
        return Get();
    }
}
