/*
 * MemoryScene wires the collectible system asset to a save, counters and stop events. It sets up
 * the audio, fullscreen video and subtitle components, and it creates memory assets that point
 * back to the system; the gallery test builds on it too. The test presses three kinds of memory
 * object in turn, each an inactive object with a looping ambience whose fields are set before it
 * is activated. Each part runs on the state the earlier ones leave, so the voice and film are
 * collected before the cutscene and puzzle parts.
 */
using System.Collections.Generic;
using FMODUnity;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Playables;
using UnityEngine.Timeline;
using UnityEngine.UI;
using UnityEngine.Video;
using Xunit;
using Object = UnityEngine.Object;

/// <summary>The collectible system with its real audio and video players, and a save to collect into.</summary>
class MemoryScene
{
	/// <summary>
	/// Shared by every memory made through Memory, so all of them collect into the one save.
	/// </summary>
	internal readonly PzCollectibleSystemAsset System = BootScene.Asset<PzCollectibleSystemAsset>("Collectibles");
	internal readonly PzGameSerializationAsset Save = BootScene.Asset<PzGameSerializationAsset>("Save");
	internal readonly FyEventAsset StopAll = BootScene.Asset<FyEventAsset>("StopAll"), MediaStopped = BootScene.Asset<FyEventAsset>("MediaStopped");
	internal FyVideoPlayer Video;
	/// <summary>
	/// Counts firings of the new-collectible event; collecting a memory that is already saved does
	/// not add to it.
	/// </summary>
	internal int NewCollectibles;

	internal MemoryScene()
	{
		Save.m_FileName = "save";
		Save.m_SaveEvent = BootScene.Asset<FyEventAsset>("SaveEvent");
		Save.Load();
		var onNew = BootScene.Asset<FyEventAsset>("NewCollectible");
		onNew.Register(new BootScene.Listener(() => NewCollectibles++));
		BootScene.Set(System, "m_SerializationAsset", Save);
		BootScene.Set(System, "m_OnNewCollectible", onNew);
		BootScene.Set(System, "m_OnStopMediaEvent", MediaStopped);
		BootScene.Set(System, "m_InspectingAudioUI", BootScene.Asset<FyBooleanAsset>("InspectingAudioUI"));
		// StopAll is the only stop event listed; the cutscene memory later fires it while the film
		// plays.
		BootScene.Set(System, "m_StopEvents", new FyCollection(typeof(FyEventAsset)) { m_UseValue = true, m_Value = new Object[] { StopAll } });
		BootScene.Command(System, "OnEnable"); // as loading the asset with its fields does

		var players = new GameObject("Players");
		// Inactive while the players get their fields, so their enable hooks see the system, video
		// player and canvas.
		players.SetActive(false);
		BootScene.Set(players.AddComponent<PzAudioCollectiblePlayer>(), "m_CollectibleSystemAsset", System);
		Video = players.AddComponent<FyVideoPlayer>();
		// The video player takes its clip from a url, which Memory registers for each memory.
		BootScene.Set(Video, "m_VideoSource", VideoSource.Url);
		var fullscreen = players.AddComponent<PzFullscreenVideoPlayer>();
		foreach (var (field, value) in new (string, object)[] { ("m_CollectibleSystemAsset", System), ("m_VideoPlayer", Video), ("m_ViewerCanvas", players.AddComponent<Canvas>()),
			("m_HudVisibilityAsset", BootScene.Asset<FyBooleanAsset>("Hud")), ("m_StudioEventEmitter", players.AddComponent<StudioEventEmitter>()) })
			BootScene.Set(fullscreen, field, value);
		var subtitles = new GameObject("Subtitles").AddComponent<SubtitleManager>();
		subtitles.m_Subtitle = subtitles.gameObject.AddComponent<FySubtitle>();
		subtitles.m_Subtitle.m_Text = subtitles.gameObject.AddComponent<Text>();
		players.SetActive(true);
	}

	internal T Memory<T>(string name) where T : Collectible
	{
		T memory = BootScene.Asset<T>(name);
		BootScene.Command(memory, "RegenerateGUID");
		BootScene.Set(memory, "m_CollectibleSystem", System);
		// The audio event path is event:/ plus the asset name, the same form the tests pass to
		// DefineEvent and IsPlaying.
		BootScene.Set(memory, "m_AudioEvent", "event:/" + name);
		if (memory is VideoCollectible) BootScene.Set(memory, "m_VideoPath", name + ".mp4");
		// A clip built with 2.0 is registered under name.mp4 for every memory, audio ones
		// included, though only video memories carry the path.
		VideoPlayer.urlClips[name + ".mp4"] = new VideoClip(name, 2.0);
		return memory;
	}
}

public class J73_CollectTests : GameTest
{
	readonly MemoryScene m_Scene;

	public J73_CollectTests() { m_Scene = new MemoryScene(); }

	/// <summary>An inactive memory object with a looping ambience; set its fields, then activate it.</summary>
	static T MemoryObject<T>(string name) where T : BaseObjectCollectible
	{
		// The ambience event is event:/ followed by the name and -ambience, the name the
		// assertions check.
		var ambience = new GameObject(name + "-Ambience").AddComponent<FyAudioPlayer>();
		var sound = Asset<FyAudioAsset>();
		sound.m_Event = "event:/" + name + "-ambience";
		ambience.Setup(sound);
		var go = new GameObject(name);
		// Left inactive so the caller's field assignments land before the component's enable hook
		// runs.
		go.SetActive(false);
		BootScene.Set(go.AddComponent<T>(), "m_AmbienceAudio", ambience);
		return go.GetComponent<T>();
	}

