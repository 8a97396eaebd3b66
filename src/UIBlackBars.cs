/*
 * Animates a pair of letterbox bars in response to two event assets, which it listens to only
 * while enabled. The close event snaps both bars to the off height at once. Any other event it
 * receives grows them from the off height to the on height over the set duration. Only one resize
 * coroutine is tracked, and each request stops it before doing anything else.
 */
using System.Collections;
using UnityEngine;

public class UIBlackBars : MonoBehaviour, IFyEventListener
{
	//	PUBLIC

	public RectTransform m_TopBar;
	public RectTransform m_BottomBar;
	public float m_HeightOn = 128.0f;
	public float m_HeightOff = 0.0f;
	public float m_Duration = 1.0f;

	public FyEventAsset m_OpenOn;
	public FyEventAsset m_CloseOn;

	//	PRIVATE
	private Coroutine m_BarRoutine;

	////////////////////////////////////////////////////////////////////////////////////////////

	void OnEnable()
	{
		m_OpenOn.Register( this );
		m_CloseOn.Register( this );
	}

	void OnDisable()
	{
		m_OpenOn.Deregister( this );
		m_CloseOn.Deregister( this );
	}

	void ShowBlackBars()
	{
		if (m_BarRoutine != null)
			StopCoroutine( m_BarRoutine );

		m_BarRoutine = StartCoroutine( DoBarSize( m_HeightOff, m_HeightOn ) );
	}

	void HideBlackBars()
	{
		if ( m_BarRoutine != null )
			StopCoroutine( m_BarRoutine );

		Vector2 size = new Vector2( m_TopBar.sizeDelta.x, m_HeightOff );
		m_BottomBar.sizeDelta = size;
		m_TopBar.sizeDelta = size;
	}

	IEnumerator DoBarSize( float fFrom, float fTo )
	{
		Vector2 vSize = m_TopBar.sizeDelta;
		vSize.y = fFrom;

		float fT = 0.0f;
		while( fT < 1.0f )
		{
			// Progress is the fraction of the duration that has elapsed. With a 1 second duration
			// and 0.02 s frames, fT rises by 0.02 each frame and the loop ends after 50 frames.
			fT += Time.deltaTime / m_Duration;
			fT = Mathf.Clamp01(fT);

			vSize.y = Mathf.Lerp( fFrom, fTo, fT );
			m_TopBar.sizeDelta = vSize;
			m_BottomBar.sizeDelta = vSize;

			yield return null;
		}
	}

	//	[ IFyEventListener ]
	public void OnEvent( FyEventAsset hAsset, Component hTriggeredBy )
	{
		if( object.ReferenceEquals( m_CloseOn, hAsset ))
		{
			HideBlackBars();
		}
		else
		{
			ShowBlackBars();
		}
	}
	//	[/ IFyEventListener ]
}
