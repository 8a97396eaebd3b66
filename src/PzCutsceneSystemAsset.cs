/*
 * Lets only one cutscene player run at a time. The first request starts at once and raises the
 * began event, while later requests wait in first-in, first-out order until OnCutsceneEnded. The
 * playing flag stays true from the first start until the queue is empty.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu( menuName = "Fantastic, yes/System Assets/Cutscene System", order = 1020)]
public class PzCutsceneSystemAsset : ScriptableObject
{
	public FyEventAsset m_InvokeOnCutsceneBegan;
	public FyEventAsset m_InvokeOnCutsceneEnded;
	public FyBooleanAsset m_IsCutscenePlaying;
	public FyPostProcessSystemAsset m_PostProcessingSystem;

	/// <summary>
	/// Pairs a player with its approval callback; invoking that callback is what begins the
	/// player's entry transition.
	/// </summary>
	class CutsceneEntry
	{
		private PzCutscenePlayer m_Player;

		private Action m_PlayEvent;

		public CutsceneEntry(PzCutscenePlayer player, Action invokeOnPlay)
		{
			m_Player = player;
			m_PlayEvent = invokeOnPlay;
		}

		public PzCutscenePlayer Player { get { return m_Player; } }

		public void Play()
		{
			m_PlayEvent();
		}
	}

	private CutsceneEntry m_CurrentlyPlaying = null;
	private List<CutsceneEntry> m_QueuedCutscenes = new List<CutsceneEntry>();

	public void StartCutscene(PzCutscenePlayer player, Action onAccepted)
	{
		if (m_CurrentlyPlaying != null)
		{
			// Can't start cutscene yet, we already have one running
			m_QueuedCutscenes.Add( new CutsceneEntry( player, onAccepted ) );
		}
		else
		{
			m_IsCutscenePlaying.Set( true, true );
			DoStartCutscene( new CutsceneEntry( player, onAccepted ) );
		}
	}

	void DoStartCutscene(CutsceneEntry cutscene)
	{
		m_CurrentlyPlaying = cutscene;
		// The approval callback runs before the began event is raised.
		cutscene.Play();
		m_InvokeOnCutsceneBegan.Invoke( cutscene.Player );
	}

	/// <summary>
	/// Hands over to the oldest queued entry, which becomes current before it is removed. The
	/// current entry is cleared only when nothing waits, so the playing flag stays true between
	/// back-to-back cutscenes.
	/// </summary>
	public void OnCutsceneEnded(PzCutscenePlayer player)
	{
		m_InvokeOnCutsceneEnded.Invoke();

		if (m_QueuedCutscenes.Count > 0)
		{
			DoStartCutscene( m_QueuedCutscenes[0] );
			m_QueuedCutscenes.RemoveAt(0);
		}
		else
		{
			m_CurrentlyPlaying = null;
			m_IsCutscenePlaying.Set(false, true);
		}
	}
}
