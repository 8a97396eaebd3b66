/*
 * Places its transform on m_Path whenever the float asset changes, using the new value as the path
 * location and applying the configured facing. The subscription lasts from OnEnable until
 * OnDisable.
 */
using UnityEngine;

public class FyPathPositionFromVariable : MonoBehaviour
{
    public FyPath m_Path = null;
    public FyFloatAsset m_PathPositionAsset = null;
    public FyPath.Facing m_FacingMethod = FyPath.Facing.MOVEMENT;
    public FyComponent m_FacingObject = new FyComponent(typeof(Transform));

    private void OnEnable()
    {
        m_PathPositionAsset.Register(UpdatePosition);
    }

    private void OnDisable()
    {
        m_PathPositionAsset.Deregister(UpdatePosition);
    }

    private void UpdatePosition(object newValue, object oldValue, object hTriggeredBy)
    {
        float fPosition = (float)newValue;
        m_Path.AlignTransform(transform, fPosition, m_FacingMethod, m_FacingObject.Get<Transform>());
    }
}
