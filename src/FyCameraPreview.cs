using UnityEngine;

/* This must be attached to camera that need previews before activation on scene.
 * It means that the camera that uses this script need to be deactivated at scene start, to avoid render problems. */
 [ExecuteInEditMode]
public class FyCameraPreview : MonoBehaviour
{
}
