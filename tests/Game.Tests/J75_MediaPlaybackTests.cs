/*
 * Wires a collectible system asset to an audio collectible player and a fullscreen video viewer,
 * whose canvas starts hidden and whose video player calls OnVideoEnd when a clip ends, and sets up
 * a subtitle manager that writes into one Text and can follow a world object. Tests play memories
 * and films, advance time in 0.05 s ticks, and check subtitle text per language, end callbacks,
 * canvas and HUD toggling, transition waits and audio routing. Localization is shared: switching
 * the language asset changes which string each subtitle key shows.
 */
using System;
using System.Collections.Generic;
using FMODUnity;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using UnityEngine.Video;
using Xunit;

public class J75_MediaPlaybackTests : GameTest
{
	readonly FyLocalizationSystemAsset m_Localization;
	readonly FyStringKeyValueAsset m_Languages;
	readonly PzCollectibleSystemAsset m_System;
	readonly PzAudioCollectiblePlayer m_AudioPlayer;
	readonly PzFullscreenVideoPlayer m_Viewer;
	readonly FyVideoPlayer m_Video;
	readonly FyBooleanAsset m_Hud;
	readonly Canvas m_Canvas;
	readonly UIWorldPosition m_WorldPosition;
	readonly Text m_Text;

	public J75_MediaPlaybackTests()
	{
		// Each subtitle key stores one string per language in this order, so "fr" picks the "(fr)
		// " variant built in Subtitles.
		m_Languages = FyStringKeyValueAsset.Create("LANGUAGES", new List<string> { "en", "fr" }, null);
		m_Localization = Asset<FyLocalizationSystemAsset>();
		m_Localization.m_Language = Asset<FyStringAsset>();
		m_Localization.m_Language.Set("en");
		m_System = Asset<PzCollectibleSystemAsset>();
		m_Hud = Asset<FyBooleanAsset>();
		// The HUD starts visible; the viewer hides it while a film plays and shows it again when
		// the film ends.
		m_Hud.Set(true);

		var audio = new GameObject("AudioPlayer");
		// Kept inactive until the private collectible system field is set, so the component starts
		// already wired.
		audio.SetActive(false);
		m_AudioPlayer = audio.AddComponent<PzAudioCollectiblePlayer>();
		BootScene.Set(m_AudioPlayer, "m_CollectibleSystemAsset", m_System);
		audio.SetActive(true);

		var viewer = new GameObject("Viewer");
		viewer.SetActive(false);
		m_Canvas = viewer.AddComponent<Canvas>();
		// The viewer enables this canvas only while a film is showing.
		m_Canvas.enabled = false;
		var video = new GameObject("Video");
		video.transform.SetParent(viewer.transform);
		m_Video = video.AddComponent<FyVideoPlayer>();
		// With a URL source, films are looked up by file name in VideoPlayer.urlClips.
		BootScene.Set(m_Video, "m_VideoSource", VideoSource.Url);
		m_Viewer = viewer.AddComponent<PzFullscreenVideoPlayer>();
		var onEnd = new UnityEvent();
		// Routing the end event to OnVideoEnd is what runs the film callback, hides the canvas and
		// restores the HUD.
		onEnd.AddListener(m_Viewer.OnVideoEnd);
		BootScene.Set(m_Video, "m_OnEndReached", new FyEvent { m_UseValue = true, m_Value = onEnd });
		BootScene.Set(m_Viewer, "m_CollectibleSystemAsset", m_System);
		BootScene.Set(m_Viewer, "m_VideoPlayer", m_Video);
		BootScene.Set(m_Viewer, "m_ViewerCanvas", m_Canvas);
		BootScene.Set(m_Viewer, "m_HudVisibilityAsset", m_Hud);
		BootScene.Set(m_Viewer, "m_StudioEventEmitter", viewer.AddComponent<StudioEventEmitter>());
		viewer.SetActive(true);

		var manager = new GameObject("Subtitles");
		manager.SetActive(false);
		m_Text = manager.AddComponent<Text>();
		var subtitle = manager.AddComponent<FySubtitle>();
		subtitle.m_LocalizationSystem = m_Localization;
		subtitle.m_Text = m_Text;
		// Lets subtitles follow an object in the world; memories enable it with their source
		// transform and films disable it.
		m_WorldPosition = manager.AddComponent<UIWorldPosition>();
		var subtitles = manager.AddComponent<SubtitleManager>();
		subtitles.m_Subtitle = subtitle;
		subtitles.m_WorldPosition = m_WorldPosition;
		manager.SetActive(true);
	}

