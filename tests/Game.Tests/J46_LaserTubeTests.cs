/*
 * Exercises a laser tube puzzle together with its shared inventory. The scene has a start tube, an
 * end tube, two grid-point sockets and one draggable tube piece that begins in an inventory
 * socket. Grabbing removes the piece from its socket, releasing attaches it to whatever it
 * overlaps, and the piece's rotate button both turns it and asks the puzzle to trace the beams
 * again. Each test first assigns the inventory to the puzzle and activates the puzzle, then drags
 * the piece onto grid point (1,0) or back, and checks the solved asset, the drawn lines and the
 * inventory count.
 */
using UnityEngine;
using UnityEngine.Events;
using Xunit;

/// <summary>
/// A laser tube grid as a scene wires it: a start tube at cell (0,0) shooting east, grid point sockets at
/// (1,0) and (1,1), an end tube at (1,1) open to the south, and a shared inventory holding one tube piece
/// (open south and west) that is dragged onto the grid and turned with its rotate button.
/// </summary>
public class J46_LaserTubeTests : GameTest
{
	readonly InputRig m_Rig;
	readonly FyBooleanAsset m_Solved;
	readonly LaserTubePuzzle m_Puzzle;
	readonly LaserTubeSharedInventory m_Inventory;
	readonly PzSquareCollection m_InventoryTubes;
	readonly PzObjectSocket m_GridPoint, m_InventorySocket;
	readonly LaserTube m_Piece, m_End;

	/// <summary>
	/// Grid cells are two units apart on the z = 5.5 plane; At(1,1) is (2, 2, 5.5).
	/// </summary>
	static Vector3 At(int column, int row) { return new Vector3(2f * column, 2f * row, 5.5f); }

	public J46_LaserTubeTests()
	{
		m_Rig = new InputRig();
		var table = new GameObject("Table");
		// A 20 by 20 box collider spanning z 6.0 to 6.1, behind the plane the tubes and sockets
		// lie in.
		table.transform.position = new Vector3(0f, 0f, 6.05f);
		table.transform.localScale = new Vector3(20f, 20f, 0.1f);
		table.AddComponent<BoxCollider>();
		var grid = new GameObject("Grid").AddComponent<PzSquareCollection>();
		var tubes = new GameObject("Tubes").AddComponent<PzSquareCollection>();
		m_InventoryTubes = new GameObject("InventoryTubes").AddComponent<PzSquareCollection>();

		m_GridPoint = GridPoint(grid, 1, 0);
		GridPoint(grid, 1, 1);
		// The start tube opens only at direction index 2 and the end tube only at index 4; the
		// piece below opens at 4 and 6.
		Tube(new GameObject("Start"), LaserTube.ReflectorType.START, tubes, 0, 0, 2);
		m_End = Tube(new GameObject("End"), LaserTube.ReflectorType.END, tubes, 1, 1, 4);

		var drag = m_Rig.Interaction<InteractionDragSurface>("Piece", Vector3.zero);
		// The drag interaction is created disabled and is not enabled anywhere in this
		// constructor.
		drag.enabled = false;
		drag.m_TargetTransform.SetToValue(drag.transform);
		// A null collection makes Tube leave the piece inactive, so its sockets and rotate button
		// are attached before it is activated at the end.
		m_Piece = Tube(drag.gameObject, LaserTube.ReflectorType.NORMAL, null, 0, 0, 4, 6);
		m_Piece.m_DragInteraction = drag;
		var piece = drag.gameObject.AddComponent<PzSocketableObject>();
		piece.m_SourceCollider = drag.GetComponent<BoxCollider>();
		drag.m_Grabbed = Event(piece.RemoveFromCurrentSocket);
		drag.m_Released = Event(() => piece.AttachIfOverlap(true));

		var root = new GameObject("InventoryRoot");
		// The inventory root is placed far below the grid, so an object sitting in the inventory
		// socket cannot overlap a grid point.
		root.transform.position = new Vector3(0f, -30f, 5.5f);
		m_InventorySocket = Socket(new GameObject("InventorySocket"));
		m_InventorySocket.transform.SetParent(root.transform, false);
		m_InventorySocket.m_StartingObjects = new[] { piece };
		var inventory = new GameObject("SharedInventory");
		inventory.SetActive(false);
		m_Inventory = inventory.AddComponent<LaserTubeSharedInventory>();
		m_Inventory.m_CurrentInventory = m_InventoryTubes;
		m_Inventory.m_InventoryRoot = root.transform;
		m_Inventory.m_InventorySockets = new[] { m_InventorySocket };
		m_Inventory.m_Definitions = new[] { new LaserTubeSharedInventory.SharedInventoryDefinition { m_CollisionSurface = table, m_InventoryPivot = new GameObject("Pivot").transform } };
		// Pivot 0 is placed at cell (-1,-1), the spot the second test drops the piece on to send
		// it back to the inventory.
		m_Inventory.m_Definitions[0].m_InventoryPivot.position = At(-1, -1);
		inventory.SetActive(true);

		var puzzleObject = new GameObject("LaserTubePuzzle");
		puzzleObject.SetActive(false);
		m_Puzzle = puzzleObject.AddComponent<LaserTubePuzzle>();
		m_Puzzle.m_LaserTubeCollection = tubes;
		m_Puzzle.m_GridPointCollection = grid;
		// The same asset is kept in m_Solved so tests can read the solved state.
		m_Puzzle.m_SolvedState = m_Solved = Asset<FyBooleanAsset>("Solved");
		m_Puzzle.m_LinePrefab = new GameObject("Line");
		m_Puzzle.m_LinePrefab.AddComponent<LineRenderer>();
		puzzleObject.SetActive(true);

		// The rotate button turns the tube and has the puzzle trace the beams again.
		var rotate = m_Rig.Interaction<FyInteractionPress>("Rotate", Vector3.zero);
		// The button rides on the piece, 0.8 below its centre at half size, and Turn clicks that
		// same offset.
		rotate.transform.SetParent(m_Piece.transform, false);
		rotate.transform.localPosition = new Vector3(0f, -0.8f, 0f);
		rotate.transform.localScale = Vector3.one * 0.5f;
		// Rotate runs before UpdatePuzzleState so the trace sees the new openings.
		rotate.m_Complete = Event(() => { m_Piece.Rotate(); m_Puzzle.UpdatePuzzleState(true); });
		m_Piece.m_RotateInteraction = rotate;
		rotate.gameObject.SetActive(true);
		drag.gameObject.SetActive(true);
		EngineDriver.Step();
	}

