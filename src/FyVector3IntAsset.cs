/*
 * Vector3Int variable asset; SetValue forwards to Set, so an equal vector raises no change
 * notification.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "NewVector3Int", menuName = "Example Studio/Vector3Int", order = 1120)]
public class FyVector3IntAsset : FyVariableAsset<Vector3Int>
{
    public void SetValue(Vector3Int vValue)
    {
        Set(vValue);
    }
    public override void ResetVariable()
    {
        base.ResetVariable();
    }
}
