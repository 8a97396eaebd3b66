/*
 * Exercises the audio layer: scene players started and stopped by event assets, parameter and 3D
 * position feeding, UI button and oneshot sounds, timeline clips, the spectrum visualizer, and
 * replaying an asset. Players are built on an inactive object, so every field is in place before
 * the component's enable hooks run. Each test moves time forward with EngineDriver steps and then
 * reads started or live instances back from RuntimeManager by event path. Assertions therefore see
 * state only after the frame that applies it.
 */
using FMOD.Studio;
using FMODUnity;
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.Timeline;
using UnityEngine.UI;
using Xunit;

public class J77_GameAudioTests : GameTest
{
	/// <summary>
	/// Fixed frame length in seconds, passed to each EngineDriver step in this file.
	/// </summary>
	const float Dt = 0.1f;

	/// <summary>
	/// Builds an audio asset whose event path is the given string, so tests can later find its
	/// instances through RuntimeManager by that same path.
	/// </summary>
	static FyAudioAsset Sound(string path, bool is3D = false)
	{
		var asset = Asset<FyAudioAsset>(path);
		asset.m_Event = path;
		asset.m_Is3D = is3D;
		return asset;
	}

	/// <summary>A scene's audio player on its own object, enabled once its fields are set.</summary>
	static FyAudioPlayer Player(FyAudioAsset asset, System.Action<FyAudioPlayer> configure = null)
	{
		var go = new GameObject("Emitter");
		// The object stays inactive until configure has run. Unity defers Awake and OnEnable on an
		// inactive object, so the player starts with its asset, events and follow target already
		// set.
		go.SetActive(false);
		var player = go.AddComponent<FyAudioPlayer>();
		player.m_AudioAsset = asset;
		configure?.Invoke(player);
		go.SetActive(true);
		return player;
	}

	/// <summary>
	/// Reads the instance's current 3D position back from FMOD, so tests can check where the player
	/// placed it.
	/// </summary>
	static Vector3 Position(EventInstance instance)
	{
		instance.get3DAttributes(out FMOD.ATTRIBUTES_3D a);
		return a.position.ToVector3();
	}

	[Fact]
	public void J77_Player_PlaysOnEvent_FeedsParameter_Follows3D_StopsOnEvent()
	{
		// A 3D event, so the player has a position to copy from the follow target.
		FyAudioAsset asset = Sound("event:/Amb/Wind", true);
		asset.m_Parameters = new[] { new FyAudioParameter { m_Name = "Speed", m_Range = new Vector2(0, 10) } };
		var speed = Asset<FyFloatAsset>();
		speed.Set(-4);
		var play = Asset<FyEventAsset>("Play");
		var stop = Asset<FyEventAsset>("Stop");
		var target = new GameObject("Target");
		FyAudioPlayer player = Player(asset, p =>
		{
			p.m_PlayOnEvent.m_UseValue = true;
			p.m_PlayOnEvent.m_Value = new Object[] { play };
			p.m_StopOnEvent.m_UseValue = true;
			p.m_StopOnEvent.m_Value = new Object[] { stop };
			p.m_FollowObject.SetToValue(target);
			p.m_Parameters = new[] { new FyAudioParameterFeed { m_ValueAsset = speed } };
		});

		// The target moves after play but before the step, so the asserted position comes from the
		// frame's update rather than from the moment of starting.
		play.Invoke();
		target.transform.position = new Vector3(1, 2, 3);
		EngineDriver.Step(Dt);
		// Assert.Single also proves that the play event started exactly one instance.
		EventInstance instance = Assert.Single(RuntimeManager.InstancesOf("event:/Amb/Wind"));
		Assert.True(player.IsPlaying);
		instance.getParameterValue("Speed", out float value, out _);
		Assert.Equal(0.4f, value, 3);
		Assert.Equal(new Vector3(1, 2, 3), Position(instance));

		stop.Invoke();
		// Stop takes effect at once, with no step in between.
		Assert.False(RuntimeManager.IsPlaying("event:/Amb/Wind"));
	}

	[Fact]
	public void J77_ButtonSound_PlaysForEachListedButtonWhileEnabled_OneshotPlaysOnce()
	{
		FyAudioPlayer player = Player(Sound("event:/UI/Click"));
		Button a = new GameObject("A").AddComponent<Button>(), b = new GameObject("B").AddComponent<Button>();
		var go = new GameObject("ButtonSound");
		go.SetActive(false);
		var sound = go.AddComponent<UIButtonSound>();
		BootScene.Set(sound, "m_AudioPlayer", player);
		BootScene.Set(sound, "m_Buttons", new FyCollection(typeof(Button)) { m_UseValue = true, m_Value = new Object[] { a, b } });
		go.SetActive(true);

		a.onClick.Invoke();
		b.onClick.Invoke();
		go.SetActive(false);
		a.onClick.Invoke();
		go.SetActive(true);
		b.onClick.Invoke();
		// Clicks on a and b count (2), the click on a while the component is disabled does not,
		// and the click on b after re-enabling does (3).
		Assert.Equal(3, RuntimeManager.StartedEvents.Count);

		var oneshot = player.gameObject.AddComponent<OneshotAudioPlayer>();
		BootScene.Set(oneshot, "m_AudioPlayer", player);
		// Two Play calls on the oneshot add only one started event, taking the count from 3 to 4.
		oneshot.Play();
		oneshot.Play();
		Assert.Equal(4, RuntimeManager.StartedEvents.Count);
	}