	static PzObjectSocket Socket(GameObject go)
	{
		// A 1 by 1 collider, 0.1 thick, gives the socket the area that a released piece overlaps.
		go.AddComponent<BoxCollider>().size = new Vector3(1f, 1f, 0.1f);
		return go.AddComponent<PzObjectSocket>();
	}

	static PzObjectSocket GridPoint(PzSquareCollection grid, int column, int row)
	{
		var go = new GameObject("GridPoint" + column + row);
		// The grid point stays inactive until its private collection field and Position are set,
		// and is activated once its socket exists.
		go.SetActive(false);
		go.transform.position = At(column, row);
		var square = go.AddComponent<PzSquare>();
		BootScene.Set(square, "m_Collection", grid);
		square.Position = new Vector2Int(column, row);
		var socket = Socket(go);
		go.SetActive(true);
		return socket;
	}

	/// <summary>A tube with its eight outputs, feedback objects and pivots (half a unit out in each direction), open at the given direction indices.</summary>
	static LaserTube Tube(GameObject go, LaserTube.ReflectorType type, PzSquareCollection collection, int column, int row, params int[] openings)
	{
		go.SetActive(false);
		go.transform.position = At(column, row);
		var tube = go.AddComponent<LaserTube>();
		GameObject Part(string name, Vector3 local)
		{
			var part = new GameObject(name);
			part.transform.SetParent(go.transform, false);
			part.transform.localPosition = local;
			return part;
		}
		tube.m_Type = type;
		tube.m_TubesFlags = new FyFlags(typeof(PzSquare.Direction), false, openings);
		for (int i = 0; i < 8; i++)
		{
			// Pivot i sits half a unit out along direction i's grid offset, so an offset of (1, 0)
			// gives a local pivot of (0.5, 0, 0); output and feedback objects sit at the centre.
			Vector2Int offset = PzSquare.OffsetByDirection((PzSquare.Direction)i);
			tube.m_OutputGroups[i] = Part("Output" + i, Vector3.zero);
			tube.m_FeedbackObjects[i] = Part("Feedback" + i, Vector3.zero);
			tube.m_TubePivots[i] = Part("Pivot" + i, new Vector3(offset.x, offset.y, 0f) * 0.5f).transform;
		}
		tube.m_CenterFeedbackObject = Part("Center", Vector3.zero);
		tube.m_EmitterObject = Part("Emitter", Vector3.zero);
		tube.m_ReflectorObject = Part("Reflector", Vector3.zero);
		tube.m_StartPointFeedbackObject = Part("StartPoint", Vector3.zero);
		tube.m_EndPointFeedbackObject = Part("EndPoint", Vector3.zero);
		BootScene.Set(tube, "m_Collection", collection);
		tube.Position = new Vector2Int(column, row);
		// Only tubes that belong to a collection are activated here; the caller activates the
		// piece.
		if (collection != null) go.SetActive(true);
		return tube;
	}

