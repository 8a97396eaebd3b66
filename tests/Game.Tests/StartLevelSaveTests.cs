/*
 * Drives a simulated engine through BootScene and EngineDriver to check how a game starts, loads
 * and unloads level scenes, and saves and restores progress. Each test builds a fresh boot scene,
 * registers listeners on its events before stepping, then runs frames until a counter or flag
 * changes. The save tests save, call EngineDriver.Reset, build the same level again and start it,
 * so the second build sees only what the save wrote. Build and Interaction create the saved
 * objects inactive, so fields are set before the components wake.
 */
using System.Collections.Generic;
using System.Globalization;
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
		// Each environment passed in off is taken out of flags that otherwise include every
		// environment; J02 expects scenes so marked for the running environment not to load.
		var flags = new FyFlags(typeof(Env), true, System.Array.ConvertAll(off, e => (int)e));
		return new PzLevelDefinitionAsset.SceneDefinition { m_Scene = name, m_Environment = flags };
	}

	static bool StartLevel(BootScene boot)
	{
		bool ready = false;
		// The listener is registered before any step, so a ready event raised during the first
		// frame or the start itself is not missed.
		boot.LevelReadyEvent.Register(new BootScene.Listener(() => ready = true));
		// One step lets the boot scene wake before the start is selected.
		EngineDriver.Step();
		boot.LevelController.OnStartSelected();
		// Returns false when ready never turns true within the limit of 600 passed to RunUntil.
		return EngineDriver.RunUntil(() => ready, 600);
	}

	[Fact]
	public void J01_StartGame_ReadsTheSaveBeforeGameReady()
	{
		// A first boot writes a save and Reset ends it, so the second boot starts with save data
		// on disk.
		BootScene.Create().SaveEvent.Invoke();
		EngineDriver.Step();
		EngineDriver.Reset();

		BootScene boot = BootScene.Create();
		bool? saveReadAtReady = null;
		// HasSaveData is captured at the moment GameReadyEvent fires, which proves the save was
		// read before that event and not after it.
		boot.GameReadyEvent.Register(new BootScene.Listener(() => saveReadAtReady = boot.GameSerialization.HasSaveData));
		EngineDriver.Step();

		Assert.True(saveReadAtReady);
		Assert.Equal(60, Application.targetFrameRate);
		Assert.Equal(SleepTimeout.NeverSleep, Screen.sleepTimeout);

		var settings = new GameObject("Settings");
		// The settings object stays inactive until m_Fps is set, so the value is in place when it
		// wakes; 30 then replaces the boot's 60.
		settings.SetActive(false);
		settings.AddComponent<RuntimePlayerSettings>().m_Fps = 30;
		settings.SetActive(true);
		Assert.Equal(30, Application.targetFrameRate);
	}

	[Fact]
	public void J02_StartSelected_LoadsTheIntroScenesForThisEnvironment()
	{
		BootScene boot = BootScene.Create();
		// Intro-Hard is off for EASY and NORMAL, Intro-Dev for RELEASE and Intro-SingleTouch for
		// INPUTX; of the five, only Intro-Main and Intro-Art load here.
		boot.IntroLevel.m_Scenes = new[] { Scene("Intro-Main"), Scene("Intro-Art"), Scene("Intro-Hard", Env.EASY, Env.NORMAL), Scene("Intro-Dev", Env.RELEASE), Scene("Intro-SingleTouch", Env.INPUTX) };
		boot.IntroLevel.m_Scenes[0].m_IsMainScene = true;
		var loadOrder = new List<string>();
		SceneManager.sceneLoaded += (scene, mode) => loadOrder.Add(scene.name);
		int ended = 0;
		boot.LoadingEnded.Register(new BootScene.Listener(() => ended++));

		Assert.True(StartLevel(boot));

		// The main scene loads after the other scene and becomes the active one.
		Assert.Equal(new[] { "Intro-Art", "Intro-Main" }, loadOrder);
		Assert.Equal("Intro-Main", SceneManager.GetActiveScene().name);
		// LoadingEnded fires once for the whole level, not once per scene.
		Assert.Equal(1, ended);
		Assert.Same(boot.IntroLevel, boot.CurrentLevelDefinition.Get());
		Assert.True(boot.IntroLevel.GetHasProgress());
	}

	[Fact]
	public void J03_TriggersDifficultyAndReload_LoadAndUnloadSharedScenes()
	{
		BootScene boot = BootScene.Create();
		// Shared is listed by both the intro and the lab level.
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
		// After two loads have ended, LoadingStarted has been raised only once.
		Assert.Equal(1, started);

		trigger.m_Definition = boot.IntroLevel;
		trigger.m_UnloadOthers = false;
		trigger.TriggerLevelLoad();
		Assert.True(EngineDriver.RunUntil(() => ended == 3));
		// Setting the difficulty to Hard makes another load end that brings in Intro-Hard, whose
		// flags exclude only EASY and NORMAL.
		boot.Difficulty.Set("Hard");
		Assert.True(EngineDriver.RunUntil(() => ended == 4));
		Assert.True(Loaded("Intro-Hard"));
		// Unloading the intro keeps Shared, since the lab level still holds it.
		trigger.TriggerLevelUnload();
		Assert.True(EngineDriver.RunUntil(() => ended == 5));
		Assert.True(Loaded("Shared") && !Loaded("Intro-Main"));
		trigger.m_Definition = lab;
		trigger.TriggerLevelUnload();
		// Unloading the lab removes the last level holding Shared, so it goes too.
		Assert.True(EngineDriver.RunUntil(() => ended == 6));
		Assert.False(Loaded("Shared") || Loaded("Lab-Main"));

		boot.LevelSystem.ResetGame();
		// ResetGame leaves the Boot scene as the only scene.
		Assert.Equal("Boot", SceneManager.GetSceneAt(0).name);
		Assert.Equal(1, SceneManager.sceneCount);
	}

	[Fact]
	public void J03_LoadingALoadedLevelAgain_OneUnloadStillUnloadsIt_AndAResetMidUnloadLetsTheNextLoadEnd()
	{
		BootScene boot = BootScene.Create();
		PzLevelSystemAsset system = boot.LevelSystem;
		int ended = 0;
		boot.LoadingEnded.Register(new BootScene.Listener(() => ended++));
		EngineDriver.Step();

		system.LoadDefinition(boot.IntroLevel, false);
		Assert.True(EngineDriver.RunUntil(() => ended == 1));
		// The level is already loaded; loading it again and then unloading once must still remove
		// both of its scenes.
		system.LoadDefinition(boot.IntroLevel, false);
		system.UnloadDefinition(boot.IntroLevel);
		Assert.True(EngineDriver.RunUntil(() => ended == 2));
		Assert.False(Loaded("Intro-Main") || Loaded("Intro-Art"));

		system.LoadDefinition(boot.IntroLevel, false);
		Assert.True(EngineDriver.RunUntil(() => ended == 3));
		system.UnloadDefinition(boot.IntroLevel);
		EngineDriver.Step();
		Assert.True(system.IsUnloading);
		// The reset comes while the unload is still running.
		system.ResetGame();
		// The boot scene loads again with its own level controller.
		var go = new GameObject("LevelController");
		// The controller is wired to the same system and ready event before it wakes, as the
		// reloaded boot scene would do; the next load must still end despite the interrupted
		// unload.
		go.SetActive(false);
		var controller = go.AddComponent<PzLevelController>();
		controller.m_System = system;
		controller.m_GameReadyEvent = boot.GameReadyEvent;
		go.SetActive(true);
		system.LoadDefinition(boot.IntroLevel, false);
		Assert.True(EngineDriver.RunUntil(() => ended == 4));
		Assert.True(Loaded("Intro-Main") && Loaded("Intro-Art"));
	}

	/// <summary>
	/// Holds one object of each kind of saved state, so the second build's objects can be compared
	/// with what the first build saved.
	/// </summary>
	class Level
	{
		public BootScene Boot;
		public PzPuzzleAsset Puzzle;
		public PzCutsceneAsset Cutscene;
		public FyIntegerAsset Coins;
		public FyFloatAsset Volume;
		public FyStringAsset Motto;
		public PzInventoryItem Key;
		public AudioCollectible Memory;
		public PzWaypoint Waypoint;
		public PzItemHolder Holder;
	}

	static T Interaction<T>(string name, FyInteractableSystemAsset system) where T : FyInteraction
	{
		var go = new GameObject(name);
		// The object stays inactive so callers can set fields before the interaction wakes;
		// callers must activate it themselves.
		go.SetActive(false);
		go.AddComponent<BoxCollider>();
		T interaction = go.AddComponent<T>();
		interaction.m_InteractableSystem = system;
		// The object itself, with its BoxCollider, serves as both detection and collision object.
		interaction.m_DetectionObject.SetToValue(go);
		interaction.m_CollisionObject.SetToValue(go);
		return interaction;
	}

	/// <summary>The boot scene and an intro level with one of each kind of saved state, as both starts build them.</summary>
	static Level Build(bool newHolder = false)
	{
		var level = new Level { Boot = BootScene.Create() };
		PzLevelSerializationAsset intro = level.Boot.IntroSerialization;
		level.Puzzle = BootScene.Asset<PzPuzzleAsset>("Puzzle");
		BootScene.AssetGUID(level.Puzzle);
		level.Puzzle.GenerateSubAssets();
		level.Cutscene = BootScene.Asset<PzCutsceneAsset>("Cutscene");
		BootScene.AssetGUID(level.Cutscene);
		level.Cutscene.m_HasPlayed = BootScene.Variable<FyBooleanAsset, bool>("Cutscene-HasPlayed", false);
		level.Cutscene.m_IsPlaying = BootScene.Variable<FyBooleanAsset, bool>("Cutscene-IsPlaying", false);
		level.Cutscene.m_Timeline = BootScene.Asset<TimelineAsset>("Cutscene-Timeline");
		level.Cutscene.m_Director = new GameObject("Director").AddComponent<PlayableDirector>();
		level.Coins = BootScene.Variable<FyIntegerAsset, int>("Coins", 0);
		level.Volume = BootScene.Variable<FyFloatAsset, float>("Volume", 0f);
		level.Motto = BootScene.Variable<FyStringAsset, string>("Motto", "");
		level.Key = BootScene.Asset<PzInventoryItem>("Key");
		BootScene.AssetGUID(level.Key);
		// The key's prefab carries a PzPhysicalItem and stays inactive.
		level.Key.m_ItemPrefab = new GameObject("KeyPrefab", typeof(PzPhysicalItem));
		level.Key.m_ItemPrefab.SetActive(false);
		level.Memory = BootScene.Asset<AudioCollectible>("Memory");
		BootScene.AssetGUID(level.Memory);
		intro.m_PuzzleAssets.m_Value = new Object[] { level.Puzzle };
		intro.m_CutsceneAssets.m_Value = new Object[] { level.Cutscene };
		intro.m_Variables.m_Value = new Object[] { level.Coins, level.Volume, level.Motto };
		intro.m_AvailableItems.m_Value = new Object[] { level.Key };
		intro.m_InventoryAsset.m_Capacity = 4;

		var system = BootScene.Asset<FyInteractableSystemAsset>("InteractableSystem");
		level.Waypoint = new GameObject("Waypoint").AddComponent<PzWaypoint>();
		BootScene.AssetGUID(level.Waypoint);
		var interaction = Interaction<PzWaypointInteraction>("WaypointInteraction", system);
		interaction.m_Waypoint = level.Waypoint;
		interaction.gameObject.SetActive(true);
		intro.m_WaypointInteractionsAsset.Register(interaction.gameObject);
		// The holders collection is read by field name through BootScene.Get.
		var holders = (FyCollectionAsset)BootScene.Get(intro, "m_ItemHoldersAsset");
		// The added holder is registered before Holder, so restoring must skip an entry with no
		// saved state and still reach Holder.
		if (newHolder)
		{
			// A holder added after the save has no saved state; the holders after it are still restored.
			PzItemHolder added = Interaction<PzItemHolder>("NewHolder", system);
			BootScene.AssetGUID(added);
			added.m_Occupied = BootScene.Variable<FyBooleanAsset, bool>("NewHolder-Occupied", false);
			added.gameObject.SetActive(true);
			holders.Register(added.gameObject);
		}
		level.Holder = Interaction<PzItemHolder>("Holder", system);
		BootScene.AssetGUID(level.Holder);
		level.Holder.m_TargetInventory = intro.m_InventoryAsset;
		level.Holder.m_ItemParent = level.Holder.transform;
		level.Holder.m_Occupied = BootScene.Variable<FyBooleanAsset, bool>("Holder-Occupied", false);
		level.Holder.gameObject.SetActive(true);
		holders.Register(level.Holder.gameObject);
		return level;
	}

	[Fact]
	public void J04_Save_WritesWhatTheNextStartRestores()
	{
		// In de-DE the decimal separator is a comma, so 1.5 only round-trips if the save does not
		// format floats with the current culture.
		CultureInfo.CurrentCulture = new CultureInfo("de-DE");
		Level first = Build();
		Assert.True(StartLevel(first.Boot));
		first.Puzzle.DoActivate();
		first.Puzzle.DoComplete();
		first.Cutscene.m_HasPlayed.Set(true);
		first.Coins.Set(7);
		first.Volume.Set(1.5f);
		// Quotes, brackets, braces, a comma and a colon are all JSON syntax characters and must
		// survive the save as plain text.
		first.Motto.Set("He said \"hi\" [ok] {x}, a:b");
		first.Boot.IntroSerialization.m_InventoryAsset.AddItem(first.Key);
		first.Holder.Deliver(first.Key);
		first.Boot.IntroSerialization.m_CurrentWaypointAsset.Set(first.Waypoint);
		first.Boot.GameSerialization.SetCollected(first.Memory);
		first.Boot.SaveEvent.Invoke();
		EngineDriver.Reset();

		// The second start adds a holder that the first save never saw.
		Level next = Build(newHolder: true);
		Assert.True(StartLevel(next.Boot));
		PzLevelSerializationAsset intro = next.Boot.IntroSerialization;
		Assert.True(next.Boot.IntroLevel.GetHasProgress());
		Assert.True(next.Puzzle.IsCompleted);
		Assert.True(next.Cutscene.HasPlayed);
		Assert.Equal(7, next.Coins.Get());
		Assert.Equal(1.5f, next.Volume.Get());
		Assert.Equal("He said \"hi\" [ok] {x}, a:b", next.Motto.Get());
		Assert.Same(next.Key, intro.m_InventoryAsset.GetItem(0));
		Assert.Same(next.Key, next.Holder.CurrentItem);
		Assert.True(next.Holder.m_Occupied.Get());
		Assert.Same(next.Waypoint, intro.m_CurrentWaypointAsset.Get());
		Assert.True(next.Boot.GameSerialization.IsCollected(next.Memory));

		next.Boot.GameSerialization.OnGameFinished();
		// Finishing the game marks the intro level completed.
		Assert.True(next.Boot.IntroLevel.GetCompleted());
		next.Boot.GameSerialization.ClearData();
		// ClearData removes save.json from the persistent data path.
		Assert.False(File.Exists(Path.Combine(Application.persistentDataPath, "save.json")));
	}

	[Fact]
	public void J04_JSONTraverse_AMissingKeyOrIndexLeavesThePositionWhereItWas()
	{
		FyJSONObject json = FyJSONObject.Deserialize("{\"Levels\": {\"Intro\": [1, 2]}}");
		// The missing key and the out-of-range index 5 are skipped, so the path resolves as
		// Levels, Intro, index 1, giving 2.
		Assert.Equal(2, (int)json.Traverse("Levels", "Missing", "Intro", 5, 1));
		// A path whose only step is missing returns null.
		Assert.Null(json.Traverse("Missing"));
	}

	[Fact]
	public void J04_HolderItemNoLongerAvailable_LoadsEmpty_AndAFlagWithoutItemSavesEmpty()
	{
		Level first = Build();
		Assert.True(StartLevel(first.Boot));
		first.Holder.Deliver(first.Key);
		first.Boot.SaveEvent.Invoke();
		EngineDriver.Reset();

		Level next = Build();
		// With no available items, the saved key cannot be matched to an item.
		next.Boot.IntroSerialization.m_AvailableItems.m_Value = new Object[0];
		Assert.True(StartLevel(next.Boot));
		Assert.Null(next.Holder.CurrentItem);
		// The holder then loads empty, with its occupied flag false.
		Assert.False(next.Holder.m_Occupied.Get());

		// The flag is set with no item held; after a save and restart the flag comes back false.
		next.Holder.m_Occupied.Set(true);
		next.Boot.SaveEvent.Invoke();
		EngineDriver.Reset();
		Level last = Build();
		Assert.True(StartLevel(last.Boot));
		Assert.False(last.Holder.m_Occupied.Get());
	}
}
