using UnityEngine;

/// <summary>
/// Reports each triggered achievement to the platform's achievement service through Unity's Social
/// API: the Apple id on iOS, the Google id on Android, the Steam id elsewhere. It registers with
/// Achievement as the game starts.
/// </summary>
public static class AchievementReporter
{
	[RuntimeInitializeOnLoadMethod]
	static void Initialize()
	{
		// A later start in the same process registers once, not twice.
		Achievement.Deregister(Report);
		Achievement.Register(Report);
	}

	static void Report(AchievementTrigger trigger)
	{
		string id = Application.platform == RuntimePlatform.IPhonePlayer ? trigger.m_AppleID
			: Application.platform == RuntimePlatform.Android ? trigger.m_GoogleID : trigger.m_SteamID;
		Social.ReportProgress(id, 100.0, null);
	}
}
