/*
 * Opens the iOS link when running on iPhone and the Android link on every other platform when the
 * button is clicked.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIOpenURL : MonoBehaviour
{
	public string m_URLIos;
	public string m_URLAndroid;
	void Start()
	{
		m_Button.onClick.AddListener( OpenURL );
	}

	void OpenURL()
	{
		Application.OpenURL( Application.platform == RuntimePlatform.IPhonePlayer ? m_URLIos : m_URLAndroid );
	}

	public Button m_Button;
}
