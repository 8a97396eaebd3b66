/*
 * Tests a three-ring lens puzzle with a clockwise and an anticlockwise press per ring. Each press
 * calls its button, and the button's events call the matching ring turn on the puzzle. The puzzle
 * is activated uncharged, after its root. Tests click presses and give the rings 40 frames to
 * finish turning. They then read each ring's notch, the charge beams, the lens charge flags, the
 * solve count and the direction indicator's mask offset.
 */
using System;
using UnityEngine;
using UnityEngine.Events;
using Xunit;

/// <summary>
/// Three linked rings, each with a lens and a clockwise / anticlockwise press pair under the puzzle; each press
/// calls its button, whose events turn the ring (and the linked ones). The lenses must be aimed at the charger
/// first (notches 1, 2, 3), then at their exits (notches 0, 2, 3).
/// </summary>
public class J67_RingLensBeamTests : GameTest
{
	readonly InputRig m_Rig;
	readonly SequenceRotationPuzzle m_Puzzle;
	readonly SequenceRotationDirectionIndicator m_Indicator;
	/// <summary>
	/// Counts solve events through a listener registered in the constructor.
	/// </summary>
	int m_Solved;

	/// <summary>
	/// A sequence with no entries, used wherever the puzzle's lenses or buttons need one to play.
	/// </summary>
	static FySequence Sequence(GameObject go) { var s = go.AddComponent<FySequence>(); s.m_Entries = new FySequence.Entry[0]; return s; }

	/// <summary>
	/// Ring 0's presses sit at x -2, ring 1's at x 0 and ring 2's at x 2. The clockwise press is
	/// above at y 1 and the anticlockwise one below at y -1, all at z 6.
	/// </summary>
	static Vector3 PressAt(int ring, bool clockwise) { return new Vector3(2f * ring - 2f, clockwise ? 1f : -1f, 6f); }

	public J67_RingLensBeamTests()
	{
		m_Rig = new InputRig();
		var root = new GameObject("Rings");
		root.SetActive(false);
		m_Puzzle = root.AddComponent<SequenceRotationPuzzle>();
		m_Puzzle.m_SolveEvent = Asset<FyEventAsset>("Solved");
		m_Puzzle.m_SolveEvent.Register(new BootScene.Listener(() => m_Solved++));
		m_Puzzle.m_BeamPreset = new GameObject("Beam").AddComponent<LineRenderer>();
		m_Puzzle.m_ChargerOriginExit = new[] { new GameObject("ChargerOrigin").transform, new GameObject("ChargerExit").transform };
		foreach (string audio in new[] { "audio_ButtonPress", "audio_BeamOn", "audio_FlapCharged", "audio_FlapOpens", "audio_Solved", "audio_BeamMiss" })
			BootScene.Set(m_Puzzle, audio, Asset<FyAudioAsset>(audio));
		BootScene.Set(m_Puzzle, "m_StartCharged", false);
		var indicatorObject = new GameObject("Indicator");
		indicatorObject.AddComponent<MeshRenderer>();
		m_Indicator = indicatorObject.AddComponent<SequenceRotationDirectionIndicator>();
		// Lens i charges at notch charge[i] and exits at notch exit[i].
		int[] charge = { 1, 2, 3 }, exit = { 0, 2, 3 };
		Action<bool>[] turn = { m_Puzzle.PlayerClickedOuter, m_Puzzle.PlayerClickedMiddle, m_Puzzle.PlayerClickedInner };
		for (int i = 0; i < 3; i++)
		{
			var ring = new GameObject("Ring" + i).transform;
			var lens = new GameObject("Lens" + i);
			lens.transform.parent = ring;
			for (int s = 0; s < 3; s++) Sequence(lens);
			m_Puzzle.m_AllRings.Add(new SequenceRotationPuzzle.SequenceRing { m_Transform = ring });
			m_Puzzle.m_AllLenses.Add(new SequenceRotationPuzzle.SequenceLense { m_Transform = lens.transform, chargeNotch = charge[i], exitNotch = exit[i], exitTransform = new GameObject("Exit" + i).transform });
			var buttonObject = new GameObject("Button" + i);
			buttonObject.transform.parent = root.transform;
			var button = buttonObject.AddComponent<SequenceRotationButton>();
			button.m_Sequences = new[] { Sequence(buttonObject), Sequence(buttonObject) };
			m_Puzzle.m_AllButtons.Add(button);
			// Copied into a local so each lambda calls its own ring's turn.
			Action<bool> ringTurn = turn[i];
			button.PlayerClickedClockwise = Event(() => ringTurn(true));
			button.PlayerClickedCounterclockwise = Event(() => ringTurn(false));
			foreach (bool clockwise in new[] { true, false })
			{
				var press = m_Rig.Interaction<FyInteractionPress>("Press" + i + clockwise, PressAt(i, clockwise));
				press.transform.parent = root.transform;
				press.m_Complete = Event(() => button.PlayerClickedButton(clockwise));
				// Only ring 0's presses also play the indicator: right for clockwise, left for
				// anticlockwise.
				if (i == 0) press.m_Complete.m_Value.AddListener(clockwise ? (UnityAction)m_Indicator.AnimateRight : m_Indicator.AnimateLeft);
				press.gameObject.SetActive(true);
				if (clockwise) button.m_InteractionClockwise = press; else button.m_InteractionCounterclockwise = press;
			}
		}
		root.SetActive(true);
		m_Puzzle.ActivatePuzzle();
	}

