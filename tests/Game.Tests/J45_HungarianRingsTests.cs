/*
 * Tests a Hungarian rings puzzle built from six tiles around a pivot, a 60 degree turn sequence
 * and a single press button. Rings places tile i at Ring(i) and marks solution and starting
 * membership from the index arrays. It wires the turn sequence so its final event calls
 * TurnRotationFinished, puts the button under the input colliders parent, and routes the private
 * solve event into m_Solved. Turn clicks the button and waits for the private isBusy flag, read by
 * reflection through BootScene.Get, to clear. The tests check that clicks before OnActivatePuzzle
 * do nothing and that a solve is counted once.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using Xunit;
using A = FySequence.Action;

public class J45_HungarianRingsTests : GameTest
{
	readonly InputRig m_Rig;
	/// <summary>
	/// The button sits three units below the pivot, outside the unit ring of tiles, so a click
	/// cannot land on a tile.
	/// </summary>
	readonly Vector3 m_Pivot = new Vector3(0f, 0f, 10f), m_Button = new Vector3(0f, -3f, 10f);
	int m_Solved;

	public J45_HungarianRingsTests() { m_Rig = new InputRig(); }

	/// <summary>
	/// Tile slot i lies one unit from the pivot at 60*i degrees about z; Ring(1) is the pivot plus
	/// (0.5, 0.866, 0).
	/// </summary>
	Vector3 Ring(int i) { return m_Pivot + Quaternion.Euler(0f, 0f, 60f * i) * Vector3.right; }

	static FySequence.Entry Entry(A action, GameObject target, float duration)
	{
		var e = new FySequence.Entry { m_Action = action, m_DurationSpeedTime = duration, m_Curve = new AnimationCurve() };
		e.m_Object.SetToValue(target);
		return e;
	}

	/// <summary>Six tiles on the ring around pivot 0, tile i at 60*i degrees; a turn is a 60 degree sequence that reports back; button 0 under the input colliders turns pivot 0.</summary>
	HungarianHexManager Rings(int[] solution, int[] starting)
	{
		var tileParent = new GameObject("Tiles").transform;
		var tiles = new List<HungarianHexTile>();
		for (int i = 0; i < 6; i++)
		{
			var go = new GameObject("Tile" + i);
			go.transform.parent = tileParent;
			go.transform.position = Ring(i);
			go.AddComponent<MeshRenderer>();
			var tile = go.AddComponent<HungarianHexTile>();
			// Membership is a plain search of the index array; an empty array leaves every flag
			// false.
			tile.m_IsSolution = System.Array.IndexOf(solution, i) >= 0;
			tile.m_IsStartingPosition = System.Array.IndexOf(starting, i) >= 0;
			tiles.Add(tile);
		}

		var puzzle = new GameObject("Rings");
		// The puzzle stays inactive until every reference is assigned, and is activated only at
		// the end.
		puzzle.SetActive(false);
		var rings = puzzle.AddComponent<HungarianHexManager>();
		rings.m_Tiles = tiles;
		rings.m_TileParent = tileParent;
		// Pivot 1 is two units right of pivot 0; no button here calls index 1, so only pivot 0 is
		// ever turned.
		rings.m_RotatorPivots = new[] { new GameObject("Pivot0").transform, new GameObject("Pivot1").transform };
		rings.m_RotatorPivots[0].position = m_Pivot;
		rings.m_RotatorPivots[1].position = m_Pivot + new Vector3(2f, 0f, 0f);
		rings.m_SolutionIndicatorPrefab = new GameObject("Indicator");
		var turner = new GameObject("Turner");
		var turn = Entry(A.ROTATE, turner, 0.25f);
		// OFFSET makes each turn add 60 degrees about z to the turner's current rotation.
		turn.m_ValueType = FySequence.ValueType.OFFSET;
		turn.m_TargetValue = new Vector3(0f, 0f, 60f);
		var done = Entry(A.EVENT, null, 0f);
		// The zero-length EVENT entry reports back to the puzzle once the rotation has run.
		done.m_Event = Event(rings.TurnRotationFinished);
		rings.m_TurnSequence = turner.AddComponent<FySequence>();
		rings.m_TurnSequence.m_Entries = new[] { turn, done };
		rings.m_ButtonRenderers = new[] { new GameObject("Button0Light") };
		rings.m_SequenceHighglightButton = new GameObject("Highlight").AddComponent<FySequence>();
		rings.m_SequenceHighglightButton.m_Entries = new[] { Entry(A.ENABLE, null, 0f) };
		rings.audio_Turn = puzzle.AddComponent<FyAudioPlayer>();
		// The solve event field is private, so it is set by reflection.
		BootScene.Set(rings, "m_EventOnSolve", Event(() => m_Solved++));

		var colliders = new GameObject("InputColliders");
		// The button is parented under this inactive object and then activated itself.
		colliders.SetActive(false);
		var button = m_Rig.Interaction<FyInteractionPress>("Button0", m_Button);
		button.transform.parent = colliders.transform;
		button.m_Complete = Event(() => rings.PlayerPressedButton(0));
		button.gameObject.SetActive(true);
		rings.m_InputCollidersParent = colliders.transform;
		puzzle.SetActive(true);
		return rings;
	}

	void Turn(HungarianHexManager rings)
	{
		m_Rig.Click(m_Button);
		// Fails the test if the puzzle is still busy after 120 frames.
		Assert.True(EngineDriver.RunUntil(() => !(bool)BootScene.Get(rings, "isBusy"), 120));
	}

	[Fact]
	public void J45_HungarianRings_OneTurnBringsTheSolutionTileHome_SolvedByThePlayer()
	{
		// Tile 0 marks the slot and starts where tile 5 was drawn, 60 degrees short of it.
		var rings = Rings(new[] { 0 }, new[] { 5 });
		Assert.True(Vector3.Distance(Ring(5), rings.m_Tiles[0].transform.position) < 1e-3f);

		m_Rig.Click(m_Button);
		// A click before OnActivatePuzzle does not start a turn.
		Assert.False((bool)BootScene.Get(rings, "isBusy"));
		rings.OnActivatePuzzle();
		Turn(rings);

		// One 60 degree turn moves tile 0 from slot 5 into its own slot 0.
		Assert.True(Vector3.Distance(Ring(0), rings.m_Tiles[0].transform.position) < 1e-3f);
		Assert.True(Vector3.Distance(Ring(1), rings.m_Tiles[1].transform.position) < 1e-3f);
		Assert.Equal(1, m_Solved);
		Assert.True((bool)BootScene.Get(rings, "thisPuzzleWasSolved"));
	}

	[Fact]
	public void J45_LayoutSolvedAtLoad_FiresOnlyOnAPlayerTurn_AndOnlyOnce()
	{
		// Every tile is a solution tile in place, so every layout of the ring fills every slot.
		var all = new[] { 0, 1, 2, 3, 4, 5 };
		var rings = Rings(all, all);
		// Three frames pass after load with every slot filled, and no solve is counted.
		EngineDriver.Step(3, 1f / 60f);
		Assert.Equal(0, m_Solved);

		rings.OnActivatePuzzle();
		Turn(rings);
		Assert.Equal(1, m_Solved);
		// After 90 more frames, a second turn keeps the solve count at one.
		EngineDriver.Step(90, 1f / 60f);
		Turn(rings);
		Assert.Equal(1, m_Solved);
	}
}