	[Fact]
	public void J77_TimelineAssetClip_PlaysOnItsBoundObject_AndStopsAtClipEnd()
	{
		var timeline = Asset<TimelineAsset>();
		// A fixed two-second timeline outlasts the one-second clip, so the sound stops at the
		// clip's end rather than at the timeline's end.
		timeline.durationMode = TimelineAsset.DurationMode.FixedLength;
		timeline.fixedDuration = 2;
		var track = timeline.CreateTrack<FyAudioPlayableTrack>("Audio");
		TimelineClip clip = track.CreateDefaultClip();
		clip.start = 0;
		clip.duration = 1;
		var behaviour = ((FyAudioPlayableClip)clip.asset).m_Behaviour;
		behaviour.m_AudioAsset = Sound("event:/Cutscene/Hum");
		behaviour.m_StopOnEndReached = true;
		var speaker = new GameObject("Speaker");
		var director = new GameObject("Director").AddComponent<PlayableDirector>();
		// Binding the track to the speaker object gives the clip an object to play on.
		director.SetGenericBinding(track, speaker);
		director.Play(timeline);

		// RunUntil's result is asserted, so each wait fails the test if the condition never comes
		// true within its limit.
		Assert.True(EngineDriver.RunUntil(() => RuntimeManager.IsPlaying("event:/Cutscene/Hum"), 5, Dt));
		Assert.True(EngineDriver.RunUntil(() => !RuntimeManager.IsPlaying("event:/Cutscene/Hum"), 15, Dt));
		// The window of 0.9 to 1.3 seconds lets the stop land a few 0.1-second steps after the
		// clip's one-second end.
		Assert.InRange(director.time, 0.9, 1.3);
	}

	[Fact]
	public void J77_Visualizer_DrawsCircleOfPointsScaledPerRenderer()
	{
		var go = new GameObject("Visualizer");
		go.SetActive(false);
		var visualizer = go.AddComponent<FMODVisualizer>();
		LineRenderer inner = go.AddComponent<LineRenderer>(), outer = new GameObject("Outer").AddComponent<LineRenderer>();
		// Circular mode draws each renderer as a closed loop. The flat curve from
		// AnimationCurve.Linear(0, 1, 1, 1) keeps the spectrum scale at 1 everywhere.
		BootScene.Set(visualizer, "m_UpdateMode", FMODVisualizer.UpdateMode.CIRCULAR);
		BootScene.Set(visualizer, "m_LineRenderer", new[] { inner, outer });
		BootScene.Set(visualizer, "m_Scaling", new[] { 1f, 2f });
		BootScene.Set(visualizer, "m_SpectrumScaling", AnimationCurve.Linear(0, 1, 1, 1));
		go.SetActive(true);

		EngineDriver.Step(3, Dt);
		Assert.True(outer.loop);
		Assert.Equal(32, outer.positionCount);
		// Silence: every point sits at the radius capped by the threshold, 0.8, starting at the top.
		Assert.Equal(new Vector3(0, 0.8f, 0), inner.GetPosition(0));
		// Point 8 of 32 is a quarter turn clockwise from the top. The outer renderer's scaling of
		// 2 turns radius 0.8 into 1.6, so the point sits at (1.6, 0, 0).
		Assert.InRange((outer.GetPosition(8) - new Vector3(1.6f, 0, 0)).magnitude, 0f, 1e-4f);
	}

	[Fact]
	public void J77_Fault_FollowObjectChange_AttachesTheNewObject()
	{
		var follow = Asset<FyGameObjectAsset>();
		GameObject first = new GameObject("First"), second = new GameObject("Second");
		second.transform.position = new Vector3(5, 0, 0);
		follow.Set(first);
		// The follow target comes from an asset rather than a value, so changing the asset's
		// object must retarget the playing instance.
		FyAudioPlayer player = Player(Sound("event:/Amb/Drone"), p => p.m_FollowObject.m_Asset = follow);
		player.Play();

		// One step after the switch to the second object, the instance position must match that
		// object at x = 5.
		follow.Set(second);
		EngineDriver.Step(Dt);
		Assert.Equal(new Vector3(5, 0, 0), Position(RuntimeManager.InstancesOf("event:/Amb/Drone")[0]));
	}

	[Fact]
	public void J77_Fault_PlayingTheAssetAgain_StopsThePreviousLoop()
	{
		FyAudioAsset asset = Sound("event:/Amb/Loop");
		var target = new GameObject("Target");
		// Both calls use the same target. After a step, exactly one instance of the event may
		// still be in the PLAYING state.
		asset.Play(target);
		asset.Play(target);
		EngineDriver.Step(Dt);
		Assert.Single(RuntimeManager.InstancesOf("event:/Amb/Loop"), i => i.getPlaybackState(out PLAYBACK_STATE s) == FMOD.RESULT.OK && s == PLAYBACK_STATE.PLAYING);
	}
}