	/// <summary>
	/// Each tuple is show time, hide time in seconds, and the English line.
	/// </summary>
	FySubtitlesAsset Subtitles(params (double show, double hide, string english)[] lines)
	{
		var asset = Asset<FySubtitlesAsset>();
		asset.m_Entries = Array.ConvertAll(lines, l => new FySubtitlesAsset.Entry(l.show, l.hide, l.english)
			{ m_KeyValueAsset = FyStringKeyValueAsset.Create(l.english, new List<string> { l.english, "(fr) " + l.english }, m_Languages) });
		return asset;
	}

	AudioCollectible Memory(string audioEvent, int lengthMs, FySubtitlesAsset subtitles)
	{
		// Defines the event's length in milliseconds, which sets when the memory's end callback
		// fires.
		RuntimeManager.DefineEvent(audioEvent, lengthMs);
		var memory = Asset<AudioCollectible>("Memory");
		BootScene.Set(memory, "m_AudioEvent", audioEvent);
		BootScene.Set(memory, "m_SubtitlesAsset", subtitles);
		return memory;
	}

	VideoCollectible Film(string file, double seconds, FySubtitlesAsset subtitles)
	{
		// Registers a clip of the given length under the file name; the film's sound plays as
		// "event:/Film/" plus that name.
		VideoPlayer.urlClips[file] = new VideoClip(file, seconds);
		var film = Asset<VideoCollectible>("Film");
		BootScene.Set(film, "m_AudioEvent", "event:/Film/" + file);
		BootScene.Set(film, "m_VideoPath", file);
		BootScene.Set(film, "m_SubtitlesAsset", subtitles);
		return film;
	}

	/// <summary>
	/// Rounds the span to 0.05 s ticks, so 0.3 gives 6 ticks and 0.8 gives 16.
	/// </summary>
	void StepFor(float seconds) { EngineDriver.Step((int)Math.Round(seconds / 0.05f), 0.05f); }

	[Fact]
	public void J75_AudioAndVideoCollectibles_PlayWithTheirTimedSubtitles()
	{
		var shell = new GameObject("Shell");
		shell.transform.position = new Vector3(1, 2, 3);
		AudioCollectible memory = Memory("event:/Memories/Shell", 2000, Subtitles((0.5, 1.5, "The sea remembers")));
		AudioCollectible ended = null;
		m_AudioPlayer.Play(memory, shell.transform, c => ended = c);
		// At 0.3 s the line due at 0.5 s is not shown yet; at 0.8 s it is, and at 1.6 s, past its
		// hide at 1.5 s, it is gone while the 2 s event still plays.
		StepFor(0.3f);
		Assert.True(RuntimeManager.IsPlaying("event:/Memories/Shell"));
		Assert.True(m_AudioPlayer.IsPlayingAudioCollectible(memory));
		Assert.Equal("", m_Text.text);
		StepFor(0.5f);
		Assert.Equal("The sea remembers", m_Text.text);
		Assert.True(m_WorldPosition.enabled);
		Assert.Same(shell, m_WorldPosition.m_ObjectInWorldSpace);
		StepFor(0.8f);
		Assert.Equal("", m_Text.text);
		Assert.Null(ended);
		// At 2.2 s the 2000 ms event has ended and the callback has received the memory.
		StepFor(0.6f);
		Assert.Same(memory, ended);
		Assert.False(m_AudioPlayer.IsPlayingAudioCollectible(memory));

		VideoCollectible film = Film("film.mp4", 2, Subtitles((0.2, 1.0, "Long ago"), (1.2, 1.8, "The end")));
		VideoCollectible filmEnded = null;
		m_Localization.SetLanguage("fr");
		m_Viewer.Play(film, false, c => filmEnded = c);
		Assert.True(m_Canvas.enabled);
		Assert.False(m_Hud.Get());
		// At 0.5 s the first line (0.2 to 1.0) shows in French; at 1.4 s the second (1.2 to 1.8)
		// does; by 2.2 s the 2 s film has ended.
		StepFor(0.5f);
		Assert.True(m_Viewer.IsPlayingVideoCollectible(film));
		Assert.True(RuntimeManager.IsPlaying("event:/Film/film.mp4"));
		Assert.Equal(2f, m_Viewer.Duration, 3);
		Assert.Equal("(fr) Long ago", m_Text.text);
		Assert.False(m_WorldPosition.enabled);
		StepFor(0.9f);
		Assert.Equal("(fr) The end", m_Text.text);
		StepFor(0.8f);
		Assert.Same(film, filmEnded);
		Assert.False(m_Canvas.enabled);
		Assert.True(m_Hud.Get());
		// Stopping after the end still clears the text and stops the film's sound.
		m_Viewer.Stop();
		Assert.Equal("", m_Text.text);
		Assert.False(RuntimeManager.IsPlaying("event:/Film/film.mp4"));
	}

