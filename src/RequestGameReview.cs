/*
 * Logs, then calls NativeReviewRequest.RequestReview, either directly or when invoked.
 */
using UnityEngine;

public class RequestGameReview : MonoBehaviour, IFyInvoke
{
    public void Request()
    {
        Debug.Log("Request app review.");

        NativeReviewRequest.RequestReview();
    }

	public void OnInvoke( Component hFrom )
	{
		Request();
	}
}
