/*
 * Checks the hexagon switch puzzle, where light enters the first slot at its start edge and passes
 * through the edges each tile has open. The puzzle completes once the light leaves the end slot at
 * its end edge. Grid lays out slots on axial coordinates with a pressable tile in each, and
 * selecting one tile and then another swaps them by the chosen method. Tests then read which slots
 * are lit, where the tiles ended up, the start and end laser objects and the tiles' centre pieces.
 */
using UnityEngine;
using UnityEngine.Events;
using Xunit;
using B = PzHexagon.Border;

public class J43_HexSwitchTests : GameTest, System.IDisposable
{
	readonly InputRig m_Rig;
	readonly PzPuzzleAsset m_Asset;
	readonly GameObject m_StartLaser, m_EndLaser;
	HexSwitchPuzzleSlot[] m_Slots;
	HexSwitchPuzzleTile[] m_Tiles;

	public J43_HexSwitchTests()
	{
		m_Rig = new InputRig();
		m_Asset = BootScene.Asset<PzPuzzleAsset>("HexSwitch");
		m_Asset.GenerateSubAssets();
		// Both laser objects start inactive, so a test can see activation turn on the start laser
		// and completion turn on the end laser.
		m_StartLaser = Inactive("StartLaser");
		m_EndLaser = Inactive("EndLaser");
	}

	void System.IDisposable.Dispose()
	{
		m_Asset.DoDeactivate();
		Dispose();
	}

	/// <summary>The grid lies flat in front of the camera, tiles facing it: axial (q, r) sits at x = 1.5q + 0.75r, y = -1.3r.</summary>
	static Vector3 At(Vector2Int axial) { return new Vector3(1.5f * axial.x + 0.75f * axial.y, -1.3f * axial.y, 5f); }

	static GameObject Inactive(string name)
	{
		var go = new GameObject(name);
		go.SetActive(false);
		return go;
	}

	static HexSwitchPuzzleBorderPoints BorderPoints()
	{
		var points = Inactive("BorderPoints").AddComponent<HexSwitchPuzzleBorderPoints>();
		string[] fields = { "m_FirstPoint", "m_SecondPoint", "m_ThirdPoint", "m_FourthPoint", "m_FifthPoint", "m_SixthPoint" };
		for (int i = 0; i < 6; i++)
		{
			var point = new GameObject(fields[i]).transform;
			point.SetParent(points.transform, false);
			// This places six points half a unit from the centre at 60 degree steps around the
			// local y axis.
			point.localPosition = Quaternion.Euler(0f, 60f * i, 0f) * Vector3.forward * 0.5f;
			BootScene.Set(points, fields[i], point);
		}
		return points;
	}

	/// <summary>Slots at the given axial coordinates, each holding a pressable tile open at the given edges (null: the tile's own flags); light enters the first slot at SIXTH and must leave the third at THIRD.</summary>
	HexSwitchPuzzle Grid(HexSwitchPuzzle.TileSwapMethod method, params (Vector2Int axial, int[] open)[] cells)
	{
		var root = new GameObject("HexSwitch");
		root.SetActive(false);
		// A rotation of -90 degrees about x turns the root's local up to -z.
		root.transform.SetPositionAndRotation(new Vector3(0f, 0f, 5f), Quaternion.Euler(-90f, 0f, 0f));
		var collection = root.AddComponent<PzHexagonCollection>();
		var laser = Inactive("Laser").AddComponent<LineRenderer>();
		var points = BorderPoints();
		var centre = Inactive("Centre");
		m_Slots = new HexSwitchPuzzleSlot[cells.Length];
		m_Tiles = new HexSwitchPuzzleTile[cells.Length];
		for (int i = 0; i < cells.Length; i++)
		{
			var slot = new GameObject("Slot" + i);
			slot.transform.SetParent(root.transform, false);
			m_Slots[i] = slot.AddComponent<HexSwitchPuzzleSlot>();
			// The position is set after parenting, so the slot's world position comes from At
			// whatever the root's rotation is.
			m_Slots[i].transform.position = At(cells[i].axial);
			m_Slots[i].m_HexagonCollection = collection;
			m_Slots[i].m_AxialCoordinates = cells[i].axial;
			var press = m_Rig.Interaction<FyInteractionPress>("Tile" + i, At(cells[i].axial));
			press.transform.SetParent(m_Slots[i].transform, false);
			press.transform.localPosition = Vector3.zero;
			m_Tiles[i] = press.gameObject.AddComponent<HexSwitchPuzzleTile>();
			BootScene.Set(m_Tiles[i], "m_LaserPrefab", laser);
			BootScene.Set(m_Tiles[i], "m_BorderPointsPrefab", points);
			BootScene.Set(m_Tiles[i], "m_CenterPiecePrefab", centre);
			if (cells[i].open != null) BootScene.Set(m_Tiles[i], "m_Borders", new FyFlags(typeof(B), true, cells[i].open));
			press.m_Complete = Event(m_Tiles[i].OnPressed);
			press.gameObject.SetActive(true);
		}
		var puzzle = root.AddComponent<HexSwitchPuzzle>();
		puzzle.m_PuzzleAsset = m_Asset;
		BootScene.Set(puzzle, "m_SelectionHighlightSequence", J42_FlowerFlipperTests.Highlight());
		BootScene.Set(puzzle, "m_OptionHighlightSequence", J42_FlowerFlipperTests.Highlight());
		BootScene.Set(puzzle, "m_DeselectSequence", J42_FlowerFlipperTests.Highlight());
		BootScene.Set(puzzle, "m_StartLaserObject", m_StartLaser);
		BootScene.Set(puzzle, "m_EndLaserObject", m_EndLaser);
		BootScene.Set(puzzle, "m_TileSwapMethod", method);
		// Every phase of a swap takes 0.2 s.
		foreach (string duration in new[] { "m_LiftDuration", "m_SwapDuration", "m_DropDuration", "m_SharedRotationDuration", "m_IndividualRotationDuration" })
			BootScene.Set(puzzle, duration, 0.2f);
		BootScene.Set(puzzle, "m_StartSlot", m_Slots[0]);
		BootScene.Set(puzzle, "m_StartEdge", B.SIXTH);
		BootScene.Set(puzzle, "m_EndSlot", m_Slots[2]);
		BootScene.Set(puzzle, "m_EndEdge", B.THIRD);
		root.SetActive(true);
		return puzzle;
	}

