/*
 * Plays one timeline cutscene through the queue kept by PzCutsceneSystemAsset. PlayCutscene asks
 * the system to start it, and the system calls OnCutsceneApproved once no other cutscene runs. The
 * entry transition can fade to a colour and back around DoPlayCutscene, which fires start triggers
 * and plays the director. Update detects the end: a skip request, the exit fade window, or a
 * director that stopped playing. The exit transition then runs DoEndCutscene, which marks the
 * cutscene played and hands control back to the system. An optional world-up override is applied
 * to the Cinemachine brain while the cutscene runs.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Cinemachine;
using UnityEngine;
using UnityEngine.Playables;

public class PzCutscenePlayer : MonoBehaviour, IFyInvoke
{
	public enum TransitionMode { CUT, COLOR };

	[Serializable]
	public class CutsceneTransition
	{
		public TransitionMode m_TransitionMode;

		public Color m_FadeColor;
		public float m_Duration = 1f;
	}

	public PzCutsceneSystemAsset m_CutsceneSystem;

	public PlayableDirector m_Director;
	public PzCutsceneAsset m_Cutscene;

	[FyToggle]
	public bool m_AllowMultiplePlays;
	[SpaceAttribute]
	[HeaderAttribute("Transitions")]
	public CutsceneTransition m_Entry;
	public CutsceneTransition m_Exit;

	[SpaceAttribute]
	[HeaderAttribute("Misc")]
	public Transform m_WorldUpOverride;
	private CinemachineBrain m_brain;
	/// <summary>
	/// Shared by all players. Only the player that last set the world-up override clears it on
	/// exit, so a later cutscene's override is not undone.
	/// </summary>
	private static PzCutscenePlayer m_CutscenePlayerCurrentOwner;

	private bool m_IsPlaying = false;

	private bool m_SkipPending = false;

	private void OnEnable()
	{
		m_Cutscene.m_Director = m_Director;
	}

	void Update()
	{
		// Each check below calls OnCutsceneEnded, which clears m_IsPlaying, so at most one of them
		// fires per frame.
		if (m_SkipPending && m_IsPlaying)
		{
			OnCutsceneEnded(m_Director);
		}

		// A colour exit starts early so its fade ends with the timeline; with a 10 s timeline and
		// a 1 s fade, the end triggers at 9 s.
		if(m_IsPlaying && m_Exit.m_TransitionMode == TransitionMode.COLOR && 
			m_Director.time + m_Exit.m_Duration >= m_Director.playableAsset.duration)
		{
			OnCutsceneEnded(m_Director);
		}

		// With a CUT exit, the director's stopped event may end the cutscene first; the cleared
		// flag then keeps this check from ending it again.
		if (m_IsPlaying && m_Director.state != PlayState.Playing)
		{
			OnCutsceneEnded(m_Director);
		}
	}

	[SpaceAttribute]
	[HeaderAttribute("Triggers")]
	public FyCollection m_InvokeOnStarted = new FyCollection(typeof(IFyInvoke));
	[SpaceAttribute]
	public FyCollection m_InvokeOnEnded = new FyCollection(typeof(IFyInvoke));

	void Reset()
	{
		m_CutsceneSystem = FyTypes.FindFirstAsset<PzCutsceneSystemAsset>();
		m_Director = GetComponentInChildren<PlayableDirector>();
		if (m_Director == null)
		{
			m_Director = gameObject.AddComponent<PlayableDirector>();
		}
	}

	public void SkipCutscene()
	{
		m_SkipPending = true;
	}

	void OnValidate()
	{
		if (m_Cutscene != null && m_Director != null)
		{
			m_Director.playableAsset = m_Cutscene.m_Timeline;
			m_Director.playOnAwake = false;
		}
	}

	public void PlayCutscene()
	{
		// && binds before ||: this returns when the cutscene has played and replays are off, or
		// whenever the cutscene asset reports it is playing.
		if(!m_AllowMultiplePlays && m_Cutscene.HasPlayed || m_Cutscene.IsPlaying)
			return;

		if (!m_IsPlaying)
		{
			if (m_WorldUpOverride != null)
			{
				// Expects a CinemachineBrain in the scene when an override is set.
				m_brain = GameObject.FindObjectOfType<CinemachineBrain>();
				m_CutscenePlayerCurrentOwner = this;
				m_brain.m_WorldUpOverride = m_WorldUpOverride;
			}
			// The request may be queued behind another cutscene; OnCutsceneApproved runs whenever
			// the system actually starts it.
			m_CutsceneSystem.StartCutscene(this, OnCutsceneApproved);
		}
	}

	void OnCutsceneApproved()
	{
		StartCoroutine(DoTransition(m_Entry, true));
	}

	void OnCutsceneEnded(PlayableDirector director)
	{
		// Removing a handler that was never added is a no-op, so this also holds for colour exits.
		m_Director.stopped -= OnCutsceneEnded;
		m_IsPlaying = false;
		m_SkipPending = false;
		StartCoroutine(DoTransition(m_Exit, false));
	}

	void DoPlayCutscene()
	{
		// Only CUT exits listen for the stopped event; colour exits are ended by the time check in
		// Update.
		if (m_Exit.m_TransitionMode == TransitionMode.CUT)
			m_Director.stopped += OnCutsceneEnded;

		foreach (IFyInvoke invokable in m_InvokeOnStarted)
		{
			invokable.OnInvoke(this);
		}

		m_Director.playableAsset = m_Cutscene.m_Timeline;
		m_Director.Play();
		m_IsPlaying = true;

		m_Cutscene.SetIsPlaying( true );
	}

	void DoEndCutscene()
	{
		m_Director.Stop();

		InvokeCompleted();

		m_Cutscene.SetPlayed();
		m_Cutscene.SetIsPlaying( false );
		m_CutsceneSystem.OnCutsceneEnded(this);
	}

	public void OnInvoke(Component hFrom)
	{
		PlayCutscene();
	}

	/// <summary>
	/// For COLOR, this fades to full colour over m_Duration, runs the start or end step, then fades
	/// back over another m_Duration. For CUT, the step runs inside the StartCoroutine call, before
	/// any yield.
	/// </summary>
	IEnumerator DoTransition(CutsceneTransition transition, bool bIsEntry)
	{
		if (transition.m_TransitionMode == TransitionMode.COLOR)
		{
			FyFadeSettings fadeSettings = new FyFadeSettings
			{
				m_Strength = 0,
				m_Color = transition.m_FadeColor
			};
			float fElapsedTime = 0;
			while (!Fade(fadeSettings, transition, true, ref fElapsedTime))
			{
				yield return null;
			}
		}

		if (bIsEntry)
				DoPlayCutscene();
		else
		{
			DoEndCutscene();
			//unvalidify the direction the camera
			if (m_WorldUpOverride != null && bIsEntry == false &&
				m_CutscenePlayerCurrentOwner == this)
			{
				m_brain.m_WorldUpOverride = null;
			}
		}

		if (transition.m_TransitionMode == TransitionMode.COLOR)
		{
			FyFadeSettings fadeSettings = new FyFadeSettings
			{
				m_Strength = 1,
				m_Color = transition.m_FadeColor
			};
			float fElapsedTime = 0;
			while (!Fade(fadeSettings, transition, false, ref fElapsedTime))
			{
				yield return null;
			}
		}
	}

	/// <summary>
	/// Adds this frame's time and sets strength to elapsed / duration, inverted when fading out:
	/// with a 2 s duration and 0.5 s elapsed, that is 0.25 in or 0.75 out. It returns true once
	/// elapsed reaches the duration.
	/// </summary>
	private bool Fade(FyFadeSettings settings, CutsceneTransition transition, bool bIn, ref float fElapsedTime)
	{
		fElapsedTime += Time.deltaTime;
		float fPercent = fElapsedTime / transition.m_Duration;
		if (bIn == false)
		{
			fPercent = 1 - fPercent;
		}
		settings.m_Strength = fPercent;
		m_CutsceneSystem.m_PostProcessingSystem.UpdateFade(settings);
		return fElapsedTime >= transition.m_Duration;
	}

	void InvokeCompleted()
	{
		foreach (IFyInvoke invokable in m_InvokeOnEnded)
		{
			invokable.OnInvoke(this);
		}
	}

}