	/// <summary>
	/// Forty frames at 1/60 s let a ring turn finish before the next press.
	/// </summary>
	void Press(int ring, bool clockwise) { m_Rig.Click(PressAt(ring, clockwise)); EngineDriver.Step(40, 1f / 60f); }

	int Notch(int ring) { return m_Puzzle.m_AllRings[ring].currentNotch; }

	float IndicatorOffset()
	{
		var block = new MaterialPropertyBlock();
		m_Indicator.GetComponent<Renderer>().GetPropertyBlock(block);
		return block.GetVector("_MaskTex_ST").z;
	}

	[Fact]
	public void J67_RingLensBeams_ChargeThenAimAtExits_SolvesThePuzzle()
	{
		Press(0, true);
		// Turning the outer ring clockwise moves all three rings one notch. The middle press then
		// moves the middle and inner rings, and the inner press only the inner, giving 1, 2, 3.
		Assert.Equal(new[] { 1, 1, 1 }, new[] { Notch(0), Notch(1), Notch(2) });
		Assert.Equal(0.6f, IndicatorOffset(), 3);
		Press(1, true);
		Press(2, true);
		Assert.Equal(new[] { 1, 2, 3 }, new[] { Notch(0), Notch(1), Notch(2) });
		Assert.All(m_Puzzle.m_AllLenses, lens => Assert.True(lens.isCharged));
		Assert.Equal(0, m_Solved);
		Press(0, false);
		Assert.Equal(0.1f, IndicatorOffset(), 3);
		Assert.Equal(1, m_Solved);
		Assert.All(m_Puzzle.m_AllLenses, lens => Assert.True(lens.m_beam.enabled));
		// Rings turn 45 degrees per notch about Y, so exit notches 0, 2 and 3 give 0, 90 and 135.
		Assert.Equal(new[] { 0f, 90f, 135f }, Array.ConvertAll(new[] { 0, 1, 2 }, i => (float)Math.Round(m_Puzzle.m_AllRings[i].m_Transform.localEulerAngles.y)));
	}

	[Fact]
	public void J67_PressesWaitForTheRingsToStop_AChargeMissLightsBeamsUpToTheFirstMissedLens_AndMiddleAnticlockwiseTurnsTheOuterToo()
	{
		var beams = (System.Collections.Generic.List<LineRenderer>)BootScene.Get(m_Puzzle, "m_AllChargeBeams");
		m_Rig.Click(PressAt(0, true));
		// Clicked in the same frame as the outer ring's turn, the inner press must be ignored,
		// leaving every ring at 1.
		m_Rig.Click(PressAt(2, true));
		EngineDriver.Step(40, 1f / 60f);
		Assert.Equal(new[] { 1, 1, 1 }, new[] { Notch(0), Notch(1), Notch(2) });
		// At notch 1, lens 0 meets its charge notch, so the first of four beams lights and ends at
		// lens 0. Lens 1 sits at notch 1 instead of 2 and is missed, so the remaining beams stay
		// off.
		Assert.Equal(new[] { true, false, false, false }, beams.ConvertAll(b => b.enabled));
		Assert.Equal(m_Puzzle.m_AllLenses[0].m_Transform.position, beams[0].GetPosition(1));
		Press(1, false);
		Press(1, false);
		// Two anticlockwise presses on the middle ring take it and the outer ring from 1 through 0
		// to 7. So a turn has eight notches, and 7 times 45 gives 315 degrees.
		Assert.Equal(new[] { 7, 7, 1 }, new[] { Notch(0), Notch(1), Notch(2) });
		Assert.Equal(315f, m_Puzzle.m_AllRings[0].m_Transform.localEulerAngles.y, 1);
		Assert.All(beams, b => Assert.False(b.enabled));
		Assert.DoesNotContain(m_Puzzle.m_AllLenses, lens => lens.isCharged);
	}
}
