using System.Collections.Generic;
using System.IO;
using System.Linq;
using SRDebugger.Internal;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using Object = UnityEngine.Object;

/// <summary>
/// Runs debug panel options by their shown name and checks what each reaches: saving, puzzles,
/// level loading, unlocking, memory reports and colour-blind shader state. Press requires exactly
/// one option with that name; Single throws otherwise. Logs captures every message logged while its
/// action runs and always unsubscribes, even when the action throws.
/// </summary>
public class J90_DebugMenuTests : GameTest
{
	/// <summary>Presses the debug panel's button for the action shown under this name.</summary>
	static void Press(string name) { SRDebug.Instance.Options.Single(o => o.Name == name).Invoke(); }

	/// <summary>
	/// Sub-assets are generated before the puzzle is activated or solved.
	/// </summary>
	static PzPuzzleAsset Puzzle(string name)
	{
		var puzzle = BootScene.Asset<PzPuzzleAsset>(name);
		puzzle.GenerateSubAssets();
		return puzzle;
	}

	static List<string> Logs(System.Action action)
	{
		var logs = new List<string>();
		System.Action<string, LogType> log = (text, type) => logs.Add(text);
		Debug.logged += log;
		try { action(); } finally { Debug.logged -= log; }
		return logs;
	}

	[Fact]
	public void J90_DebugMenu_EachActionReachesItsResult()
	{
		BootScene boot = BootScene.Create();
		PzLevelDefinitionAsset sandbox = BootScene.Level("Sandbox", "Sandbox-Main"), menu = BootScene.Level("MainMenu", "MainMenu-Main");
		boot.GameSerialization.m_LevelAssets.m_Value = new Object[] { boot.IntroSerialization, BootScene.LevelSerialization(sandbox), BootScene.LevelSerialization(menu) };
		int loaded = 0;
		// Each finished load adds one, so waiting for 1 and then 2 separates the two level loads.
		boot.LoadingEnded.Register(new BootScene.Listener(() => loaded++));
		EngineDriver.Step();
		// Saving creates save.json, which "Clear Save Data" later deletes.
		boot.SaveEvent.Invoke();
		string save = Path.Combine(Application.persistentDataPath, "save.json");
		Assert.True(File.Exists(save));

		PzPuzzleAsset lever = Puzzle("Lever"), dial = Puzzle("Dial"), idle = Puzzle("Idle");
		// Only lever and dial are activated. Auto-solve must complete those two, leave idle
		// incomplete, bring the active count to zero and hide the panel.
		lever.DoActivate();
		dial.DoActivate();
		SRDebug.Instance.ShowDebugPanel();
		Press("Auto Solve Puzzles");
		Assert.True(lever.IsCompleted && dial.IsCompleted);
		Assert.False(idle.IsCompleted);
		Assert.Equal(0, PzPuzzleAsset.ActivePuzzleCount);
		Assert.False(SRDebug.Instance.IsDebugPanelVisible);

		// The "Open Sandbox" and "Main Menu" options read their level definitions from these
		// Debug-prefixed resource keys.
		Resources.table["Debug-Sandbox-LevelDefinition"] = sandbox;
		Resources.table["Debug-MainMenu-LevelDefinition"] = menu;
		Press("Open Sandbox");
		Assert.True(EngineDriver.RunUntil(() => loaded == 1));
		Assert.Same(sandbox, boot.CurrentLevelDefinition.Get());
		Assert.True(SceneManager.GetSceneByName("Sandbox-Main").isLoaded);
		Press("Main Menu");
		Assert.True(EngineDriver.RunUntil(() => loaded == 2));
		Assert.Same(menu, boot.CurrentLevelDefinition.Get());
		// Loading the main menu must also unload the sandbox scene.
		Assert.True(SceneManager.GetSceneByName("MainMenu-Main").isLoaded && !SceneManager.GetSceneByName("Sandbox-Main").isLoaded);

		Press("Unlock All Levels");
		Assert.True(boot.IntroLevel.GetCompleted());
		Press("Clear Save Data");
		Assert.False(File.Exists(save));

		Assert.Contains(Logs(() => Press("Print Memory Usage")), l => l.StartsWith("=================================== MEMORY USAGE:"));

		foreach (OptionDefinition mode in SRDebug.Instance.Options.Where(o => o.Category == "Color Blind Modes"))
		{
			mode.Invoke();
			// "Normal Image" maps to NoColorBlind, and every other option name parses as the enum
			// member. The shader index equals the enum's integer value, and the keyword is on for
			// every mode except NoColorBlind.
			var expected = mode.Name == "Normal Image" ? FyColorBlind.ColorBlindMode.NoColorBlind : System.Enum.Parse<FyColorBlind.ColorBlindMode>(mode.Name);
			Assert.Equal((int)expected, Shader.GetGlobalInt("_ColorDefectIndex"));
			Assert.Equal(expected != FyColorBlind.ColorBlindMode.NoColorBlind, Shader.IsKeywordEnabled("_COLORDEFECT"));
		}
	}

