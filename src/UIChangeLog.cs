/*
 * Shows a change log canvas group once per change log version, using a float in PlayerPrefs to
 * remember the last version shown. When the stored value is below the current version, the group
 * becomes interactive and fades in after a one second delay. Dismissing stops the fade and hides
 * the group at once.
 */
using System.Collections;
using UnityEngine;

public class UIChangeLog : MonoBehaviour
{
	public float m_CurrentChangeLogVersion;

	const string c_ShownLogVersion = "Shown-ChangeLog-Version";
	private Coroutine m_Coroutine;
	public CanvasGroup m_ChangeLogGroup;
	
	public void ShowForCurrentVersion()
	{
		// A missing key reads as 0, so on first run any positive version shows the log.
		float fVersionLog = PlayerPrefs.GetFloat( c_ShownLogVersion, 0.0f );

		if( fVersionLog < m_CurrentChangeLogVersion )
		{
			ShowChangeLog();
		}
	}

	void ShowChangeLog()
	{
		//	Save "Has Change Log Been shown" state
		PlayerPrefs.SetFloat( c_ShownLogVersion, m_CurrentChangeLogVersion );

		//	Show change log
		m_Coroutine = StartCoroutine( FadeInCanvasGroup( m_ChangeLogGroup ) );
		m_ChangeLogGroup.interactable = true;
		m_ChangeLogGroup.blocksRaycasts = true;
	}

	public void DismissChangeLog()
	{
		if( m_Coroutine != null )
			StopCoroutine( m_Coroutine );

		m_ChangeLogGroup.alpha = 0.0f;
		m_ChangeLogGroup.interactable = false;
		m_ChangeLogGroup.blocksRaycasts = false;
	}

	IEnumerator FadeInCanvasGroup( CanvasGroup group )
	{
		yield return new WaitForSeconds(1);

		float fT = 0.0f;
		while( fT < 1.0f )
		{
			fT += Time.deltaTime / 1;
			fT = Mathf.Clamp01( fT );
			group.alpha = fT;
			
			yield return null;
		}	
	}
}
