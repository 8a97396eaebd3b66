/*
 * Lets an implementer adjust a camera position and rotation in place through ref parameters.
 */
using UnityEngine;

public interface IFyCameraPreview
{
    void UpdateTransform(ref Vector3 vPosition, ref Quaternion qRotation);
}