	[Fact]
	public void J73_PressingMemories_CollectsAndPlaysTheirMedia()
	{
		// An audio memory pressed through its interaction.
		var rig = new InputRig();
		AudioCollectible voice = m_Scene.Memory<AudioCollectible>("Voice");
		RuntimeManager.DefineEvent("event:/Voice", 500);
		var audioObject = MemoryObject<AudioObjectCollectible>("AudioObject");
		var visualizer = new GameObject("Visualizer");
		visualizer.SetActive(false);
		BootScene.Set(audioObject, "m_AudioCollectible", voice);
		BootScene.Set(audioObject, "m_AudioVisualizer", visualizer);
		audioObject.gameObject.SetActive(true);
		var press = rig.Interaction<FyInteractionPress>("Press", new Vector3(0f, 0f, 5f));
		// Completing the press calls the audio object's OnPressed.
		press.m_Complete = Event(audioObject.OnPressed);
		press.gameObject.SetActive(true);
		// The ambience is already playing once the memory object is active.
		Assert.True(RuntimeManager.IsPlaying("event:/AudioObject-ambience"));

		rig.Click(new Vector3(0f, 0f, 5f));
		rig.Click(new Vector3(0f, 0f, 5f));
		// After the clicks, the voice is in the save and has been announced exactly once.
		Assert.True(m_Scene.Save.IsCollected(voice) && m_Scene.NewCollectibles == 1);
		Assert.True(RuntimeManager.IsPlaying("event:/Voice") && visualizer.activeSelf);
		// The ambience is silent while the voice plays; once the visualizer hides at the end of
		// the voice, the ambience plays again.
		Assert.False(RuntimeManager.IsPlaying("event:/AudioObject-ambience"));
		Assert.True(EngineDriver.RunUntil(() => !visualizer.activeSelf));
		Assert.True(RuntimeManager.IsPlaying("event:/AudioObject-ambience"));

		// A video memory starts its transition, and plays once the transition has ended.
		VideoCollectible film = m_Scene.Memory<VideoCollectible>("Film");
		var memoryObject = MemoryObject<MemoryObjectCollectible>("MemoryObject");
		var transition = Asset<FyEventAsset>();
		int transitions = 0;
		transition.Register(new BootScene.Listener(() => transitions++));
		BootScene.Set(memoryObject, "m_VideoCollectible", film);
		BootScene.Set(memoryObject, "m_TriggerTransitionEvent", transition);
		memoryObject.gameObject.SetActive(true);
		memoryObject.OnPressed();
		EngineDriver.Step();
		// Pressing fires the transition event once and holds the video back.
		Assert.True(transitions == 1 && !m_Scene.Video.IsPlaying);
		m_Scene.System.PlayVideoPostTransition(); // the transition's end, as the scene wires it
		Assert.True(EngineDriver.RunUntil(() => m_Scene.Video.IsPlaying));
		// The film is the second new collectible.
		Assert.True(m_Scene.Save.IsCollected(film) && film.IsVideoPlaying() && m_Scene.NewCollectibles == 2);

		// A cutscene memory stops other media and plays its director; one of its events stops it.
		var cutsceneObject = MemoryObject<CutsceneObjectCollectible>("CutsceneObject");
		var director = new GameObject("Director").AddComponent<PlayableDirector>();
		director.playableAsset = Asset<TimelineAsset>();
		var directorAsset = Asset<FyComponentAsset>();
		directorAsset.SetValue(director);
		var stopHologram = Asset<FyEventAsset>();
		BootScene.Set(cutsceneObject, "m_StopMediaEvent", m_Scene.StopAll);
		BootScene.Set(cutsceneObject, "m_PlayableDirectorAsset", directorAsset);
		((List<FyEventAsset>)BootScene.Get(cutsceneObject, "m_EventsToStopHologram")).Add(stopHologram);
		cutsceneObject.gameObject.SetActive(true);
		cutsceneObject.OnPressed();
		// Pressing the cutscene memory stops both the video player and the film.
		Assert.False(m_Scene.Video.IsPlaying || film.IsVideoPlaying());
		Assert.True(director.state == PlayState.Playing && !RuntimeManager.IsPlaying("event:/CutsceneObject-ambience"));
		stopHologram.Invoke();
		// Invoking an event from m_EventsToStopHologram stops the director and brings the cutscene
		// ambience back.
		Assert.True(director.state != PlayState.Playing && RuntimeManager.IsPlaying("event:/CutsceneObject-ambience"));

		// Any puzzle starting silences the memories; a memory collected already is not announced again.
		var listener = new GameObject("Listener");
		listener.SetActive(false);
		BootScene.Set(listener.AddComponent<CollectiblesPuzzleActivationListener>(), "m_CollectibleSystem", m_Scene.System);
		listener.SetActive(true);
		// A further press plays the voice again without a new announcement, since the voice is
		// saved already.
		rig.Click(new Vector3(0f, 0f, 5f));
		Assert.True(voice.IsAudioPlaying() && m_Scene.NewCollectibles == 2);
		var puzzle = Asset<PzPuzzleAsset>();
		puzzle.GenerateSubAssets();
		// The puzzle is activated and deactivated before anything is checked; after both, the
		// voice is stopped and the visualizer hidden.
		puzzle.DoActivate();
		puzzle.DoDeactivate();
		Assert.False(RuntimeManager.IsPlaying("event:/Voice") || visualizer.activeSelf);
	}
}
