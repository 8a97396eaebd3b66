/*
 * Pressable object that plays a cutscene from a PlayableDirector held by a component asset,
 * raising an event first so other media stops. Any event listed in m_EventsToStopHologram stops
 * the director. Whenever the director stops, ambience audio resumes.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Playables;

public class CutsceneObjectCollectible : BaseObjectCollectible, IFyEventListener
{
	[Header("Cutscene Specific")]
	[SerializeField] FyEventAsset m_StopMediaEvent = null;
	[SerializeField] FyComponentAsset m_PlayableDirectorAsset = null;
	[SerializeField] List<FyEventAsset> m_EventsToStopHologram = new List<FyEventAsset>();

	/// <summary>
	/// Read through the component asset on every access; null when no asset is set.
	/// </summary>
	PlayableDirector CachedPlayableDirector
	{
		get
		{
			if (m_PlayableDirectorAsset != null)
			{
				return m_PlayableDirectorAsset.Get() as PlayableDirector;
			}

			return null;
		}
	}

	protected override void Awake()
	{
		base.Awake();
		for (int i = 0; i < m_EventsToStopHologram.Count; i++)
		{
			m_EventsToStopHologram[i].Register(this);
		}
	}

	void OnDestroy()
	{
		for (int i = 0; i < m_EventsToStopHologram.Count; i++)
		{
			m_EventsToStopHologram[i].Deregister(this);
		}
	}

	private void OnCutsceneStopped(PlayableDirector playableDirector)
	{
		if (playableDirector == CachedPlayableDirector)
		{
			PlayAmbienceAudio();
		}
	}

	public void OnEvent(FyEventAsset eventAsset, Component component)
	{
		if (m_EventsToStopHologram.Contains(eventAsset) && CachedPlayableDirector != null)
		{
			// Stopping raises the director's stopped callback, which resumes ambience through
			// OnCutsceneStopped.
			CachedPlayableDirector.Stop();
		}
	}

	public override void OnPressed()
	{
		// Presses while the cutscene plays are ignored.
		if (CachedPlayableDirector != null
			&& CachedPlayableDirector.state == PlayState.Playing)
		{
			return;
		}

		base.OnPressed();
		m_StopMediaEvent.Invoke(this);

		PlayableDirector director = CachedPlayableDirector;
		if (director != null)
		{
			director.Play();
			// Removing before adding keeps a single subscription across repeated presses.
			director.stopped -= OnCutsceneStopped;
			director.stopped += OnCutsceneStopped;
		}
	}
}
