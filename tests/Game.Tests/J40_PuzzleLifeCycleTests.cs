/*
 * Covers the puzzle asset's life cycle as the scene sees it: activation, completion, auto-solving,
 * deactivation and reset. Each of these runs the matching object list on a PzPuzzle, whose entries
 * are event assets that write a label into m_Heard, so tests compare the order of the labels.
 * GenericPuzzleAudio is checked through the events RuntimeManager records as started and playing.
 */
using System.Collections.Generic;
using System.Linq;
using FMODUnity;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

public class J40_PuzzleLifeCycleTests : GameTest, System.IDisposable
{
	const string Snapshot = "snapshot:/Puzzle", Solved = "event:/Puzzle/Solved";
	readonly List<string> m_Heard = new List<string>();

	/// <summary>The active puzzle list is static, as in the game: none stays active for the next test.</summary>
	void System.IDisposable.Dispose()
	{
		// Walking from the end keeps the remaining indices valid, since each deactivation removes
		// its puzzle from the list.
		for (int i = PzPuzzleAsset.ActivePuzzleCount - 1; i >= 0; i--) PzPuzzleAsset.GetActivePuzzle(i).DoDeactivate();
		Dispose();
	}

	static PzPuzzleAsset Puzzle(string name)
	{
		var puzzle = BootScene.Asset<PzPuzzleAsset>(name);
		puzzle.GenerateSubAssets();
		return puzzle;
	}

	/// <summary>An event asset that notes its name when invoked.</summary>
	FyEventAsset Heard(string label)
	{
		var heard = Asset<FyEventAsset>(label);
		heard.Register(new BootScene.Listener(() => m_Heard.Add(label)));
		return heard;
	}

	/// <summary>The scene side of a puzzle: each state list invokes an event noting it; completion invokes the extra objects too.</summary>
	PzPuzzle Scene(PzPuzzleAsset asset, params Object[] alsoOnCompleted)
	{
		var go = new GameObject(asset.name);
		go.SetActive(false);
		var puzzle = go.AddComponent<PzPuzzle>();
		puzzle.m_PuzzleAsset = asset;
		puzzle.m_OnActivate.m_Value = new Object[] { Heard(asset.name + " on") };
		puzzle.m_OnDeactivate.m_Value = new Object[] { Heard(asset.name + " off") };
		// The extra objects come after the done label, so their effects follow it in m_Heard.
		puzzle.m_OnCompleted.m_Value = new Object[] { Heard(asset.name + " done") }.Concat(alsoOnCompleted).ToArray();
		puzzle.m_OnAutoSolved.m_Value = new Object[] { Heard(asset.name + " auto") };
		puzzle.m_OnReset.m_Value = new Object[] { Heard(asset.name + " reset") };
		go.SetActive(true);
		return puzzle;
	}

	static FyAudioPlayer Player(GameObject go, string path)
	{
		var player = go.AddComponent<FyAudioPlayer>();
		player.m_AudioAsset = Asset<FyAudioAsset>(path);
		player.m_AudioAsset.m_Event = path;
		return player;
	}

	static GenericPuzzleAudio Audio()
	{
		var go = new GameObject("PuzzleAudio");
		go.SetActive(false);
		var audio = go.AddComponent<GenericPuzzleAudio>();
		audio.m_PuzzleSnapshot = Player(go, Snapshot);
		audio.m_PuzzleSolvedSound = Player(go, Solved);
		go.SetActive(true);
		return audio;
	}

	static int Starts(string path) { return RuntimeManager.StartedEvents.Count(e => e == path); }

