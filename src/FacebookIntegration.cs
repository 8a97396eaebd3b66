using UnityEngine;
using Facebook.Unity;

public class FacebookIntegration : MonoBehaviour
{
	#region Variables
	[SerializeField] private AndroidMessageReceiver	androidMessageReceiver = null;
	#endregion

	#region MonoBehaviour-Functions
	/// <summary>
	/// iOS starts the SDK at once; elsewhere init waits for the licence check event, and the
	/// receiver must be assigned or this throws.
	/// </summary>
	private void Awake()
	{
		if (Application.platform == RuntimePlatform.IPhonePlayer)
		{
			InitIOS();
			return;
		}
		androidMessageReceiver.OnValidLicence += InitAndroid;
	}
	#endregion

	#region Functions
	private void InitIOS()
	{
		if (!FB.IsInitialized)
		{
			FB.Init(InitCallback, OnHideUnity);
		}
		else
		{
			FB.ActivateApp();
		}
	}

	private void InitAndroid()
	{
		if (!FB.IsInitialized)
		{
			FB.Init(InitCallback, OnHideUnity);
		}
		else
		{
			FB.ActivateApp();
		}
	}

	private void InitCallback()
	{
		if (FB.IsInitialized)
		{
			FB.ActivateApp();
		}
		else
		{
			Debug.Log("Failed to Initialize the Facebook SDK");
		}
	}

	/// <summary>
	/// Freezes game time while the SDK covers the game and restores normal speed after.
	/// </summary>
	private void OnHideUnity(bool isGameShown)
	{
		Time.timeScale = isGameShown ? 1 : 0;
	}

	/// <summary>
	/// Logs app activation again on each resume, once the SDK is up.
	/// </summary>
	private void OnApplicationPause(bool pauseStatus)
	{
		if (!pauseStatus)
		{
			// Check the pause status to see if we are in the foreground
			// or background
			if (FB.IsInitialized)
			{
				FB.ActivateApp();
			}
		}
	}
	#endregion
}
