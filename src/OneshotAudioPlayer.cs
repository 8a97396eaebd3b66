/*
 * Plays its audio player on the first Play call only; later calls do nothing.
 */
using UnityEngine;

public class OneshotAudioPlayer : MonoBehaviour
{
	[SerializeField] 
	private FyAudioPlayer m_AudioPlayer;

	private bool m_HasPlayed;

	public void Play()
	{
		if( m_HasPlayed )
		{
			return;
		}

		m_AudioPlayer.Play();

		m_HasPlayed = true;
	}
}
