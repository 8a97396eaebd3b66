/*
 * Drives a hexagon door-maze puzzle with simulated clicks, then checks where its follower ends up,
 * which tile events fire and whether the completion state is set. The constructor builds four
 * tiles as press interactions whose completion raises one shared selection event asset. It wires
 * the maze with start, end, the relevant tiles and two follower sequences, then activates it.
 * Every tile event and the invalid-solution event goes through Heard into m_Heard, so tests assert
 * on the order of recorded labels. Walk clicks a tile and steps frames until both follower
 * sequences stop, so each assertion sees a settled follower.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using Xunit;
using A = FySequence.Action;
using Border = PzHexagon.Border;

public class J44_HexDoorMazeTests : GameTest
{
	readonly InputRig m_Rig;
	/// <summary>
	/// Labels appended by the listeners that Heard registers, in firing order; tests compare whole
	/// sequences, so both order and duplicates matter.
	/// </summary>
	readonly List<string> m_Heard = new List<string>();
	readonly HexagonDoorMazePuzzle m_Maze;
	readonly DoorMazeHexagon m_S, m_A, m_B, m_E;
	/// <summary>
	/// Every sequence entry built by Entry targets this object, and FollowerAt measures its world
	/// position.
	/// </summary>
	readonly Transform m_Follower;

	/// <summary>
	/// Start S with doors to A, B and end E; A and B, both S's neighbours, share a door. Walking every
	/// door is S, A, B, S, E. Each tile is a press whose completion sends the tile through the selection event.
	/// </summary>
	public J44_HexDoorMazeTests()
	{
		m_Rig = new InputRig();
		var hexes = new GameObject("Hexes").AddComponent<PzHexagonCollection>();
		var selected = Asset<FyEventAsset>("HexSelected");
		m_S = Hex(hexes, selected, "S", 0, 0, Border.FIRST, Border.SECOND, Border.FOURTH);
		m_A = Hex(hexes, selected, "A", 0, -1, Border.FOURTH, Border.THIRD);
		m_B = Hex(hexes, selected, "B", 1, -1, Border.FIFTH, Border.SIXTH);
		m_E = Hex(hexes, selected, "E", 0, 1, Border.FIRST);

		var go = new GameObject("Maze");
		// The maze is configured while inactive so that every field is in place before Unity wakes
		// its component on reactivation below.
		go.SetActive(false);
		m_Maze = go.AddComponent<HexagonDoorMazePuzzle>();
		m_Maze.m_HexagonCollection = hexes;
		m_Maze.m_StartingHex = m_S;
		m_Maze.m_EndHex = m_E;
		m_Maze.m_SolutionRelevantHexes.m_UseValue = true;
		m_Maze.m_SolutionRelevantHexes.m_Value = new Object[] { m_S, m_A, m_B, m_E };
		m_Maze.m_OnHexSelected = selected;
		m_Maze.m_InvokeOnInvalidSolution = Heard("invalid");
		m_Maze.m_CompletionState = Asset<FyBooleanAsset>();

		m_Follower = new GameObject("Follower").transform;
		var walker = new GameObject("Walker");
		walker.transform.parent = m_Follower;
		// Both follower sequences end with an EVENT entry carrying this callback, so the maze
		// hears when either a walk or a teleport has finished.
		var reached = Event(m_Maze.OnFollowerReachedTarget);
		m_Maze.m_FollowerSequence = walker.AddComponent<FySequence>();
		// A walk scales the follower to full size, moves it, then reports arrival.
		m_Maze.m_FollowerSequence.m_Entries = new[] { Entry(A.SCALE, Vector3.one), Entry(A.MOVE, Vector3.zero), Entry(A.EVENT, Vector3.zero, reached) };
		m_Maze.m_FollowerTeleportSequence = walker.AddComponent<FySequence>();
		// A teleport shrinks the follower to zero, runs an event entry with no call, moves it,
		// grows it back, then reports arrival.
		m_Maze.m_FollowerTeleportSequence.m_Entries = new[] { Entry(A.SCALE, Vector3.zero), Entry(A.EVENT, Vector3.zero), Entry(A.MOVE, Vector3.zero), Entry(A.SCALE, Vector3.one), Entry(A.EVENT, Vector3.zero, reached) };
		go.SetActive(true);
		EngineDriver.Step();
		// One frame is stepped first so the maze has been enabled before Activate; the first test
		// expects S selected and its three neighbours highlighted from activation alone.
		m_Maze.Activate();
	}

	/// <summary>
	/// Creates an event asset named by the label whose listener appends that label to m_Heard when
	/// it is invoked.
	/// </summary>
	FyEventAsset Heard(string label)
	{
		var heard = Asset<FyEventAsset>(label);
		heard.Register(new BootScene.Listener(() => m_Heard.Add(label)));
		return heard;
	}

	DoorMazeHexagon Hex(PzHexagonCollection hexes, FyEventAsset selected, string name, int q, int r, params Border[] doors)
	{
		// Axial (q, r) maps to world (2q + r, -2r, 10): A (0,-1) lands at (-1, 2), B (1,-1) at (1,
		// 2) and E (0,1) at (1, -2), all on the plane the rig clicks.
		var press = m_Rig.Interaction<FyInteractionPress>(name, new Vector3(2f * q + r, -2f * r, 10f));
		var hex = press.gameObject.AddComponent<DoorMazeHexagon>();
		hex.m_HexagonCollection = hexes;
		hex.m_AxialCoordinates = new Vector2Int(q, r);
		// Each door is passed as the integer index of its Border value, all other flags off.
		hex.m_StartingBorders = new FyFlags(typeof(Border), false, System.Array.ConvertAll(doors, d => (int)d));
		hex.m_TeleportIndicator = new GameObject(name + " teleport");
		hex.m_OnSelect.m_Object = Heard(name + " select");
		hex.m_OnDeselect.m_Object = Heard(name + " deselect");
		hex.m_OnHighlight.m_Object = Heard(name + " highlight");
		hex.m_OnUnhighlight.m_Object = Heard(name + " unhighlight");
		hex.m_OnIncorrect.m_Object = Heard(name + " incorrect");
		// A completed press invokes the shared selection event with this tile, which is the route
		// the maze receives player choices by.
		press.m_Complete = Event(() => selected.Invoke(hex));
		press.gameObject.SetActive(true);
		return hex;
	}

	FySequence.Entry Entry(A action, Vector3 target, FyEvent call = default)
	{
		// Every entry works in world space, lasts 0.1 with a blank curve, and acts on the
		// follower.
		var e = new FySequence.Entry { m_Action = action, m_CoordinateSpace = FySequence.CoordinateSpace.WORLD, m_TargetValue = target, m_DurationSpeedTime = 0.1f, m_Curve = new AnimationCurve(), m_Event = call };
		e.m_Object.SetToValue(m_Follower.gameObject);
		return e;
	}

	void Walk(DoorMazeHexagon hex)
	{
		m_Rig.Click(hex.transform.position);
		EngineDriver.Step(); // an idle frame between presses, as a hand gives
		// Waits, bounded by 300, until neither follower sequence is playing; the result is not
		// checked here, so a stuck sequence shows up in the next assertion instead.
		EngineDriver.RunUntil(() => !m_Maze.m_FollowerSequence.IsPlaying() && !m_Maze.m_FollowerTeleportSequence.IsPlaying(), 300);
	}

	bool FollowerAt(DoorMazeHexagon hex) { return Vector3.Distance(hex.transform.position, m_Follower.position) < 1e-3f; }

	[Fact]
	public void J44_HexDoorMaze_WalkingEveryDoorFromStartToEnd_CompletesTheMaze()
	{
		Assert.Equal(new[] { "S select", "A highlight", "B highlight", "E highlight" }, m_Heard);
		Walk(m_A);
		// E is no neighbour of A: the click is not taken.
		Walk(m_E);
		// The rejected click left the follower on A.
		Assert.True(FollowerAt(m_A));
		Walk(m_B);
		// Going back through S opens the way to E only after every door has been walked.
		Walk(m_S);
		Walk(m_E);
		Assert.True(FollowerAt(m_E));
		Assert.True(m_Maze.m_CompletionState.Get());
		Assert.DoesNotContain("invalid", m_Heard);
	}

	[Fact]
	public void J44_WrongPath_RevertsTheDoors_AndTeleportsTheFollowerBackToStart()
	{
		// Going straight from S to E skips A and B, so the path is invalid.
		Walk(m_E);
		Assert.False(m_Maze.m_CompletionState.Get());
		// Only failure labels are kept: every relevant tile except E reports incorrect, and then
		// the invalid event fires.
		Assert.Equal(new[] { "S incorrect", "A incorrect", "B incorrect", "invalid" }, m_Heard.FindAll(h => h.EndsWith("incorrect") || h == "invalid"));
		Assert.True(FollowerAt(m_S));

		// The doors are back: S's neighbours are offered again and the walk goes on.
		m_Heard.Clear();
		Walk(m_A);
		Assert.True(FollowerAt(m_A));
		// From the reset state, leaving S unselects it and clears all three highlights before A is
		// selected and its remaining neighbour B is offered.
		Assert.Equal(new[] { "S deselect", "A unhighlight", "B unhighlight", "E unhighlight", "A select", "B highlight" }, m_Heard);
	}
}
