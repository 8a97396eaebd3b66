/*
 * Displays an overlay while a collectible plays. The collectible system's shown event opens the
 * canvas, sets the localized name and a two-digit index, and runs a bar that fills over the play
 * duration. The overlay closes either when the playing collectible reports that playback ended or
 * when the media-stopped event asset fires. Both paths share one handler, which unhooks the
 * collectible and stops the bar.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class UICollectibleOverlay : MonoBehaviour, IFyEventListener
{
	[SerializeField]
	PzCollectibleSystemAsset m_CollectibleSystem;
	[SerializeField]
	Image m_DurationBarFill;
	[SerializeField]
	FyLocalizationRegistrar m_LevelName;
	[SerializeField]
	Text m_IndexText;
	[SerializeField]
	Canvas m_Canvas;
	[SerializeField]
	FyEventAsset m_OnMediaStopped;

	Collectible m_CurrentCollectible;
	Coroutine m_DurationRoutine;
	WaitForEndOfFrame m_Wait = new WaitForEndOfFrame();

	////////////////////////////////////////////////////////////////////////////////////////////

	void OnEnable()
	{
		m_CollectibleSystem.OnCollectibleShown += OnCollectiblePlayed;
		m_OnMediaStopped.Register( this );
	}

	void OnDisable()
	{
		m_CollectibleSystem.OnCollectibleShown -= OnCollectiblePlayed;
		m_OnMediaStopped.Deregister( this );
	}
	
	void OnCollectiblePlayed( Collectible collectible, FyStringKeyValueAsset collectibleName, int index, float duration )
	{
		index++;
		m_CurrentCollectible = collectible;
		collectible.m_OnPlayBackEnded += OnMediaStopped;

		m_Canvas.gameObject.SetActive( true );
		m_DurationRoutine =StartCoroutine( DurationBar( duration ) );
		m_LevelName.SetLocalizationKey( collectibleName );
		// Single digits are padded: an incoming index of 0 becomes 1 and shows as "01", while 11
		// becomes 12 and shows as "12".
		m_IndexText.text = index < 10 ? "0" + index : index.ToString();
	}

	void OnMediaStopped()
	{
		// The null check lets both close paths run this without failing when nothing is playing.
		if( m_CurrentCollectible != null )
		{
			m_CurrentCollectible.m_OnPlayBackEnded -= OnMediaStopped;
			m_CurrentCollectible = null;
		}
		if( m_DurationRoutine != null )
			StopCoroutine( m_DurationRoutine );

		m_Canvas.gameObject.SetActive( false );
	}

	IEnumerator DurationBar( float duration )
	{
		float fElapsed = 0.0f;
		while( fElapsed < duration )
		{
			fElapsed += Time.deltaTime;
			m_DurationBarFill.fillAmount = Mathf.Clamp01( fElapsed / duration );
			yield return m_Wait;
		}
	}

	//	[ IFyEventListener ]
	public void OnEvent(FyEventAsset hAsset, Component hTriggeredBy)
	{
		OnMediaStopped();
	}
	//	[/ IFyEventListener ]

}