	static void Near(Vector3 expected, Vector3 actual) { Assert.True(Vector3.Distance(expected, actual) < 1e-3f, expected + " != " + actual); }

	static bool CentreShown(HexSwitchPuzzleTile tile) { return ((GameObject)BootScene.Get(tile, "m_CenterPieceInstance")).activeSelf; }

	[Theory]
	[InlineData(HexSwitchPuzzle.TileSwapMethod.SHIFT)]
	[InlineData(HexSwitchPuzzle.TileSwapMethod.FLIP)]
	public void J43_HexSwitch_SwappingTheBranchIntoTheRow_LightsThePathToTheEnd(HexSwitchPuzzle.TileSwapMethod method)
	{
		// A row of three from (0,0) to (2,0), the last tile open all round as a tile's flags start;
		// the walled tile in the middle swaps with the branch above it, whose extra open edge then
		// faces the walled tile and lights nothing.
		Vector2Int above = new Vector2Int(1, -1);
		// The middle tile has no open edge, so the light stops before slot 1 until the branch tile
		// swaps in.
		Grid(method, (Vector2Int.zero, new[] { 2, 5 }), (Vector2Int.right, new int[0]), (new Vector2Int(2, 0), null), (above, new[] { 0, 2, 5 }));
		m_Asset.DoActivate();
		Assert.True(m_StartLaser.activeSelf);

		m_Rig.Click(At(Vector2Int.right));
		// Half a second lets the first selection settle before the second click.
		EngineDriver.Step(30, 1f / 60f);
		m_Rig.Click(At(above));
		Assert.True(EngineDriver.RunUntil(() => m_Asset.IsCompleted, 600));

		Assert.True(m_EndLaser.activeSelf);
		// GetCurrentTile shows that the slot itself, not just the position, now holds the branch
		// tile.
		Assert.Same(m_Tiles[3], m_Slots[1].GetCurrentTile());
		Near(At(Vector2Int.right), m_Tiles[3].transform.position);
		Near(At(above), m_Tiles[1].transform.position);
		// The swap leaves no leftover turn, because the tile's up matches the slot's.
		Near(m_Slots[1].transform.up, m_Tiles[3].transform.up);
		// The path runs through slots 0, 1 and 2, while slot 3 now holds the walled tile and stays
		// dark.
		Assert.Equal(new[] { true, true, true, false }, System.Array.ConvertAll(m_Slots, s => s.IsLit()));
		Assert.True(CentreShown(m_Tiles[3]));
		Assert.False(CentreShown(m_Tiles[1]));
	}

	[Fact]
	public void J43_TurningOffATileWithNoOpenEdge_HidesItsCentrePiece()
	{
		Grid(HexSwitchPuzzle.TileSwapMethod.SHIFT, (Vector2Int.zero, new[] { 2, 5 }), (Vector2Int.right, new int[0]), (new Vector2Int(2, 0), new[] { 2, 5 }));
		// Turning the tile on and then off must still leave its centre piece hidden.
		m_Tiles[1].TurnOn();
		m_Tiles[1].TurnOff();
		Assert.False(CentreShown(m_Tiles[1]));
	}
}
