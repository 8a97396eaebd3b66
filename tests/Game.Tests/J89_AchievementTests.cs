/*
 * Checks that an achievement is reported with the ID for the current platform, at 100, once per
 * trigger. This holds even after the engine is reset and started twice. Android takes the Google
 * ID, iPhone the Apple ID, and Linux the Steam ID.
 */
using UnityEngine;
using Xunit;

public class J89_AchievementTests : GameTest
{
	[Fact]
	public void J89_AchievementTrigger_IsReportedOnceWithThePlatformsId()
	{
		// Two starts in one process: the reporter registers on each, and still reports once.
		EngineDriver.Step();
		EngineDriver.Reset();
		EngineDriver.Step();
		var trigger = new GameObject("Trophy").AddComponent<AchievementTrigger>();
		trigger.m_AppleID = "apple.trophy";
		trigger.m_GoogleID = "google.trophy";
		trigger.m_SteamID = "STEAM_TROPHY";

		Application.platform = RuntimePlatform.Android;
		((IFyInvoke)trigger).OnInvoke(null);
		Application.platform = RuntimePlatform.IPhonePlayer;
		trigger.Trigger();
		Application.platform = RuntimePlatform.LinuxPlayer;
		trigger.Trigger();

		Assert.Equal(new[] { ("google.trophy", 100.0), ("apple.trophy", 100.0), ("STEAM_TROPHY", 100.0) }, Social.reported);
	}
}
