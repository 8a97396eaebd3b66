/*
 * Drives a puzzle selector purely through the assets it listens to: a crystal flag, a notch count,
 * a rotation speed and an evaluation event. It then reads back the three puzzle flags the selector
 * writes and the rotation sound it plays. The constructor sets the selector's private fields by
 * name while its object is inactive, then activates it. The second test destroys that object and
 * checks that the flags stop following their inputs.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class J62_PuzzleSelectorTests : GameTest
{
	readonly FyBooleanAsset m_Crystal;
	readonly FyIntegerAsset m_Notch;
	readonly FyFloatAsset m_Speed;
	readonly FyFloatAsset m_AudioSpeed;
	readonly FyEventAsset m_Evaluate;
	readonly FyBooleanAsset[] m_Puzzles = new FyBooleanAsset[3];
	/// <summary>
	/// Added to the same object as the selector, so destroying this game object in the second test
	/// destroys the selector too.
	/// </summary>
	readonly FyAudioPlayer m_Audio;

	/// <summary>A selector over three puzzle flags, turned by a notch dial with a crystal socket, and its rotation sound.</summary>
	public J62_PuzzleSelectorTests()
	{
		var go = new GameObject("Selector");
		go.SetActive(false);
		var selector = go.AddComponent<PuzzleSelector>();
		m_Audio = go.AddComponent<FyAudioPlayer>();
		m_Audio.m_AudioAsset = Asset<FyAudioAsset>();
		m_Audio.m_AudioAsset.m_Event = "event:/Selector/Rotate";
		BootScene.Set(selector, "m_IsCrystalInsertedBoolean", m_Crystal = Asset<FyBooleanAsset>("Crystal"));
		BootScene.Set(selector, "m_NotchCountInteger", m_Notch = Asset<FyIntegerAsset>("Notch"));
		BootScene.Set(selector, "m_RotationSpeed", m_Speed = Asset<FyFloatAsset>("Speed"));
		BootScene.Set(selector, "m_AudioRotationSpeed", m_AudioSpeed = Asset<FyFloatAsset>("AudioSpeed"));
		BootScene.Set(selector, "m_AudioMaxRotationSpeed", 90f);
		BootScene.Set(selector, "m_EvaluationEvents", new[] { m_Evaluate = Asset<FyEventAsset>("Evaluate") });
		for (int i = 0; i < 3; i++) m_Puzzles[i] = Asset<FyBooleanAsset>("Puzzle" + i);
		BootScene.Set(selector, "m_PuzzleActiveBooleans", m_Puzzles);
		BootScene.Set(selector, "m_RotationAudioPlayer", m_Audio);
		go.SetActive(true);
	}

	/// <summary>
	/// Snapshot of the three flags in index order, compared against whole expected patterns.
	/// </summary>
	bool[] Active() { return m_Puzzles.Select(p => p.Get()).ToArray(); }

	[Fact]
	public void J62_PuzzleSelector_WithTheCrystalIn_TheNotchTurnsOnExactlyOnePuzzle_AndTheTurnIsHeard()
	{
		m_Notch.Set(1);
		Assert.Equal(new[] { false, false, false }, Active());
		m_Crystal.SetValue(true);
		Assert.Equal(new[] { false, true, false }, Active());
		// With three flags, notch 5 is expected to select index 2 and clear index 1.
		m_Notch.Set(5);
		Assert.Equal(new[] { false, false, true }, Active());

		// The expected audio speed of 0.5 is 45 / 90, the speed's magnitude over the 90 set as the
		// maximum, so the sign is dropped.
		m_Speed.Set(-45f);
		EngineDriver.Step();
		Assert.True(m_Audio.IsPlaying);
		Assert.Equal(0.5f, m_AudioSpeed.Get());
		m_Speed.Set(0f);
		EngineDriver.Step();
		Assert.False(m_Audio.IsPlaying);
		Assert.Equal(0f, m_AudioSpeed.Get());

		// Evaluation rewrites the flags from the crystal and the notch, undoing a flag set by
		// hand.
		m_Puzzles[0].SetValue(true);
		m_Evaluate.Invoke();
		Assert.Equal(new[] { false, false, true }, Active());
		m_Crystal.SetValue(false);
		Assert.Equal(new[] { false, false, false }, Active());
	}

	[Fact]
	public void J62_ADestroyedSelector_StopsListeningToTheCrystalNotchAndEvents()
	{
		// With the notch still at 0, this lights index 0, the state every later change must leave
		// untouched once the selector is gone.
		m_Crystal.SetValue(true);
		Object.Destroy(m_Audio.gameObject);
		EngineDriver.Step();
		m_Notch.Set(2);
		m_Crystal.SetValue(false);
		m_Crystal.SetValue(true);
		m_Evaluate.Invoke();
		Assert.Equal(new[] { true, false, false }, Active());
	}
}