	[Fact]
	public void J40_PuzzleLifeCycle_ActivateCompleteAutoSolve_RunTheSceneListsAndThePuzzleAudio()
	{
		Audio();
		PzPuzzleAsset gate = Puzzle("Gate"), dial = Puzzle("Dial"), door = Puzzle("Door"), idle = Puzzle("Idle");
		Scene(gate);
		Scene(dial, door.ActivateEventAsset);
		Scene(door);
		var solver = new GameObject("Solver").AddComponent<PzPuzzleAutoSolver>();

		((IFyInvoke)gate.ActivateEventAsset).OnInvoke(null);
		// Gate goes through its activate event asset and Dial through the direct call; both land
		// in the active list in activation order.
		dial.DoActivate();
		Assert.Equal(new[] { gate, dial }, new[] { PzPuzzleAsset.GetActivePuzzle(0), PzPuzzleAsset.GetActivePuzzle(1) });
		Assert.True(RuntimeManager.IsPlaying(Snapshot));
		// Two active puzzles still start the snapshot only once.
		Assert.Equal(1, Starts(Snapshot));

		gate.DoComplete();
		// Activating a completed puzzle does nothing, so no second "Gate on" label follows.
		gate.DoActivate();
		// Completing runs the completed list and then deactivates, hence "done" before "off".
		Assert.Equal(new[] { "Gate on", "Dial on", "Gate done", "Gate off" }, m_Heard);
		Assert.True(gate.IsCompleted && !gate.IsActive);
		// Dial is still active, so the snapshot keeps playing.
		Assert.True(RuntimeManager.IsPlaying(Snapshot));
		Assert.Equal(1, Starts(Solved));

		// Dial's completion starts Door: only the puzzles active at the call are solved.
		m_Heard.Clear();
		((IFyInvoke)solver).OnInvoke(null);
		// Door's activation comes from Dial's completed list, so it falls between "Dial done" and
		// "Dial off"; "Dial auto" comes last.
		Assert.Equal(new[] { "Dial done", "Door on", "Dial off", "Dial auto" }, m_Heard);
		Assert.True(dial.IsCompleted && door.IsActive && !door.IsCompleted && !idle.IsCompleted);
		Assert.Equal(1, PzPuzzleAsset.ActivePuzzleCount);
		Assert.True(RuntimeManager.IsPlaying(Snapshot));
		Assert.Equal(2, Starts(Solved));

		door.DoDeactivate();
		Assert.Equal(0, PzPuzzleAsset.ActivePuzzleCount);
		// With no puzzle left active the snapshot stops, and deactivating does not complete Door.
		Assert.False(RuntimeManager.IsPlaying(Snapshot));
		Assert.False(door.IsCompleted);
	}

	[Fact]
	public void J40_Reset_KeepsTheStates_AndRestartsTheHints()
	{
		PzPuzzleAsset lever = Puzzle("Lever");
		FyStringKeyValueAsset first = Asset<FyStringKeyValueAsset>("First"), second = Asset<FyStringKeyValueAsset>("Second");
		BootScene.Set(lever, "m_FirstHintKey", first);
		BootScene.Set(lever, "m_SecondHintKey", second);
		Scene(lever);
		var hints = Asset<PzHintSystemAsset>();
		lever.DoActivate();
		Assert.Same(first, hints.GetCurrentHint(out bool isPuzzleHint));
		Assert.True(isPuzzleHint);

		// Reset runs the reset list and keeps the puzzle active and not completed. The hint
		// sequence starts over at the first hint, and the next request steps on to the second.
		lever.DoReset();
		Assert.Equal(new[] { "Lever on", "Lever reset" }, m_Heard);
		Assert.True(lever.IsActive && !lever.IsCompleted);
		Assert.Same(first, hints.GetCurrentHint(out _));
		Assert.Same(second, hints.GetCurrentHint(out _));
	}

	[Fact]
	public void J40_GenericPuzzleAudio_GoneWithItsScene_NoLongerPlays()
	{
		Object.Destroy(Audio().gameObject);
		// Object.Destroy takes effect at the end of the frame, so a step is needed before the
		// puzzle calls.
		EngineDriver.Step();
		PzPuzzleAsset lever = Puzzle("Lever");
		lever.DoActivate();
		lever.DoComplete();
		Assert.Empty(RuntimeManager.StartedEvents);
	}
}
