/*
 * Exercises level selection against a boot scene with three levels, A, B and C, each loading its
 * own main scene. The level reel builds one frame per listed level and pans between them with a
 * timed routine. It shows Play for a level other than the current one and Restart for the current
 * one, and routes Restart through a confirmation window. Every loaded scene name is recorded, so
 * repeated loads of one level can be counted. A debug selector builds a button per build-list
 * level and loads the level whose button raised the shared press event.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class J83_LevelSelectTests : GameTest
{
	readonly BootScene m_Boot;
	readonly InputRig m_Rig;
	readonly PzLevelDefinitionAsset m_A, m_B, m_C;
	/// <summary>
	/// Names of scenes as they finish loading, appended by the sceneLoaded hook added in the
	/// constructor.
	/// </summary>
	readonly List<string> m_Loaded = new List<string>();

	public J83_LevelSelectTests()
	{
		m_Boot = BootScene.Create();
		m_Rig = new InputRig();
		m_A = BootScene.Level("A", "A-Main");
		m_B = BootScene.Level("B", "B-Main");
		m_C = BootScene.Level("C", "C-Main");
		// The game serialization lists the intro first and then the three levels, giving the level
		// system every level it can load.
		m_Boot.GameSerialization.m_LevelAssets.m_Value = new Object[] { m_Boot.IntroSerialization, BootScene.LevelSerialization(m_A), BootScene.LevelSerialization(m_B), BootScene.LevelSerialization(m_C) };
		SceneManager.sceneLoaded += (scene, mode) => m_Loaded.Add(scene.name);
		EngineDriver.Step();
	}

	/// <summary>
	/// Builds a reel on an inactive object with every field it reads set, then activates it. The
	/// frame prefab is 250 units wide, which sets the pan distance.
	/// </summary>
	UILevelReel Reel()
	{
		var frame = new GameObject("Frame", typeof(RectTransform));
		frame.SetActive(false);
		((RectTransform)frame.transform).sizeDelta = new Vector2(250f, 400f);
		var look = frame.AddComponent<UILevelFrame>();
		// The same Text, registrar and Image fill several frame fields at once; the tests check
		// layout and loading, not each field's look.
		look.m_LevelNumberText = look.m_CollectiblesStatus = frame.AddComponent<Text>();
		look.m_LevelNameText = look.m_StatusText = frame.AddComponent<FyLocalizationRegistrar>();
		look.m_LevelNameText.m_Text.SetToValue(look.m_LevelNumberText);
		look.m_HeaderBackground = look.m_BorderGlow = look.m_LevelBackgroundImage = look.m_CollectibleSprite = frame.AddComponent<Image>();
		look.m_LockedObject = new GameObject("Locked");

		var go = new GameObject("Reel", typeof(RectTransform));
		go.SetActive(false);
		var reel = go.AddComponent<UILevelReel>();
		reel.m_LevelSystem = m_Boot.LevelSystem;
		reel.m_CollectiblesSystem = Asset<PzCollectibleSystemAsset>();
		BootScene.Set(reel.m_CollectiblesSystem, "m_Segments", new[] { new PzCollectibleSystemAsset.CollectiblesSegment(), new PzCollectibleSystemAsset.CollectiblesSegment() });
		// Reel order is A, C, B, so two pans right from A reach B.
		reel.m_Levels = new[] { m_A, m_C, m_B };
		reel.m_LevelFramePrefab = frame;
		reel.m_Root = (RectTransform)new GameObject("Root", typeof(RectTransform)).transform;
		reel.m_Spacing = 30f;
		reel.m_SizeFalloff = AnimationCurve.Linear(0f, 1f, 1f, 0.5f);
		reel.m_VelocityAsset = Asset<FyFloatAsset>();
		reel.m_CurrentPosition = Asset<FyVector2Asset>();
		// Interactions come from the input rig at distinct positions; only the pan interaction is
		// activated here.
		reel.m_PanInteraction = m_Rig.Interaction<FyInteractionPan>("Pan", new Vector3(0f, 0f, 5f));
		reel.m_PanInteraction.m_CurrentValue = Asset<FyVector2Asset>();
		reel.m_PanInteraction.gameObject.SetActive(true);
		reel.m_PanLeft = m_Rig.Interaction<FyInteractionPress>("Left", new Vector3(-3f, 0f, 5f));
		reel.m_PanRight = m_Rig.Interaction<FyInteractionPress>("Right", new Vector3(3f, 0f, 5f));
		reel.m_PanTime = 0.5f;
		reel.m_PanTransitionCurve = AnimationCurve.Linear(0f, 0f, 1f, 1f);
		reel.m_PanStartEvent = Asset<FyEventAsset>("PanStart");
		reel.m_PanEndEvent = Asset<FyEventAsset>("PanEnd");
		reel.m_PlayButton = new GameObject("Play").AddComponent<Button>();
		reel.m_RestartButton = new GameObject("Restart").AddComponent<Button>();
		reel.m_ConfirmationWindow = new GameObject("Confirm").AddComponent<UIConfirmationWindow>();
		BootScene.Set(reel.m_ConfirmationWindow, "m_RootWindow", new GameObject("Window"));
		BootScene.Set(reel.m_ConfirmationWindow, "m_Confirm", new GameObject("Yes").AddComponent<Button>());
		BootScene.Set(reel.m_ConfirmationWindow, "m_Decline", new GameObject("No").AddComponent<Button>());
		reel.m_AppendFrameButtons = new GameObject[0];
		reel.m_PausedState = BootScene.Variable<FyBooleanAsset, bool>("Paused", true);
		go.SetActive(true);
		return reel;
	}

	[Fact]
	public void J83_LevelReel_PansToALevel_PlayLoadsIt_RestartAfterConfirmReloadsIt()
	{
		m_Boot.CurrentLevelDefinition.SetValue(m_A);
		UILevelReel reel = Reel();
		reel.Refresh();
		Assert.Equal(3, reel.m_Root.childCount);
		Assert.False(reel.m_PlayButton.gameObject.activeSelf); // A is being played
		Assert.True(reel.m_RestartButton.gameObject.activeSelf);

		reel.DoPanDirection(true);
		// After one pan right, the reel rests on C, which is not the current level, so Play
		// appears.
		Assert.True(EngineDriver.RunUntil(() => reel.m_PlayButton.gameObject.activeSelf, 120));
		reel.DoPanDirection(true);
		// The scroll routine field turns null once the second pan finishes, so positions are read
		// after the reel settles.
		Assert.True(EngineDriver.RunUntil(() => BootScene.Get(reel, "m_ScrollRoutine") == null, 120));
		Assert.Equal(-560f, reel.m_Root.anchoredPosition.x, 2);     // two frames of 250 + spacing 30
		Assert.Equal(-560f, reel.m_CurrentPosition.Get().x, 2);
		Assert.False(reel.m_RestartButton.gameObject.activeSelf);

		reel.m_PlayButton.onClick.Invoke();
		// Play makes B the current level and loads B-Main.
		Assert.True(EngineDriver.RunUntil(() => SceneManager.GetSceneByName("B-Main").isLoaded, 600));
		Assert.Same(m_B, m_Boot.CurrentLevelDefinition.Get());
		Assert.True(EngineDriver.RunUntil(() => (int)BootScene.Get(m_Boot.LevelSystem, "m_nScenesLoading") == 0, 600)); // the system has seen it load

		// Refresh picks up B as the current level before Restart is used.
		reel.Refresh();
		reel.m_RestartButton.onClick.Invoke();
		var window = (GameObject)BootScene.Get(reel.m_ConfirmationWindow, "m_RootWindow");
		Assert.True(window.activeSelf);
		((Button)BootScene.Get(reel.m_ConfirmationWindow, "m_Confirm")).onClick.Invoke();
		Assert.False(window.activeSelf);
		// Confirming reloads B-Main, so its name appears twice in the load record.
		Assert.True(EngineDriver.RunUntil(() => m_Loaded.FindAll(s => s == "B-Main").Count == 2, 600));
	}

	[Fact]
	public void J83_LevelReel_VelocityFallsBackToZeroOnceTheReelStops()
	{
		m_Boot.CurrentLevelDefinition.SetValue(m_A);
		UILevelReel reel = Reel();
		reel.Refresh();
		// Nudging the root off its resting place makes the reel move. After 60 steps, its velocity
		// must be back near zero.
		reel.m_Root.anchoredPosition = new Vector2(-10f, 0f);
		for (int i = 0; i < 60; i++) EngineDriver.Step();
		Assert.InRange(reel.m_VelocityAsset.Get(), -0.5f, 0.5f);
	}

	[Fact]
	public void J83_DebugSceneSelector_BuildsAButtonPerLevel_AndThePressedOneLoads()
	{
		var buildList = Asset<PzBuildListDefinitionAsset>();
		// The build list holds only A and B, so two buttons are expected.
		BootScene.Set(buildList, "m_LevelDefinitions", new List<PzLevelDefinitionAsset> { m_A, m_B });
		var prefab = new GameObject("LevelButton");
		prefab.AddComponent<BoxCollider>();
		prefab.AddComponent<Text>();
		var pressed = Asset<FyEventAsset>("LevelButtonPressed");
		var press = m_Rig.Interaction<FyInteractionPress>("Press", Vector3.zero);
		// The press interaction is a child of the prefab, so each built button carries its own
		// copy.
		press.transform.SetParent(prefab.transform);
		press.gameObject.SetActive(true);

		var go = new GameObject("DebugSelector");
		go.SetActive(false);
		var selector = go.AddComponent<DebugSceneSelector>();
		selector.m_BuildList = buildList;
		selector.m_LevelSystem = m_Boot.LevelSystem;
		selector.m_LevelButtonPressedEvent = pressed;
		selector.m_LevelButtonPrefab = prefab;
		selector.m_LayoutParent = go.transform;
		go.SetActive(true);
		EngineDriver.Step();

		Assert.Equal(2, go.transform.childCount);
		// Child 1 is B, following the build list order.
		Assert.Equal("B", go.transform.GetChild(1).GetComponentInChildren<Text>().text);
		// The button's press raises the shared event with itself as the trigger, as its completion wiring does.
		pressed.Invoke(go.transform.GetChild(1).GetComponentInChildren<FyInteractionPress>());
		Assert.Same(m_B, m_Boot.CurrentLevelDefinition.Get());
		Assert.True(EngineDriver.RunUntil(() => SceneManager.GetSceneByName("B-Main").isLoaded, 600));
	}
}
