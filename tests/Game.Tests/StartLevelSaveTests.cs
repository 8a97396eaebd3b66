using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.SceneManagement;
using UnityEngine.Timeline;
using Xunit;
using Env = PzLevelDefinitionAsset.Environment;
using Object = UnityEngine.Object;

public class StartLevelSaveTests : GameTest
{
	static bool Loaded(string scene) { return SceneManager.GetSceneByName(scene).isLoaded; }

	static PzLevelDefinitionAsset.SceneDefinition Scene(string name, params Env[] off)
	{
		var flags = new FyFlags(typeof(Env), true, System.Array.ConvertAll(off, e => (int)e));
		return new PzLevelDefinitionAsset.SceneDefinition { m_Scene = name, m_Environment = flags };
	}

	static bool StartLevel(BootScene boot)
	{
		bool ready = false;
		boot.LevelReadyEvent.Register(new BootScene.Listener(() => ready = true));
		EngineDriver.Step();
		boot.LevelController.OnStartSelected();
		return EngineDriver.RunUntil(() => ready, 600);
	}

	[Fact]
	public void J01_StartGame_ReadsTheSaveBeforeGameReady()
	{
		BootScene.Create().SaveEvent.Invoke();
		EngineDriver.Step();
		EngineDriver.Reset();

		BootScene boot = BootScene.Create();
		bool? saveReadAtReady = null;
		boot.GameReadyEvent.Register(new BootScene.Listener(() => saveReadAtReady = boot.GameSerialization.HasSaveData));
		EngineDriver.Step();

		Assert.True(saveReadAtReady);
		Assert.Equal(60, Application.targetFrameRate);
		Assert.Equal(SleepTimeout.NeverSleep, Screen.sleepTimeout);

		var settings = new GameObject("Settings");
		settings.SetActive(false);
		settings.AddComponent<RuntimePlayerSettings>().m_Fps = 30;
		settings.SetActive(true);
		Assert.Equal(30, Application.targetFrameRate);
	}

	[Fact]
	public void J02_StartSelected_LoadsTheIntroScenesForThisEnvironment()
	{
		BootScene boot = BootScene.Create();
		boot.IntroLevel.m_Scenes = new[] { Scene("Intro-Main"), Scene("Intro-Art"), Scene("Intro-Hard", Env.EASY, Env.NORMAL), Scene("Intro-Dev", Env.RELEASE), Scene("Intro-SingleTouch", Env.INPUTX) };
		boot.IntroLevel.m_Scenes[0].m_IsMainScene = true;
		var loadOrder = new List<string>();
		SceneManager.sceneLoaded += (scene, mode) => loadOrder.Add(scene.name);
		int ended = 0;
		boot.LoadingEnded.Register(new BootScene.Listener(() => ended++));

		Assert.True(StartLevel(boot));

		Assert.Equal(new[] { "Intro-Art", "Intro-Main" }, loadOrder);
		Assert.Equal("Intro-Main", SceneManager.GetActiveScene().name);
		Assert.Equal(1, ended);
		Assert.Same(boot.IntroLevel, boot.CurrentLevelDefinition.Get());
		Assert.True(boot.IntroLevel.GetHasProgress());
	}

	[Fact]
	public void J03_TriggersDifficultyAndReload_LoadAndUnloadSharedScenes()
	{
		BootScene boot = BootScene.Create();
		boot.IntroLevel.m_Scenes = new[] { Scene("Intro-Main"), Scene("Shared"), Scene("Intro-Hard", Env.EASY, Env.NORMAL) };
		PzLevelDefinitionAsset lab = BootScene.Level("Lab", "Lab-Main", "Shared");
		var trigger = new GameObject("Trigger").AddComponent<PzLevelTrigger>();
		trigger.m_LevelSystem = boot.LevelSystem;
		int started = 0, ended = 0;
		boot.LoadingStarted.Register(new BootScene.Listener(() => started++));
		boot.LoadingEnded.Register(new BootScene.Listener(() => ended++));
		EngineDriver.Step();

		// Nothing is loaded yet, so the reload has nothing to wait for before loading.
		boot.LevelSystem.ForceReload(boot.IntroLevel);
		Assert.True(EngineDriver.RunUntil(() => ended == 1));
		Assert.True(Loaded("Intro-Main") && Loaded("Shared"));

		trigger.m_Definition = lab;
		trigger.m_UnloadOthers = true;
		((IFyInvoke)trigger).OnInvoke(null);
		Assert.True(EngineDriver.RunUntil(() => ended == 2));
		Assert.True(Loaded("Lab-Main") && Loaded("Shared") && !Loaded("Intro-Main"));
		Assert.Equal(1, started);

		trigger.m_Definition = boot.IntroLevel;
		trigger.m_UnloadOthers = false;
		trigger.TriggerLevelLoad();
		Assert.True(EngineDriver.RunUntil(() => ended == 3));
		boot.Difficulty.Set("Hard");
		Assert.True(EngineDriver.RunUntil(() => ended == 4));
		Assert.True(Loaded("Intro-Hard"));
		trigger.TriggerLevelUnload();
		Assert.True(EngineDriver.RunUntil(() => ended == 5));
		Assert.True(Loaded("Shared") && !Loaded("Intro-Main"));
		trigger.m_Definition = lab;
		trigger.TriggerLevelUnload();
		Assert.True(EngineDriver.RunUntil(() => ended == 6));
		Assert.False(Loaded("Shared") || Loaded("Lab-Main"));

		boot.LevelSystem.ResetGame();
		Assert.Equal("Boot", SceneManager.GetSceneAt(0).name);
		Assert.Equal(1, SceneManager.sceneCount);
	}
}
