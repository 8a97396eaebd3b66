/*
 * Vector2 variable asset; SetValue forwards to Set, so an equal vector raises no change
 * notification.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "NewVector2", menuName = "Example Studio/Vector2", order = 1120)]
public class FyVector2Asset : FyVariableAsset<Vector2>
{
    public void SetValue(Vector2 vValue)
    {
        Set(vValue);
    }
    public override void ResetVariable()
    {
        base.ResetVariable();
    }
}
