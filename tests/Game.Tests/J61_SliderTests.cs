using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using Xunit;

/// <summary>
/// Sliding tiles as a scene wires them: a 3 x 2 grid of notches 2 apart at z 10, a path prefab, and
/// two dragged tiles, each with its own path network and its release wired to OnReleased(i): a power
/// piece at (0, 0) whose correct place is (1, 0), and a blocker sitting there (one cell, or the cells
/// Build is given).
/// </summary>
public class J61_SliderTests : GameTest, System.IDisposable
{
	readonly InputRig m_Rig;
	readonly PzPuzzleAsset m_Asset;
	readonly FyBooleanAsset m_PlaceLit;
	readonly Transform[] m_Notches = new Transform[6];
	readonly FyInteractionMovePath[] m_Tiles = new FyInteractionMovePath[2];
	PuzzleSlider m_Puzzle;

	public J61_SliderTests()
	{
		m_Rig = new InputRig();
		m_Asset = BootScene.Asset<PzPuzzleAsset>("Slider");
		m_Asset.GenerateSubAssets();
		m_Asset.DoActivate();
		m_PlaceLit = Asset<FyBooleanAsset>("PlaceLit");
	}

	void System.IDisposable.Dispose()
	{
		m_Asset.DoDeactivate();
		Dispose();
	}

	static Vector3 At(int column, int row) { return new Vector3(2f * column - 1f, 2f * row - 1f, 10f); }

	void Build<T>(params Vector2Int[] blockerCells) where T : PuzzleSlider
	{
		var root = new GameObject("Slider");
		root.SetActive(false);
		m_Puzzle = root.AddComponent<T>();
		var points = new GameObject("Points").transform;
		points.parent = root.transform;
		for (int i = 0; i < 6; i++)
		{
			m_Notches[i] = new GameObject("Notch" + i).transform;
			m_Notches[i].parent = points;
			m_Notches[i].position = At(i % 3, i / 3);
		}
		var prefabs = new GameObject("Prefabs");
		prefabs.SetActive(false);
		var path = new GameObject("Path").AddComponent<FyPath>();
		path.transform.parent = prefabs.transform;
		var tiles = new List<PuzzleSlider.SlidableTile>();
		for (int i = 0; i < 2; i++)
		{
			int tile = i;
			m_Tiles[i] = m_Rig.Interaction<FyInteractionMovePath>("Tile" + i, At(i, 0));
			m_Tiles[i].transform.parent = root.transform;
			m_Tiles[i].m_TargetTransform.SetToValue(m_Tiles[i].transform);
			m_Tiles[i].m_PathNetwork = Asset<FyPathNetworkAsset>();
			m_Tiles[i].m_PathNetwork.m_PathCollection = Asset<FyCollectionAsset>();
			m_Tiles[i].m_PathNetwork.m_PathCollection.m_TypeName = "FyPath";
			m_Tiles[i].m_Released = Event(() => m_Puzzle.OnReleased(tile));
			m_Tiles[i].gameObject.SetActive(true);
			tiles.Add(new PuzzleSlider.SlidableTile { m_StartingPlace = m_Notches[i], m_CorrectPlaces = i == 0 ? new[] { m_Notches[1] } : new Transform[0], m_Addedtiles = new List<Vector2Int>(i == 1 ? blockerCells : new Vector2Int[0]) });
		}
		BootScene.Set(m_Puzzle, "m_PuzzleAsset", m_Asset);
		BootScene.Set(m_Puzzle, "m_PathPrefab", path);
		BootScene.Set(m_Puzzle, "m_Rows", 2);
		BootScene.Set(m_Puzzle, "m_Columns", 3);
		BootScene.Set(m_Puzzle, "m_AllPointsParent", points);
		BootScene.Set(m_Puzzle, "m_AllSlidableTiles", tiles);
		BootScene.Set(m_Puzzle, "m_ExcludedPointsFromPath", new List<Transform>());
		BootScene.Set(m_Puzzle, "m_CorrectPlaces", new List<PuzzleSlider.CorrectPlaceInfo> { new PuzzleSlider.CorrectPlaceInfo { Transform = m_Notches[1], IsActive = m_PlaceLit } });
		root.SetActive(true);
		EngineDriver.Step();
	}

	/// <summary>Grabs a tile and drags it part of the way towards a point in steps of 0.2 that keep the pointer on the tile, releases it, then steps a free frame.</summary>
	void Drag(int tile, Vector3 to, float part)
	{
		Vector3 from = m_Tiles[tile].transform.position;
		m_Rig.MouseDown(from);
		for (int step = 1; step <= 8; step++)
			m_Rig.MouseMove(Vector3.Lerp(from, to, part * step / 8f));
		m_Rig.MouseUp();
		EngineDriver.Step();
	}

	[Fact]
	public void J61_SlidingTiles_MovingTheBlockerUp_ThenThePowerPieceAcross_Completes()
	{
		Build<PuzzleSlider>();
		Drag(1, At(1, 1), 0.8f);
		Assert.Equal(At(1, 1), m_Tiles[1].transform.position);
		Assert.False(m_Asset.IsCompleted);

		Drag(0, At(1, 0), 0.8f);
		Assert.Equal(At(1, 0), m_Tiles[0].transform.position);
		Assert.True(m_PlaceLit.Get());
		Assert.True(m_Asset.IsCompleted);
	}

	[Fact]
	public void J61_ATileCannotSlideOntoAnother_AndAShortDragSnapsBack()
	{
		Build<PuzzleSlider>(new Vector2Int(0, 1));      // the blocker stands two cells tall
		Drag(0, At(1, 0), 0.8f);
		Assert.Equal(At(0, 0), m_Tiles[0].transform.position);
		Drag(1, At(2, 0), 0.3f);
		Assert.Equal(At(1, 0), m_Tiles[1].transform.position);

		// Its upper cell may not slide onto the single tile's cell either.
		Drag(0, At(0, 1), 0.8f);
		Assert.Equal(At(0, 1), m_Tiles[0].transform.position);
		Drag(1, At(0, 0), 0.8f);
		Assert.Equal(At(1, 0), m_Tiles[1].transform.position);
		Assert.False(m_Asset.IsCompleted);
	}

	[Fact]
	public void J61_SliderMaze_DeactivatedTilesCannotBeDragged_UntilActivatedAgain()
	{
		Build<SliderMaze>();
		var maze = (SliderMaze)m_Puzzle;
		maze.DeactivatePuzzle();
		Drag(1, At(1, 1), 0.8f);
		Assert.Equal(At(1, 0), m_Tiles[1].transform.position);
		maze.ActivatePuzzle();
		Drag(1, At(1, 1), 0.8f);
		Drag(0, At(1, 0), 0.8f);
		Assert.True(m_Asset.IsCompleted);
	}
}
