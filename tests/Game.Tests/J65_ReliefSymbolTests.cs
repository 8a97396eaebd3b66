/*
 * Tests a relief-symbol puzzle whose tiles slide along straight paths from a start point to a
 * centre two units above; a confirm button checks which tiles are centred. Relief builds the
 * tiles, their move-path interactions and slide sequences, and the confirm press, and sets the
 * puzzle's private fields by name. It then activates the root, then the puzzle asset, and steps a
 * frame. Tests drag tiles with the mouse and let their slides run. They then click confirm and
 * check the asset's completion and where each tile ended up.
 */
using UnityEngine;
using UnityEngine.Events;
using Xunit;

public class J65_ReliefSymbolTests : GameTest, System.IDisposable
{
	static readonly Vector3 Confirm = new Vector3(0f, -2f, 5f);
	readonly InputRig m_Rig;
	readonly PzPuzzleAsset m_Asset;
	ReliefSymbol[] m_Tiles;

	public J65_ReliefSymbolTests()
	{
		m_Rig = new InputRig();
		m_Asset = BootScene.Asset<PzPuzzleAsset>("Relief");
		m_Asset.GenerateSubAssets();
	}

	void System.IDisposable.Dispose()
	{
		// Undoes the DoActivate call made by Relief before the base disposal.
		m_Asset.DoDeactivate();
		Dispose();
	}

	/// <summary>Tile i starts at Start(i) and reaches the centre at the end of its path, at End(i).</summary>
	static Vector3 Start(int i) { return new Vector3(2f * i, 0f, 5f); }
	static Vector3 End(int i) { return Start(i) + Vector3.up * 2f; }

	/// <summary>A sequence on go of empty event entries, the last one replaced by a 0.1 s slide of go when slides is set.</summary>
	static FySequence Sequence(GameObject go, int entries, bool slides)
	{
		var sequence = go.AddComponent<FySequence>();
		sequence.m_Entries = new FySequence.Entry[entries];
		for (int i = 0; i < entries; i++) sequence.m_Entries[i] = new FySequence.Entry { m_Action = FySequence.Action.EVENT };
		if (!slides) return sequence;
		var slide = sequence.m_Entries[entries - 1] = new FySequence.Entry { m_CoordinateSpace = FySequence.CoordinateSpace.WORLD, m_DurationSpeedTime = 0.1f, m_Curve = new AnimationCurve() };
		slide.m_Object.SetToValue(go);
		return sequence;
	}

	/// <summary>The tiles, each sliding up its own path, and the confirm button; indexes listed in correct must be centred.</summary>
	void Relief(int tiles, params int[] correct)
	{
		var root = new GameObject("Relief");
		root.SetActive(false);
		var puzzle = root.AddComponent<ReliefSymbolPuzzle>();
		m_Tiles = new ReliefSymbol[tiles];
		for (int i = 0; i < tiles; i++)
		{
			var move = m_Rig.Interaction<FyInteractionMovePath>("Tile" + i, Start(i));
			var path = new GameObject("Path" + i).AddComponent<FyPath>();
			(path.m_EndPointA = new GameObject("A").transform).position = Start(i);
			(path.m_EndPointB = new GameObject("B").transform).position = End(i);
			move.m_TargetTransform.SetToValue(move.transform);
			move.m_StartingPath.SetToValue(path);
			move.m_Accepted = new FyEvent { m_UseValue = true, m_Value = new UnityEvent() };
			move.m_Released = new FyEvent { m_UseValue = true, m_Value = new UnityEvent() };
			move.gameObject.AddComponent<MeshRenderer>().sharedMaterial = new Material((Shader)null);
			var tile = m_Tiles[i] = move.gameObject.AddComponent<ReliefSymbol>();
			// Tile i carries symbol 7 + i, so the texture parameters the first test reads from
			// tile 2 belong to symbol 9.
			tile.m_Symbol = 7 + i;
			tile.m_MovePathInteraction = move;
			tile.m_MaterialModifier = move.gameObject.AddComponent<FyMaterialModifier>();
			tile.m_MaterialModifier.m_ModifyTexture = true;
			// Both sequences end in a 0.1 s slide of the tile; going to start has three entries
			// and going to end has two.
			tile.m_GoToStart = Sequence(move.gameObject, 3, true);
			tile.m_GoToEnd = Sequence(move.gameObject, 2, true);
			move.gameObject.SetActive(true);
		}
		var confirm = m_Rig.Interaction<FyInteractionPress>("Confirm", Confirm);
		confirm.m_Complete = Event(puzzle.ConfirmInput);
		confirm.gameObject.SetActive(true);
		// The correct list holds the indexes given to Relief, not the 7 + i symbol values, and the
		// tests expect completion when exactly those indexes are centred.
		BootScene.Set(puzzle, "m_CorrectSymbols", correct);
		BootScene.Set(puzzle, "m_Puzzle", m_Asset);
		BootScene.Set(puzzle, "m_Symbols", new System.Collections.Generic.List<ReliefSymbol>(m_Tiles));
		foreach (string field in new[] { "m_ResetSequence", "m_CompleteSequence", "m_ActivateCenter" })
			BootScene.Set(puzzle, field, Sequence(root, 0, false));
		BootScene.Set(puzzle, "m_AudioReset", root.AddComponent<FyAudioPlayer>());
		BootScene.Set(puzzle, "m_AudioCorrectPiece", root.AddComponent<FyAudioPlayer>());
		BootScene.Set(puzzle, "m_ConfirmButton", confirm);
		root.SetActive(true);
		// The asset is activated only after the root is active, and one frame runs before any
		// drag.
		m_Asset.DoActivate();
		EngineDriver.Step();
	}

