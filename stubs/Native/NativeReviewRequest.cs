// Stand-in for the native app-store review request plug-in (NativeReviewRequest): no store; each request
// is recorded so a test can see it was made.
using UnityEngine;

public static class NativeReviewRequest
{
	/// <summary>How many times the game asked the store for a review since the process started.</summary>
	public static int RequestCount { get; private set; }
	/// <summary>Time.time of the last request, -1 before any.</summary>
	public static float LastRequestTime { get; private set; } = -1f;

	public static void RequestReview()
	{
		RequestCount++;
		LastRequestTime = Time.time;
	}
}
