/*
 * Runs a shared yes/no dialog. Each call clears the buttons' old listeners, wires the given
 * confirm and decline actions, and adds a hide call to both buttons so either choice closes the
 * window.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIConfirmationWindow : MonoBehaviour
{
	[SerializeField]
	GameObject m_RootWindow;
	[SerializeField]
	FyLocalizationRegistrar m_InfoText;
	[SerializeField]
	Button m_Confirm;
	[SerializeField]
	Button m_Decline;

	public void ShowConfirmation( FyStringKeyValueAsset infoKey, UnityEngine.Events.UnityAction onConfirm, UnityEngine.Events.UnityAction onDecline )
	{
		m_RootWindow.SetActive( true );
		m_Confirm.onClick.RemoveAllListeners();
		m_Decline.onClick.RemoveAllListeners();

		if( onConfirm != null )
			m_Confirm.onClick.AddListener( onConfirm );

		if( onDecline != null )
			m_Decline.onClick.AddListener( onDecline );

		// The hide call is added after the caller's actions, so those actions run before the
		// window is hidden.
		m_Confirm.onClick.AddListener( HideConfirmation );
		m_Decline.onClick.AddListener( HideConfirmation );

		if (m_InfoText != null)
		{
			m_InfoText.SetLocalizationKey(infoKey);
		}		
	}

	public void HideConfirmation()
	{
		m_Confirm.onClick.RemoveAllListeners();
		m_Decline.onClick.RemoveAllListeners();
		m_RootWindow.SetActive( false );
	}
}
