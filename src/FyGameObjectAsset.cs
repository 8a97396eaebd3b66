/*
 * Variable asset holding a GameObject, with SetValue forwarding to the base Set with true as its
 * second argument.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "NewGameObject", menuName = "Weldalia/GameObject", order = 1120)]
public class FyGameObjectAsset : FyVariableAsset<GameObject>
{
    public void SetValue(GameObject hValue)
    {
        Set(hValue, true);
    }
    public GameObject GetValue()
    {
        return Get();
    }
}
