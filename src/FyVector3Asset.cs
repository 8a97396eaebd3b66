/*
 * Vector3 variable asset; SetValue forwards to Set, so an equal vector raises no change
 * notification.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "NewVector3", menuName = "Example Studio/Vector3", order = 1120)]
public class FyVector3Asset : FyVariableAsset<Vector3>
{
    public void SetValue(Vector3 vValue)
    {
        Set(vValue);
    }
    public override void ResetVariable()
    {
        base.ResetVariable();
    }
}
