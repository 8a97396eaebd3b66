/*
 * Tests an untangle-wires board built in code: three columns each holding one tile, and two pivots
 * each carrying a press button. A press completion calls the button, then replays a sequence that
 * turns the pivot 180 degrees and reports the end. The root sits at z 5, turned -90 degrees about
 * X, which maps a tile's local back offset to one unit down in world space; that is why every
 * expected tile has y -1. Tests click buttons and step a second of frames for the half-second
 * turn. They then check tile positions, the solve count, the solve sound and whether the button
 * colliders are enabled.
 */
using System.Collections.Generic;
using FMODUnity;
using UnityEngine;
using Xunit;

public class J64_UntangleWiresTests : GameTest
{
	readonly InputRig m_Rig;
	readonly PuzzleUntangleWires m_Puzzle;
	readonly PuzzleUntangleButton[] m_Buttons = new PuzzleUntangleButton[2];
	/// <summary>
	/// Incremented by a listener on the solve event.
	/// </summary>
	int m_Solves;

	/// <summary>
	/// A 2 x 1 board facing the camera: three columns, a tile in each, and a button between each pair
	/// whose press turns its pivot half a turn in a sequence that ends by calling SequenceEnded.
	/// Button 0 is pressed at start-up.
	/// </summary>
	public J64_UntangleWiresTests()
	{
		m_Rig = new InputRig();
		var root = new GameObject("Untangle");
		root.SetActive(false);
		root.transform.position = new Vector3(0f, 0f, 5f);
		root.transform.rotation = Quaternion.Euler(-90f, 0f, 0f);
		m_Puzzle = root.AddComponent<PuzzleUntangleWires>();
		m_Puzzle.m_GridSize = new Vector2Int(2, 1);
		m_Puzzle.m_HorizontalGap = m_Puzzle.m_VerticalGap = 1f;
		m_Puzzle.m_SolveEvent = Asset<FyEventAsset>("Solved");
		m_Puzzle.m_SolveEvent.Register(new BootScene.Listener(() => m_Solves++));
		m_Puzzle.audio_Rotate = Asset<FyAudioAsset>();
		m_Puzzle.audio_Rotate.m_Event = "event:/Untangle/Rotate";
		m_Puzzle.audio_Solve = Asset<FyAudioAsset>();
		m_Puzzle.audio_Solve.m_Event = "event:/Untangle/Solve";
		// The first test expects this start-up press to leave pivot 0 unturned while tiles 0 and 1
		// already sit swapped.
		m_Puzzle.m_InitialButtonsToPress = new List<int> { 0 };
		for (int i = 0; i < 3; i++)
		{
			var column = new GameObject("Column" + i).transform;
			column.SetParent(root.transform, false);
			var tile = new GameObject("Tile" + i);
			tile.transform.SetParent(column, false);
			tile.transform.localPosition = Vector3.back;
			m_Puzzle.m_AllColumns.Add(column);
			m_Puzzle.m_AllTiles.Add(tile);
		}
		for (int i = 0; i < 2; i++)
		{
			var pivot = new GameObject("Pivot" + i);
			pivot.transform.SetParent(root.transform, false);
			m_Puzzle.m_AllButtons.Add(pivot.transform);
			var press = m_Rig.Interaction<FyInteractionPress>("Button" + i, Vector3.zero);
			// The default box collider is replaced by a sphere stored as the button's collider.
			// The tests expect that collider to be off after a solve and on again after a wrong
			// swap.
			Object.DestroyImmediate(press.GetComponent<BoxCollider>());
			press.transform.SetParent(pivot.transform, false);
			var button = m_Buttons[i] = press.gameObject.AddComponent<PuzzleUntangleButton>();
			button.m_Collider = press.gameObject.AddComponent<SphereCollider>();
			// An empty curve over 0.5 s; after 60 steps of 1/60 s the half turn and its end event
			// have both run.
			var turn = new FySequence.Entry { m_Action = FySequence.Action.ROTATE, m_ValueType = FySequence.ValueType.OFFSET, m_TargetValue = new Vector3(0f, 0f, 180f), m_DurationSpeedTime = 0.5f, m_Curve = new AnimationCurve() };
			turn.m_Object.SetToValue(pivot);
			var end = new FySequence.Entry { m_Action = FySequence.Action.EVENT, m_Event = Event(button.SequenceEnded) };
			end.m_Object.SetToValue(pivot);
			var sequence = pivot.AddComponent<FySequence>();
			sequence.m_Entries = new[] { turn, end };
			press.m_Complete = Event(button.OnPress);
			// Listener order: the button is told of the press before the pivot's sequence replays.
			press.m_Complete.m_Value.AddListener(sequence.Replay);
			press.gameObject.SetActive(true);
		}
		root.SetActive(true);
	}

	Vector3 ButtonAt(int i) { return m_Buttons[i].transform.position; }
	Vector3 TileAt(int i) { return m_Puzzle.m_AllTiles[i].transform.position; }
	static void Near(Vector3 expected, Vector3 actual) { Assert.True(Vector3.Distance(expected, actual) < 1e-4f, "at " + actual); }

	[Fact]
	public void J64_UntangleWires_PressingTheScrambledPairsButton_SwapsItBack_AndSolves()
	{
		// Starting places put tile 0 at x 0 and tile 1 at x -1; solving puts them the other way
		// round.
		Near(new Vector3(0f, -1f, 5f), TileAt(0));
		Near(new Vector3(-1f, -1f, 5f), TileAt(1));
		Assert.True(Quaternion.Angle(Quaternion.identity, m_Buttons[0].transform.parent.localRotation) < 0.01f);

		m_Rig.Click(ButtonAt(0));
		Assert.Contains("event:/Untangle/Rotate", RuntimeManager.StartedEvents);
		EngineDriver.Step(60, 1f / 60f);

		Near(new Vector3(-1f, -1f, 5f), TileAt(0));
		Near(new Vector3(0f, -1f, 5f), TileAt(1));
		Assert.Equal(1, m_Solves);
		Assert.Contains("event:/Untangle/Solve", RuntimeManager.StartedEvents);
		Assert.False(m_Buttons[0].m_Collider.enabled || m_Buttons[1].m_Collider.enabled);
	}

	[Fact]
	public void J64_AWrongSwap_LeavesItUnsolvedAndPressable_AndButtonsAreDeadWhileTurning()
	{
		// Button 1 moves tile 0 from x 0 to x 1. The click on button 0 five frames later lands
		// mid-turn and must change nothing.
		m_Rig.Click(ButtonAt(1));
		EngineDriver.Step(5, 1f / 60f);
		m_Rig.Click(ButtonAt(0));
		EngineDriver.Step(60, 1f / 60f);
		Near(new Vector3(1f, -1f, 5f), TileAt(0));
		Assert.Equal(0, m_Solves);
		Assert.True(m_Buttons[0].m_Collider.enabled && m_Buttons[1].m_Collider.enabled);

		// Pressing button 1 again undoes its swap, leaving only the start-up scramble for button 0
		// to undo.
		m_Rig.Click(ButtonAt(1));
		EngineDriver.Step(60, 1f / 60f);
		Assert.Equal(0, m_Solves);
		m_Rig.Click(ButtonAt(0));
		EngineDriver.Step(60, 1f / 60f);
		Assert.Equal(1, m_Solves);
	}
}
