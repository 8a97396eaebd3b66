/*
 * Drives cutscene players that share one cutscene system asset, which flags whether any cutscene
 * is playing, and a subtitle manager writing into one Text. Helpers build fixed-length timelines
 * with clips on event, audio and subtitle tracks, and players with a director and colour or cut
 * transitions for entry and exit. Time moves in 0.1 s ticks, with RunUntil waiting up to a step
 * count for a condition. Tests check the global "_FadeAmount" shader value, playing and played
 * flags, a second cutscene queued behind the first, skipping from a child, and subtitles across
 * pause, resume and looping.
 */
using System.Collections.Generic;
using FMODUnity;
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.Timeline;
using UnityEngine.UI;
using Xunit;

public class J76_CutsceneTests : GameTest
{
	/// <summary>
	/// With 0.1 s ticks, a RunUntil limit of 20 allows up to 2 s of play.
	/// </summary>
	const float Dt = 0.1f;
	readonly PzCutsceneSystemAsset m_System;
	readonly FyStringKeyValueAsset m_Languages;
	readonly Text m_Text;

	public J76_CutsceneTests()
	{
		m_System = Asset<PzCutsceneSystemAsset>();
		m_System.m_InvokeOnCutsceneBegan = Asset<FyEventAsset>("Began");
		m_System.m_InvokeOnCutsceneEnded = Asset<FyEventAsset>("Ended");
		m_System.m_IsCutscenePlaying = Asset<FyBooleanAsset>("IsCutscenePlaying");
		m_System.m_PostProcessingSystem = Asset<FyPostProcessSystemAsset>();

		m_Languages = FyStringKeyValueAsset.Create("LANGUAGES", new List<string> { "en" }, null);
		var localization = Asset<FyLocalizationSystemAsset>();
		localization.m_Language = Asset<FyStringAsset>();
		localization.m_Language.Set("en");
		var manager = new GameObject("Subtitles");
		manager.SetActive(false);
		m_Text = manager.AddComponent<Text>();
		var subtitle = manager.AddComponent<FySubtitle>();
		subtitle.m_LocalizationSystem = localization;
		subtitle.m_Text = m_Text;
		manager.AddComponent<SubtitleManager>().m_Subtitle = subtitle;
		manager.SetActive(true);
	}

	static TimelineAsset Timeline(double seconds)
	{
		var timeline = Asset<TimelineAsset>();
		// Fixed length makes the timeline last exactly the given seconds whatever its clips cover.
		timeline.durationMode = TimelineAsset.DurationMode.FixedLength;
		timeline.fixedDuration = seconds;
		return timeline;
	}

	static T Clip<T>(TrackAsset track, double start, double duration) where T : PlayableAsset
	{
		// The default clip takes the track's own clip type, so T has to match that track.
		TimelineClip clip = track.CreateDefaultClip();
		clip.start = start;
		clip.duration = duration;
		return (T)clip.asset;
	}

	FyStringKeyValueAsset Line(string english) { return FyStringKeyValueAsset.Create(english, new List<string> { english }, m_Languages); }

	/// <summary>
	/// Transitions are observed only through this global shader float.
	/// </summary>
	static float FadeAmount { get { return Shader.GetGlobalFloat("_FadeAmount"); } }

	/// <summary>A scene's cutscene player on its own object, with its director and cutscene asset, enabled.</summary>
	PzCutscenePlayer Player(string name, TimelineAsset timeline, PzCutscenePlayer.TransitionMode mode, bool multiple = false)
	{
		var go = new GameObject(name);
		// Inactive until every field is set, so the player's enable logic sees its director and
		// cutscene.
		go.SetActive(false);
		var director = go.AddComponent<PlayableDirector>();
		director.playOnAwake = false;
		// With wrap mode None the director stops at the timeline's end instead of holding or
		// looping.
		director.extrapolationMode = DirectorWrapMode.None;
		var cutscene = Asset<PzCutsceneAsset>(name);
		cutscene.m_Timeline = timeline;
		cutscene.m_HasPlayed = Asset<FyBooleanAsset>();
		cutscene.m_IsPlaying = Asset<FyBooleanAsset>();
		var player = go.AddComponent<PzCutscenePlayer>();
		player.m_CutsceneSystem = m_System;
		player.m_Director = director;
		player.m_Cutscene = cutscene;
		// Without multiple plays a player that has already played ignores later invokes, as the
		// end of the first test shows.
		player.m_AllowMultiplePlays = multiple;
		player.m_Entry = new PzCutscenePlayer.CutsceneTransition { m_TransitionMode = mode, m_FadeColor = Color.black, m_Duration = 0.5f };
		player.m_Exit = new PzCutscenePlayer.CutsceneTransition { m_TransitionMode = mode, m_FadeColor = Color.black, m_Duration = 0.5f };
		go.SetActive(true);
		return player;
	}

