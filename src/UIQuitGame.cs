/*
 * Asks for confirmation before quitting, from its button or through the invoke interface. The
 * pending flag blocks repeat prompts until the player declines; confirming calls Application.Quit.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIQuitGame : MonoBehaviour, IFyInvoke
{	public Button m_QuitButton;
	public UIConfirmationWindow m_ConfirmationWindow;
	public FyStringKeyValueAsset m_QuitMessage;
	bool m_PendingQuit;

	void Awake()
	{
		m_QuitButton.onClick.AddListener( PromptQuit );
	}

	void PromptQuit()
	{
		if( m_PendingQuit )
			return;

		m_PendingQuit = true;
		m_ConfirmationWindow.ShowConfirmation( m_QuitMessage, QuitGame, OnDecline );
	}

	void OnDecline()
	{
		m_PendingQuit = false;
	}

	void QuitGame()
	{
		Application.Quit();
	}

	//	[ IFyInvoke ]
	public void OnInvoke( Component hFrom )
	{
		PromptQuit();
	}
	//	[/ IFyInvoke ]
}
