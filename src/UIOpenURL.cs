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
		// Always opens the Android link on every platform; m_URLIos is not read.
		Application.OpenURL( m_URLAndroid );
	}

	public Button m_Button;
}