	[Fact]
	public void J76_Cutscene_FadesIn_PlaysTracks_FadesOut_ThenHandsToQueued()
	{
		var speaker = new GameObject("Speaker");
		var timeline = Timeline(2);
		var cue = Asset<FyEventAsset>("Cue");
		int cues = 0;
		cue.Register(new BootScene.Listener(() => cues++));
		var events = timeline.CreateTrack<FyEventPlayableTrack>("Events");
		// The event clip spans 0.5 to 0.6 s and should raise the cue exactly once.
		var eventClip = Clip<FyEventPlayableClip>(events, 0.5, 0.1);
		eventClip.m_Behaviour.m_Events.m_UseValue = true;
		eventClip.m_Behaviour.m_Events.m_Value = new Object[] { cue };
		var audio = timeline.CreateTrack<FyAudioPlayableTrack>("Audio");
		var audioClip = Clip<FyAudioPlayableClip>(audio, 0, 2);
		audioClip.m_Behaviour.m_UseAudioAsset = false;
		audioClip.m_Behaviour.m_EventReference = "event:/Cutscene/Voice";
		var subtitles = timeline.CreateTrack<FySubtitlesPlayableTrack>("Subtitles");
		Clip<FySubtitlesPlayableClip>(subtitles, 0, 1).m_Behaviour.m_SubtitleKey = Line("Hello");

		PzCutscenePlayer first = Player("First", timeline, PzCutscenePlayer.TransitionMode.COLOR);
		// The audio track plays from the speaker object and the subtitle track is bound to its
		// transform.
		first.m_Director.SetGenericBinding(audio, speaker);
		first.m_Director.SetGenericBinding(subtitles, speaker.transform);
		var done = Asset<FyEventAsset>("Done");
		int dones = 0;
		done.Register(new BootScene.Listener(() => dones++));
		first.m_InvokeOnEnded.m_UseValue = true;
		first.m_InvokeOnEnded.m_Value = new Object[] { done };
		// The second player cuts in and out with no fade.
		PzCutscenePlayer second = Player("Second", Timeline(1), PzCutscenePlayer.TransitionMode.CUT);

		((IFyInvoke)first).OnInvoke(null);
		((IFyInvoke)second).OnInvoke(null);
		// Invoking both at once sets the system flag right away, while the second waits behind the
		// first.
		Assert.True(m_System.m_IsCutscenePlaying.Get());
		EngineDriver.Step(2, Dt);
		// After 0.2 s of the 0.5 s colour entry the fade is part way, and the timeline has not
		// started yet.
		Assert.InRange(FadeAmount, 0.1f, 0.9f);
		Assert.False(first.m_Cutscene.IsPlaying);

		Assert.True(EngineDriver.RunUntil(() => first.m_Cutscene.IsPlaying, 20, Dt));
		Assert.True(EngineDriver.RunUntil(() => cues == 1 && m_Text.text == "Hello", 20, Dt));
		Assert.Contains("event:/Cutscene/Voice", RuntimeManager.StartedEvents);
		Assert.False(second.m_Cutscene.IsPlaying);

		// The colour exit starts 0.5 s before the 2 s timeline ends and covers the screen before the end.
		Assert.True(EngineDriver.RunUntil(() => FadeAmount > 0.5f, 30, Dt));
		// HasPlayed is set only once the exit fade has run, not when the screen first darkens.
		Assert.False(first.m_Cutscene.HasPlayed);
		Assert.True(EngineDriver.RunUntil(() => first.m_Cutscene.HasPlayed, 20, Dt));
		Assert.Equal(1, cues);
		// The end event fired once, the subtitle was cleared, and the queued second cutscene began
		// right after.
		Assert.Equal(1, dones);
		Assert.Equal("", m_Text.text);
		Assert.True(second.m_Cutscene.IsPlaying);
		Assert.True(m_System.m_IsCutscenePlaying.Get());

		Assert.True(EngineDriver.RunUntil(() => second.m_Cutscene.HasPlayed, 30, Dt));
		// The flag falls only when the queue is empty, and the fade is back to nearly zero.
		Assert.False(m_System.m_IsCutscenePlaying.Get());
		Assert.True(FadeAmount <= 0.01f);
		((IFyInvoke)first).OnInvoke(null);
		// The first player has already played and does not allow repeats, so invoking it again
		// starts nothing.
		Assert.False(m_System.m_IsCutscenePlaying.Get());
	}

