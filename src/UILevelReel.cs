/*
 * Builds a horizontal reel of level cards, one per level definition plus an optional trailing
 * append frame, and lets the player scroll it by free panning or by stepping left and right. While
 * the paused flag is set, LateUpdate derives the pan velocity, scales each card by its distance
 * and tracks the nearest card, ticking a sound on each change. Pan start and end events hide and
 * then restore the play, restart and append buttons. Refresh needs the cards that Awake builds,
 * and it centres the loaded level.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UILevelReel : MonoBehaviour, IFyEventListener
{
	public PzLevelSystemAsset m_LevelSystem;
	public PzCollectibleSystemAsset m_CollectiblesSystem;
	public PzLevelDefinitionAsset[] m_Levels;
	public GameObject m_LevelFramePrefab;
	public RectTransform m_Root;
	public float m_Spacing;
	public float m_FurthestDistance = 640.0f;
	public AnimationCurve m_SizeFalloff;
	public FyFloatAsset m_VelocityAsset;
	public FyAudioPlayer m_NotchTickSound;
	public FyVector2Asset m_CurrentPosition;
	public FyInteractionPan m_PanInteraction;
	public FyInteractionPress m_PanLeft;
	public FyInteractionPress m_PanRight;
	public float m_PanTime;
	public AnimationCurve m_PanTransitionCurve;
	public FyEventAsset m_PanStartEvent;
	public FyEventAsset m_PanEndEvent;
	public Button m_PlayButton;
	public Button m_RestartButton;
	public UIConfirmationWindow m_ConfirmationWindow;
	public FyStringKeyValueAsset m_RestartConfirmText;
	public GameObject m_AppendFramePrefab;
	public GameObject[] m_AppendFrameButtons;

	public FyStringKeyValueAsset m_StatusProgress;
	public FyStringKeyValueAsset m_StatusPlaying;
	public FyStringKeyValueAsset m_StatusCompleted;
	public FyBooleanAsset m_PausedState;

	/// <summary>
	/// Card components exist for levels only; the transform array may hold one extra slot for the
	/// append frame.
	/// </summary>
	UILevelFrame[] m_LevelFrames;
	RectTransform[] m_LevelTransforms;
	/// <summary>
	/// Index of the nearest card; it equals the level count when the append frame is selected.
	/// </summary>
	int m_CurrentReelIndex = 0;
	float m_TotalSpacing;
	Vector2 m_PreviousRootPosition;
	float m_InternalPanVelocity;
	Coroutine m_ScrollRoutine;
	/// <summary>
	/// Set while a stepped scroll runs, so pan-end events during it are ignored.
	/// </summary>
	bool m_ManualPanning;

	public void Awake()
	{
		GenerateLevelReel();
		m_PanStartEvent.Register( this );
		m_PanEndEvent.Register( this );
		m_PlayButton.onClick.AddListener(OnPlay);
		m_RestartButton.onClick.AddListener(OnRestartPressed);
	}

	void OnDestroy()
	{
		m_PanStartEvent.Deregister( this );
		m_PanEndEvent.Deregister( this );
	}

	void OnPlay()
	{
		m_PausedState.SetValue( false );
		m_LevelSystem.LoadDefinition( m_Levels[m_CurrentReelIndex], true );
	}

	void OnRestart()
	{
		m_PausedState.SetValue( false );
		m_LevelSystem.ForceReload( m_Levels[m_CurrentReelIndex] );
	}

	void OnRestartPressed()
	{
		// Restart goes through the shared confirmation window; declining only closes it.
		m_ConfirmationWindow.ShowConfirmation( m_RestartConfirmText, OnRestart, null );
	}

	public void LateUpdate()
	{
		if( m_PausedState.Get() )
		{
			// Velocity is the per-frame change in the root's x, smoothed toward each new sample by
			// ten times the frame time. At 60 fps each frame moves about a sixth of the way.
			m_InternalPanVelocity = Mathf.Lerp( m_InternalPanVelocity, m_Root.anchoredPosition.x - m_PreviousRootPosition.x, Time.deltaTime * 10.0f );
			m_VelocityAsset.Set( m_InternalPanVelocity, true, null );
			m_PreviousRootPosition = m_Root.anchoredPosition;

			foreach( RectTransform trans in m_LevelTransforms )
			{
				// Root x plus card x places the card in the parent's space. At the default
				// furthest distance of 640, an offset of 320 gives a ratio of 0.5 and anything
				// past 640 gives 1.
				float distanceRatio = Mathf.Lerp( 0.0f, 1.0f, Mathf.Abs( m_Root.anchoredPosition.x + trans.anchoredPosition.x ) / m_FurthestDistance );
				float size = m_SizeFalloff.Evaluate( distanceRatio );

				trans.localScale = Vector3.one * size;
			}

			// Rounds to the nearest card: with a total spacing of 400, a root x of -620 gives 1.55
			// and selects index 2.
			int index = Mathf.RoundToInt( -m_Root.anchoredPosition.x / m_TotalSpacing );
			if( index != m_CurrentReelIndex )
			{
				m_CurrentReelIndex = index;
				if( m_NotchTickSound != null)
					m_NotchTickSound.Play();
			}
		}
	}

	void OnPanStarted()
	{
		m_PlayButton.transform.gameObject.SetActive(false);
		m_RestartButton.transform.gameObject.SetActive(false);

		m_PanLeft.enabled = false;
		m_PanRight.enabled = false;

		foreach(GameObject buttonObject in m_AppendFrameButtons)
		{
			buttonObject.SetActive(false);
		}
	}

	void OnPanEnded()
	{
		// A stepped scroll calls this itself when done, and nothing here runs while the paused
		// flag is off.
		if( m_ManualPanning || !m_PausedState.Get())
			return;

		m_CurrentReelIndex = Mathf.RoundToInt( -m_Root.anchoredPosition.x / m_TotalSpacing );

		m_PanLeft.enabled = true;
		m_PanRight.enabled = true;
		m_PanInteraction.enabled = true;

		// The bounds check comes first, so the append index never reads past the level array.
		bool currently_playing_this_level = m_CurrentReelIndex < m_Levels.Length && System.Object.ReferenceEquals( m_Levels[m_CurrentReelIndex], m_LevelSystem.m_CurrentLevelDefinition.Get() as PzLevelDefinitionAsset );
		if(m_CurrentReelIndex < m_Levels.Length)
		{
			// Restart shows for the loaded level or for one with saved progress; play shows for
			// any level except the loaded one.
			m_RestartButton.gameObject.SetActive(currently_playing_this_level || m_Levels[m_CurrentReelIndex].GetHasProgress());
			m_PlayButton.transform.gameObject.SetActive(!currently_playing_this_level);
		}
		else
		{
			foreach(GameObject buttonObject in m_AppendFrameButtons)
			{
				buttonObject.SetActive(true);
			}
		}
	}

	void GenerateLevelReel()
	{
		float fFrameSize = m_LevelFramePrefab.GetComponent<RectTransform>().rect.width;
		m_TotalSpacing = m_Spacing + fFrameSize;

		// The notch count equals the index of the last card: 5 levels give 5 with an append frame
		// and 4 without one.
		m_PanInteraction.m_AxisNotchCount.x = m_Levels.Length - (m_AppendFramePrefab ? 0 : 1);
		// The endcap is the root x that centres that last card, for example -4 × (300 + 100) =
		// -1600 for a 300 wide frame, 100 spacing and 4 as the last index.
		m_PanInteraction.m_AxisEndcaps.x = -(m_Levels.Length- (m_AppendFramePrefab ? 0 : 1)) * (fFrameSize + m_Spacing);
		m_LevelFrames = new UILevelFrame[m_Levels.Length];
		m_LevelTransforms = new RectTransform[m_Levels.Length + (m_AppendFramePrefab ? 1 : 0)];
		for( int i = 0; i < m_Levels.Length; ++i )
		{
			m_LevelFrames[i] = GameObject.Instantiate( m_LevelFramePrefab, m_Root ).GetComponent<UILevelFrame>();
			m_LevelTransforms[i] = m_LevelFrames[i].GetComponent<RectTransform>();
			// Card i sits at i times the total spacing, which matches the root x of -i times the
			// total spacing that centres it.
			m_LevelTransforms[i].anchoredPosition = new Vector2( i * m_Spacing + ( fFrameSize * i ), 0.0f );
		}

		if(m_AppendFramePrefab != null)
		{
			m_LevelTransforms[m_Levels.Length] = GameObject.Instantiate( m_AppendFramePrefab, m_Root ).GetComponent<RectTransform>();
			m_LevelTransforms[m_Levels.Length].anchoredPosition = new Vector2( (m_Levels.Length) * m_Spacing + ( fFrameSize * m_Levels.Length ), 0.0f );
		}
	}

	public void Refresh()
	{
		for( int i = 0; i < m_Levels.Length; ++i )
		{
			FyStringKeyValueAsset status = null;
			if( System.Object.ReferenceEquals( m_Levels[i], m_LevelSystem.m_CurrentLevelDefinition.Get() as PzLevelDefinitionAsset ) )
			{
				Vector2 pos = new Vector2( -m_TotalSpacing * i, m_Root.anchoredPosition.y );
				m_PanInteraction.m_CurrentValue.Set( pos, true, null );
				m_Root.anchoredPosition = pos;
				status = m_StatusPlaying;
			}
			else if( m_Levels[i].GetHasProgress() )
			{
				status = m_StatusProgress;
			}
			else if( m_Levels[i].GetCompleted() )
			{
				status = m_StatusCompleted;
			}

			bool bLevelLocked = false;
			// Collectible counts come from segment i - 1, so card 0 shows 0/0, which hides its
			// counter.
			m_LevelFrames[i].SetLook( i.ToString(), m_Levels[i].m_DisplayName, status, m_Levels[i].m_LevelSelectImage, m_Levels[i].GetCompleted(), bLevelLocked,  i > 0 ? m_CollectiblesSystem.GetCollectedCount( i - 1 ) : 0, i > 0 ? m_CollectiblesSystem.Segments[i - 1].m_Collectibles.Length : 0 );
		}
		m_InternalPanVelocity = 0.0f;
		m_PreviousRootPosition = m_Root.anchoredPosition;

		//	initially hide all the append buttons, and pretend they just got hit
		foreach(GameObject buttonObject in m_AppendFrameButtons)
		{
			buttonObject.SetActive(false);
		}
		OnPanEnded();
	}

	public void OnEvent( FyEventAsset hAsset, Component hTriggeredBy )
	{
		if( object.ReferenceEquals( m_PanStartEvent, hAsset ) )
		{
			OnPanStarted();
		}
		else if( object.ReferenceEquals( m_PanEndEvent, hAsset ) )
		{
			OnPanEnded();
		}
	}

	public void DoPanDirection(bool bForward)
	{
		// A new step stops any running scroll and then steps from the index that scroll has
		// already set.
		if( m_ScrollRoutine != null )
			StopCoroutine( m_ScrollRoutine );

		m_ScrollRoutine = StartCoroutine( DoScroll(bForward) );
	}

	IEnumerator DoScroll(bool bForward)
	{
		int iPre = m_CurrentReelIndex;
		if( bForward )
			++m_CurrentReelIndex;
		else
			--m_CurrentReelIndex;

		// At either end the clamp leaves the index unchanged, so the step does nothing.
		m_CurrentReelIndex = Mathf.Clamp(m_CurrentReelIndex, 0, m_Levels.Length - (m_AppendFramePrefab ? 0 : 1));

		if(iPre == m_CurrentReelIndex)
			yield break;
				
		m_ManualPanning = true;
		Vector2 vNewPos = new Vector2( -m_TotalSpacing * m_CurrentReelIndex, m_Root.anchoredPosition.y );
		m_PanInteraction.enabled = false;
		OnPanStarted();

		Vector2 vStart = m_Root.anchoredPosition;
		Vector2 vCurrentPos = m_Root.anchoredPosition;

		float fElapsed = 0.0f;
		while( fElapsed < m_PanTime )
		{
			vCurrentPos.x = Mathf.Lerp( vStart.x, vNewPos.x, m_PanTransitionCurve.Evaluate( fElapsed / m_PanTime ) );
			m_CurrentPosition.Set( vCurrentPos, true, null );
			m_Root.anchoredPosition = vCurrentPos;
			fElapsed += Time.deltaTime;

			yield return null;
		}
		// The scroll ends at its target, and the pan interaction is kept in line with it.
		vCurrentPos.x = vNewPos.x;
		m_CurrentPosition.Set( vCurrentPos, true, null );
		m_Root.anchoredPosition = vCurrentPos;
		m_PanInteraction.ForceReset( vCurrentPos );

		m_ManualPanning = false;
		m_ScrollRoutine = null;
		// This runs only after the flag is cleared, because OnPanEnded returns early while the
		// flag is set.
		OnPanEnded();
	}
}
