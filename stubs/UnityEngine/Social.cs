// Stand-in for Unity's Social API (UnityEngine): the platform's achievement service is not reached; each
// reported achievement is recorded so a test can read it, and the callback is told it succeeded.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public static class Social
	{
		/// <summary>What was reported, in order: achievement id and progress.</summary>
		public static readonly List<(string id, double progress)> reported = new List<(string, double)>();

		public static void ReportProgress(string achievementID, double progress, Action<bool> callback)
		{
			reported.Add((achievementID, progress));
			callback?.Invoke(true);
		}
	}
}