	[Fact]
	public void J90_SaveActions_WithoutASerializationAsset_DoNothing()
	{
		// No BootScene.Create here, so these actions find no serialization asset, and the existing
		// file and the level stay unchanged.
		PzLevelDefinitionAsset level = BootScene.Level("Intro", "Intro-Main");
		BootScene.LevelSerialization(level);
		string save = Path.Combine(Application.persistentDataPath, "save.json");
		Directory.CreateDirectory(Application.persistentDataPath);
		File.WriteAllText(save, "{}");
		Press("Clear Save Data");
		Press("Unlock All Levels");
		Assert.True(File.Exists(save));         // no save file deleted
		Assert.False(level.GetCompleted());     // no level completed
	}

	[Fact]
	public void J90_PrintMemoryUsage_SortsIntoBuckets_AndReportsTheChangeSinceTheLastCall()
	{
		// A 4×4 RGBA32 texture counts as 64 bytes, at four bytes per pixel.
		Resources.table["Tex"] = new Texture2D(4, 4, TextureFormat.RGBA32, false);
		Resources.table["Mesh"] = new Mesh { vertices = new Vector3[2] };
		Resources.table["Clip"] = new AnimationClip();
		// The first call records the baseline snapshot that the second call's change line compares
		// against.
		MemoryUsageDebugging.PrintMemoryUsage();
		// Adding a 256-byte render texture and removing the clip gives: textures from 1 to 2 and
		// 64 to 320 bytes, meshes unchanged, clips from 1 to 0.
		Resources.table["Big"] = new RenderTexture(8, 8, 0);
		Resources.table.Remove("Clip");

		List<string> logs = Logs(MemoryUsageDebugging.PrintMemoryUsage);
		string change = logs.Single(l => l.Contains("CHANGE SINCE LAST SNAPSHOT"));
		Assert.Contains("Texture Count increased by 1. Total Texture Memory Usage increased by 256. ", change);
		Assert.Contains("Mesh Count is unchanged. ", change);
		Assert.Contains("Animation Clip Count decreased by 1. ", change);
		string usage = logs.Single(l => l.Contains("MEMORY USAGE:"));
		Assert.Contains("Texture Count = 2.00. Total Texture Memory Usage = 320.00", usage);
		Assert.Contains("Mesh Count = 1.00. Total Mesh Memory Usage = 56.00", usage);
		Assert.Contains("Animation Clip Count = 0.00.", usage);
		string list = logs.Single(l => l.StartsWith("Objects:"));
		// Objects are listed largest first: the 256-byte render texture, the 64-byte texture, then
		// the 56-byte mesh.
		Assert.StartsWith("Objects:\n#0: : 256.00 bytes - Type: UnityEngine.RenderTexture\n#1: : 64.00 bytes - Type: UnityEngine.Texture2D\n#2: : 56.00 bytes", list);
	}
}
