using Facebook.Unity;
using UnityEngine;
using Xunit;

public class J87_LicenceTests : GameTest
{
	[Fact]
	public void J87_LicenceRefused_InvalidFires_FacebookNotInitialised()
	{
		var go = new GameObject("Services");
		go.SetActive(false);
		var receiver = go.AddComponent<AndroidMessageReceiver>();
		var facebook = go.AddComponent<FacebookIntegration>();
		BootScene.Set(facebook, "androidMessageReceiver", receiver);
		int valid = 0, invalid = 0;
		receiver.OnValidLicence += () => valid++;
		receiver.OnInvalidLicence += () => invalid++;
		go.SetActive(true);

		EngineDriver.RunUntil(() => invalid > 0);
		EngineDriver.Step(0.02f);
		Assert.Equal(1, invalid);
		Assert.Equal(0, valid);
		Assert.False(FB.IsInitialized);
		Assert.Empty(FB.Calls);

		// Coming back to the foreground does not log an activation without the SDK.
		EngineDriver.ApplicationPause(true);
		EngineDriver.ApplicationPause(false);
		Assert.Empty(FB.Calls);

		// On iOS there is no licence check: the SDK starts as the services wake.
		Application.platform = RuntimePlatform.IPhonePlayer;
		new GameObject("iOS Services").AddComponent<FacebookIntegration>();
		Assert.True(FB.IsInitialized);
		Assert.Equal(new[] { "Init", "ActivateApp" }, FB.Calls);
	}
}
