/*
 * A MonoBehaviour offering a parameterless ShowReviewDialog method for other components to call.
 */
using UnityEngine;

public class FyPlatformInterface : MonoBehaviour
{
    public void ShowReviewDialog()
    {
    }
}
