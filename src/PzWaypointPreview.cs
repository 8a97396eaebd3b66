/*
 * Supplies a waypoint preview's camera pose: that of its first PzWaypointCameraParameters child if
 * there is one, else its own transform.
 */
using UnityEngine;

public class PzWaypointPreview : FyCameraPreview, IFyCameraPreview {
    public void UpdateTransform(ref Vector3 vPosition, ref Quaternion qRotation) {
        PzWaypointCameraParameters cameraParameters = GetComponentInChildren<PzWaypointCameraParameters>();

        if(cameraParameters != null) {
            vPosition = cameraParameters.transform.position;
            qRotation = cameraParameters.transform.rotation;
        } else {
            vPosition = transform.position;
            qRotation = transform.rotation;
        }
    }
}