	[Fact]
	public void J76_Skip_FromChildEndsThisPlayOnly_TheNextPlayRunsToItsEnd()
	{
		// Multiple plays are allowed so the same player can be run again after a skip.
		PzCutscenePlayer player = Player("Skippable", Timeline(2), PzCutscenePlayer.TransitionMode.CUT, multiple: true);
		var skip = new GameObject("SkipButton").AddComponent<SkipCutsceneInParent>();
		// The skip component sits under the player and ends the play of the player above it.
		skip.transform.SetParent(player.transform);

		player.PlayCutscene();
		// After 0.3 s the cutscene is playing; one tick after the skip it is stopped and marked as
		// played.
		EngineDriver.Step(3, Dt);
		Assert.True(player.m_Cutscene.IsPlaying);
		((IFyInvoke)skip).OnInvoke(null);
		EngineDriver.Step(Dt);
		Assert.False(player.m_Cutscene.IsPlaying);
		Assert.True(player.m_Cutscene.HasPlayed);

		player.PlayCutscene();
		// One second into the second play it is still running, and it then ends on its own within
		// 2 more seconds.
		EngineDriver.Step(10, Dt);
		Assert.True(player.m_Cutscene.IsPlaying);
		Assert.True(EngineDriver.RunUntil(() => !player.m_Cutscene.IsPlaying, 20, Dt));
		Assert.False(m_System.m_IsCutscenePlaying.Get());
	}

	[Fact]
	public void J76_Subtitle_ComesBackAfterPauseAndResume()
	{
		var timeline = Timeline(2);
		var track = timeline.CreateTrack<FySubtitlesPlayableTrack>("Subtitles");
		Clip<FySubtitlesPlayableClip>(track, 0, 2).m_Behaviour.m_SubtitleKey = Line("Hello");
		var director = new GameObject("Director").AddComponent<PlayableDirector>();
		// The track is bound to the director's own transform, with no cutscene player involved.
		director.SetGenericBinding(track, director.transform);

		director.Play(timeline);
		// At 0.2 s the line shows, pausing clears it, and resuming brings it back.
		EngineDriver.Step(2, Dt);
		Assert.Equal("Hello", m_Text.text);
		director.Pause();
		EngineDriver.Step(Dt);
		Assert.Equal("", m_Text.text);
		director.Resume();
		EngineDriver.Step(2, Dt);
		Assert.Equal("Hello", m_Text.text);
	}

	[Fact]
	public void J76_Subtitles_AFixedKeyStaysBesideTimedEntries_AndATimedEntryComesBackWhenItsClipIsEnteredAgain()
	{
		var timed = Asset<FySubtitlesAsset>();
		// The timed entry covers 0 to 2 s of the timeline.
		timed.m_Entries = new[] { new FySubtitlesAsset.Entry(0, 2, "Timed") { m_KeyValueAsset = Line("Timed") } };
		var timeline = Timeline(2);
		var track = timeline.CreateTrack<FySubtitlesPlayableTrack>("Subtitles");
		var fixedKey = Clip<FySubtitlesPlayableClip>(track, 0, 1).m_Behaviour;
		(fixedKey.m_SubtitleKey, fixedKey.m_ParsedSRTSubtitle) = (Line("Fixed"), timed);
		Clip<FySubtitlesPlayableClip>(track, 1, 1).m_Behaviour.m_ParsedSRTSubtitle = timed;
		var director = new GameObject("Director").AddComponent<PlayableDirector>();
		director.SetGenericBinding(track, director.transform);
		// Looping lets the playhead wrap back into the first clip.
		director.extrapolationMode = DirectorWrapMode.Loop;

		director.Play(timeline);
		// At 0.75 s the fixed key shows; at 1.25 s the timed entry does; at 2.25 s, wrapped to
		// 0.25 s, the fixed key returns; at 3.25 s the timed entry shows again after its clip is
		// re-entered.
		EngineDriver.Step(3, 0.25f);
		Assert.Equal("Fixed", m_Text.text);
		EngineDriver.Step(2, 0.25f);
		Assert.Equal("Timed", m_Text.text);
		EngineDriver.Step(4, 0.25f);            // looped back into the fixed key
		Assert.Equal("Fixed", m_Text.text);
		EngineDriver.Step(4, 0.25f);
		Assert.Equal("Timed", m_Text.text);
	}
}