	/// <summary>Drags a tile from one point of its path to another and lets the slide finish.</summary>
	void Drag(Vector3 from, Vector3 to)
	{
		m_Rig.MouseDown(from);
		for (int step = 1; step <= 8; step++) m_Rig.MouseMove(Vector3.Lerp(from, to, step / 8f));
		m_Rig.MouseUp();
		// Twenty frames at 1/60 s is a third of a second, longer than the 0.1 s slide.
		EngineDriver.Step(20, 1f / 60f);
	}

	static void Near(Vector3 expected, Vector3 actual) { Assert.True(Vector3.Distance(expected, actual) < 1e-3f, expected + " != " + actual); }

	[Fact]
	public void J65_ReliefSymbol_CentringTheListedTilesAndConfirming_SolvesThePuzzle()
	{
		Relief(3, 0, 2);
		Assert.Equal(new Vector4(0.2f, 0.2f, 0.8f, 0.2f), m_Tiles[2].m_MaterialModifier.GetTextureParams());

		Drag(Start(0), End(0));
		// Released 0.05 short of the centre, tile 2 is still expected to finish exactly at End(2).
		Drag(Start(2), End(2) - Vector3.up * 0.05f);
		Near(End(2), m_Tiles[2].transform.position);
		m_Rig.Click(Confirm);

		Assert.True(m_Asset.IsCompleted);
		Near(End(0), m_Tiles[0].transform.position);
		// Tile 1 was never dragged and is not in the correct list, so it stays at its start.
		Near(Start(1), m_Tiles[1].transform.position);
	}

	[Fact]
	public void J65_ATileDraggedBackOutOfTheCentre_NoLongerCounts()
	{
		Relief(2, 0);
		Drag(Start(1), End(1));
		// Dragged back to its start, tile 1 must no longer count as centred, or the confirm below
		// would fail on an extra tile.
		Drag(End(1), Start(1));
		Near(Start(1), m_Tiles[1].transform.position);

		Drag(Start(0), End(0));
		m_Rig.Click(Confirm);
		Assert.True(m_Asset.IsCompleted);
	}

	[Fact]
	public void J65_AnExtraTileOrAShortRelease_FailsTheConfirm_WhichSlidesEveryTileBack()
	{
		Relief(2, 0);
		// Released at 90 percent of the way, unlike the 0.05 shortfall in the first test, the tile
		// is expected to slide back to its start.
		Drag(Start(0), Vector3.Lerp(Start(0), End(0), 0.9f));
		Near(Start(0), m_Tiles[0].transform.position);
		m_Rig.Click(Confirm);
		Assert.False(m_Asset.IsCompleted);

		Drag(Start(0), End(0));
		// Centring tile 1 as well as tile 0 makes the confirm fail, and the 20 frames after it let
		// every tile slide back.
		Drag(Start(1), End(1));
		m_Rig.Click(Confirm);
		EngineDriver.Step(20, 1f / 60f);
		Assert.False(m_Asset.IsCompleted);
		Near(Start(0), m_Tiles[0].transform.position);
		Near(Start(1), m_Tiles[1].transform.position);

		Drag(Start(0), End(0));
		m_Rig.Click(Confirm);
		Assert.True(m_Asset.IsCompleted);
	}
}
