/*
 * Vector2Int variable asset; SetValue forwards to Set, so an equal vector raises no change
 * notification.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "NewVector2Int", menuName = "Example Studio/Vector2Int", order = 1120)]
public class FyVector2IntAsset : FyVariableAsset<Vector2Int>
{
    public void SetValue(Vector2Int vValue)
    {
        Set(vValue);
    }
    public override void ResetVariable()
    {
        base.ResetVariable();
    }
}