	[Fact]
	public void J75_FullscreenVideo_WaitsForTheTransition_ThenRunsItsCallbackAndPlays()
	{
		VideoCollectible film = Film("memory.mp4", 1, null);
		bool transitioned = false;
		// With a transition requested, the film counts as playing while the canvas stays hidden
		// until OnTransitionEnded runs the callback.
		m_Viewer.Play(film, true, null, () => transitioned = true);
		StepFor(0.2f);
		Assert.False(m_Canvas.enabled);
		Assert.True(m_Viewer.IsPlayingVideoCollectible(film));
		m_Viewer.OnTransitionEnded();
		Assert.True(transitioned);
		StepFor(0.2f);
		Assert.True(m_Canvas.enabled);
		Assert.True(m_Video.IsPlaying);
	}

	[Fact]
	public void J75_VideoPlayer_SetAssetsPlaysItsUrl_AndLoadItsClip_WhateverTheSourceWas()
	{
		VideoPlayer.urlClips["late.mp4"] = new VideoClip("late.mp4", 1);
		var video = new GameObject("LateVideo").AddComponent<FyVideoPlayer>();
		// The player gets a URL here but a Resources clip path below, and plays and reports
		// duration either way.
		video.SetAssets("late.mp4", null);
		video.Play();
		StepFor(0.2f);
		Assert.True(video.IsPlaying);

		video.Stop();
		Resources.table["Clips/Intro"] = new VideoClip("intro", 3);
		video.Load("Clips/Intro", "Clips/IntroSubtitles");
		video.Play();
		StepFor(0.2f);
		Assert.Equal(3f, video.Duration, 3);
	}

	[Fact]
	public void J75_SubtitlesAssetWithNoEntries_ShowsNothingAndDoesNotThrow()
	{
		FySubtitlesAsset empty = Subtitles();
		// A null transform and an empty entry list must play without showing text or throwing.
		m_AudioPlayer.Play(Memory("event:/Memories/Quiet", 500, empty), null);
		StepFor(0.2f);
		m_AudioPlayer.Stop();
		m_Viewer.Play(Film("quiet.mp4", 1, empty), false);
		StepFor(0.5f);
		Assert.True(m_Video.IsPlaying);
		Assert.Equal("", m_Text.text);
	}

	[Fact]
	public void J75_VideoAudio_IsRoutedToTheObjectsAudioSource_AtItsVolume()
	{
		// The underlying VideoPlayer sends track 0's audio to an AudioSource on the same object.
		var player = m_Video.GetComponent<VideoPlayer>();
		Assert.Equal(VideoAudioOutputMode.AudioSource, player.audioOutputMode);
		AudioSource source = player.GetTargetAudioSource(0);
		Assert.Same(m_Video.gameObject, source.gameObject);

		var volume = Asset<FyFloatAsset>();
		volume.Set(0.5f);
		BootScene.Set(m_Video, "m_Volume", volume);
		BootScene.Set(m_Video, "m_VolumeMultiplier", 0.8f);
		m_Viewer.Play(Film("loud.mp4", 1, null), false);
		StepFor(0.5f);
		// The volume asset 0.5 times the multiplier 0.8 gives 0.4.
		Assert.Equal(0.4f, source.volume, 4);
	}
}
