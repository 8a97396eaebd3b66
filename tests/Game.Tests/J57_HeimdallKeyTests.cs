/*
 * Tests the Heimdall key puzzle, which leads the player through three sword parts in turn. Only
 * the active part's collider is enabled, and releasing a dial calls OnNotchReleased to compare
 * that part's notch with its target. A correct notch plays the click cue and the part's reward
 * sequence, then passes input to the next part; after the last part, the solve event fires. Each
 * dial's current-notch asset is shared with its SwordPart, so the puzzle reads what the dial
 * writes.
 */
using System.Linq;
using FMODUnity;
using UnityEngine;
using UnityEngine.Events;
using Xunit;

public class J57_HeimdallKeyTests : GameTest
{
	const string Click = "event:/Heimdall/CorrectNotch";
	readonly InputRig m_Rig;
	readonly HeimdallInsertKeyPuzzle m_Puzzle;
	readonly FyInteractionRotate[] m_Dials = new FyInteractionRotate[3];
	readonly GameObject[] m_Rewards = new GameObject[3];
	int m_Solved;

	/// <summary>
	/// Parts sit 2 apart along x, at -2, 0 and 2, at z 5.
	/// </summary>
	static Vector3 Center(int part) { return new Vector3(2f * part - 2f, 0f, 5f); }
	/// <summary>A point on the part's front face (z 4.5), at an angle from its right axis.</summary>
	static Vector3 Rim(int part, float degrees) { return Center(part) + Vector3.back * 0.5f + Quaternion.AngleAxis(degrees, Vector3.forward) * (Vector3.right * 0.4f); }

	/// <summary>Three sword parts, each a dial of 4 notches over 0..180 whose release calls OnNotchReleased; part i rewards by enabling m_Rewards[i]. Target notches 1, 2, 1.</summary>
	public J57_HeimdallKeyTests()
	{
		m_Rig = new InputRig();
		var go = new GameObject("HeimdallKey");
		go.SetActive(false);
		m_Puzzle = go.AddComponent<HeimdallInsertKeyPuzzle>();
		m_Puzzle.audio_CorrectNotch = Asset<FyAudioAsset>();
		m_Puzzle.audio_CorrectNotch.m_Event = Click;
		var solve = Event(() => m_Solved++);
		BootScene.Set(m_Puzzle, "m_EventOnSolve", solve);
		m_Puzzle.m_AllSwordParts = new System.Collections.Generic.List<HeimdallInsertKeyPuzzle.SwordPart>();
		m_Puzzle.m_SequenceRewards = new FySequence[3];
		for (int i = 0; i < 3; i++)
		{
			FyInteractionRotate dial = m_Dials[i] = m_Rig.Interaction<FyInteractionRotate>("Part" + i, Center(i));
			dial.m_TargetTransform.SetToValue(dial.transform);
			dial.m_RotationAxis = FyMath.Axis.FORWARD;
			dial.m_NotchCount = 4;
			dial.m_Endcaps = new Vector2(0f, 180f);
			dial.m_EndcapBehavior = FyMath.EndcapBehavior.CLAMP;
			// The same asset is wrapped into the SwordPart below.
			dial.m_CurrentNotch = Asset<FyIntegerAsset>("Notch" + i);
			dial.m_Released = Event(m_Puzzle.OnNotchReleased);
			dial.gameObject.SetActive(true);
			m_Puzzle.m_AllSwordParts.Add(new HeimdallInsertKeyPuzzle.SwordPart
			{
				m_Collider = dial.GetComponent<Collider>(),
				m_targetNotch = i == 1 ? 2 : 1,
				m_currentNotch = new FyInteger { m_Asset = dial.m_CurrentNotch },
			});
			m_Rewards[i] = new GameObject("Reward" + i);
			m_Rewards[i].SetActive(false);
			// Each reward is a one-entry sequence that enables that part's reward object.
			var sequence = new GameObject("Sequence" + i).AddComponent<FySequence>();
			var entry = new FySequence.Entry { m_Action = FySequence.Action.ENABLE };
			entry.m_Object.SetToValue(m_Rewards[i]);
			sequence.m_Entries = new[] { entry };
			m_Puzzle.m_SequenceRewards[i] = sequence;
		}
		go.SetActive(true);
	}

	/// <summary>Grabs the part at its rest angle, turns it by the given degrees, holds it still and lets go.</summary>
	void Turn(int part, float degrees)
	{
		m_Rig.MouseDown(Rim(part, 0f));
		// For s from 1 to 4 the angle ramps through a quarter, a half, three quarters and all of
		// the given degrees; s from 5 to 12 repeats the full angle.
		for (int s = 1; s <= 12; s++) m_Rig.MouseMove(Rim(part, degrees * Mathf.Min(s, 4) / 4f));
		m_Rig.MouseUp();
		// Five frames let the release settle before the next step.
		EngineDriver.Step(5, 1f / 60f);
	}

	[Fact]
	public void J57_HeimdallKey_TurningEachPartToItsNotch_PlaysTheRewardsAndFiresTheSolveEvent()
	{
		m_Puzzle.OnActivatePuzzle();

		// Turning 45 degrees lands on notch 1 and 90 degrees on notch 2, matching the targets 1, 2
		// and 1.
		Turn(0, 45f);
		Turn(1, 90f);
		Turn(2, 45f);

		Assert.All(m_Rewards, r => Assert.True(r.activeSelf));
		Assert.Equal(3, RuntimeManager.StartedEvents.Count(e => e == Click));
		Assert.All(m_Dials, d => Assert.False(d.GetComponent<Collider>().enabled));
		Assert.Equal(1, m_Solved);
	}

	[Fact]
	public void J57_OnlyTheActivePartTakesInput_AndAWrongNotchLeavesItForAnotherTry()
	{
		Assert.False(m_Dials[0].GetComponent<Collider>().enabled);
		m_Puzzle.OnActivatePuzzle();
		// Part 1 is not active yet, so this turn is ignored and its notch stays at 0.
		Turn(1, 90f);
		Assert.Equal(0, m_Dials[1].m_CurrentNotch.Get());

		Turn(0, 90f);
		Assert.Equal(2, m_Dials[0].m_CurrentNotch.Get());
		Assert.False(m_Rewards[0].activeSelf);
		Assert.True(m_Dials[0].GetComponent<Collider>().enabled);

		// From notch 2, turning back 45 degrees reaches the target notch 1.
		Turn(0, -45f);
		Assert.True(m_Rewards[0].activeSelf);
		Assert.False(m_Dials[0].GetComponent<Collider>().enabled);
		Assert.True(m_Dials[1].GetComponent<Collider>().enabled);
		Assert.Equal(0, m_Solved);
	}
}