	/// <summary>Grabs the piece where it is, drops it at the world point on the table and lets a frame pass.</summary>
	void Drag(Vector3 to)
	{
		Vector3 from = m_Piece.transform.position;
		// Pointer positions use z = 6, between the piece plane at 5.5 and the table's front face
		// at 6.0.
		m_Rig.MouseDown(new Vector3(from.x, from.y, 6f));
		m_Rig.MouseMove(new Vector3(to.x, to.y, 6f));
		m_Rig.MouseUp();
		EngineDriver.Step();
	}

	void Turn() { m_Rig.Click(m_Piece.transform.position + new Vector3(0f, -0.8f, 0f)); EngineDriver.Step(); }

	LineRenderer[] Lines() { return m_Puzzle.GetComponentsInChildren<LineRenderer>(); }

	[Fact]
	public void J46_LaserTubes_PieceFromTheSharedInventory_DraggedOntoTheGridAndTurnedTwice_CarriesTheBeamToTheEnd()
	{
		m_Inventory.AssignToPuzzle(0);
		m_Puzzle.Activate();
		// The piece is counted in the current inventory collection while it sits in its inventory
		// socket.
		Assert.Equal(1, m_InventoryTubes.Count);

		Drag(At(1, 0));
		Assert.Same(m_GridPoint, m_Piece.GetComponent<PzSocketableObject>().CurrentSocket);
		Assert.Equal(0, m_InventoryTubes.Count);
		// The piece's grid Position follows the socket it was dropped on.
		Assert.Equal(new Vector2Int(1, 0), m_Piece.Position);
		Assert.False(m_Solved.Get());

		// Open south and west, then south-west and north-west, then west and north: east beam in, north beam out.
		Turn();
		Assert.False(m_Solved.Get());
		Turn();
		Assert.True(m_Solved.Get());
		Assert.True(m_End.m_StartPointFeedbackObject.activeSelf);

		// The piece's west opening is its authored south pivot, turned twice.
		var lines = Lines();
		// Two beam lines are drawn once the beam reaches the end.
		Assert.Equal(2, lines.Length);
		// The first line runs from the point half a unit south of cell (1,0) to the start tube's
		// east pivot, half a unit east of cell (0,0).
		Assert.Equal(new[] { At(1, 0) + new Vector3(0f, -0.5f, 0f), At(0, 0) + new Vector3(1f, 0f, 0f) * 0.5f }, new[] { lines[0].GetPosition(0), lines[0].GetPosition(1) });
		m_Puzzle.Deactivate();
	}

	[Fact]
	public void J46_PieceTakenBackToTheInventory_BreaksTheBeam_AndFollowsTheInventory()
	{
		m_Inventory.AssignToPuzzle(0);
		m_Puzzle.Activate();
		Drag(At(1, 0));
		Turn();
		Turn();
		Assert.True(m_Solved.Get());

		// Dropping on cell (-1,-1) puts the piece back in the inventory socket.
		Drag(At(-1, -1));
		Assert.Same(m_InventorySocket, m_Piece.GetComponent<PzSocketableObject>().CurrentSocket);
		Assert.False(m_Solved.Get());
		Assert.Empty(Lines());
		// A piece taken off the grid is reported as blocking, no lines are left, and the inventory
		// count is back to one.
		Assert.True(m_Piece.Blocking);
		Assert.Equal(1, m_InventoryTubes.Count);
		m_Puzzle.Deactivate();

		m_Inventory.DeactivateAll();
		// After DeactivateAll, the piece's drag interaction is disabled.
		Assert.False(m_Piece.m_DragInteraction.enabled);
	}
}
