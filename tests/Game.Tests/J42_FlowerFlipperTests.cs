/*
 * Checks the flower-flipping puzzle. A row of slots each holds a pressable flower, and pressing
 * one flower and then a neighbour swaps the two with a flip that turns each flower half round. A
 * flower in its solution column but facing back does not count as solved. Each test builds the
 * row, activates the puzzle asset and clicks through the input rig.
 */
using UnityEngine;
using UnityEngine.Events;
using Xunit;

public class J42_FlowerFlipperTests : GameTest, System.IDisposable
{
	readonly InputRig m_Rig;
	readonly PzPuzzleAsset m_Asset;
	FlowerFlipperPuzzleTile[] m_Tiles;

	public J42_FlowerFlipperTests()
	{
		m_Rig = new InputRig();
		m_Asset = BootScene.Asset<PzPuzzleAsset>("Flowers");
		m_Asset.GenerateSubAssets();
	}

	void System.IDisposable.Dispose()
	{
		// This takes the puzzle out of the static active list if a test left it active.
		m_Asset.DoDeactivate();
		Dispose();
	}

	static Vector3 At(int column) { return new Vector3(2f * column, 0f, 5f); }

	/// <summary>A highlight sequence as the scene holds it: retargeted by the puzzle at each tile.</summary>
	internal static FySequence Highlight()
	{
		var go = new GameObject("Highlight");
		go.SetActive(false);
		var sequence = go.AddComponent<FySequence>();
		var entry = new FySequence.Entry { m_Action = FySequence.Action.ENABLE };
		entry.m_Object.SetToValue(go);
		sequence.m_Entries = new[] { entry };
		go.SetActive(true);
		return sequence;
	}

	/// <summary>A row of slots, column i at coordinate (i, 0) beside its row neighbours, each holding a pressable flower whose solution column and yaw are given.</summary>
	void Flowers(params (int solution, float yaw)[] flowers)
	{
		var root = new GameObject("FlowerFlipper");
		root.SetActive(false);
		var slots = new FlowerFlipperPuzzleSlot[flowers.Length];
		m_Tiles = new FlowerFlipperPuzzleTile[flowers.Length];
		for (int i = 0; i < flowers.Length; i++)
		{
			slots[i] = new GameObject("Slot" + i).AddComponent<FlowerFlipperPuzzleSlot>();
			slots[i].transform.parent = root.transform;
			slots[i].transform.position = At(i);
			BootScene.Set(slots[i], "m_Coordinate", new Vector2Int(i, 0));
			var press = m_Rig.Interaction<FyInteractionPress>("Flower" + flowers[i].solution, At(i));
			press.transform.parent = slots[i].transform;
			press.transform.rotation = Quaternion.Euler(0f, flowers[i].yaw, 0f);
			m_Tiles[i] = press.gameObject.AddComponent<FlowerFlipperPuzzleTile>();
			BootScene.Set(m_Tiles[i], "m_SolutionCoordinate", new Vector2Int(flowers[i].solution, 0));
			press.gameObject.AddComponent<MeshRenderer>();
			press.gameObject.AddComponent<FyMaterialModifier>();
			press.m_Complete = Event(m_Tiles[i].OnPressed);
			press.gameObject.SetActive(true);
		}
		for (int i = 0; i < slots.Length; i++)
			BootScene.Set(slots[i], "m_Neighbours", System.Array.FindAll(slots, s => Mathf.Abs(s.Coordinate.x - i) == 1));
		var puzzle = root.AddComponent<FlowerFlipperPuzzle>();
		puzzle.m_PuzzleAsset = m_Asset;
		BootScene.Set(puzzle, "m_SelectionHighlightSequence", Highlight());
		BootScene.Set(puzzle, "m_OptionHighlightSequence", Highlight());
		BootScene.Set(puzzle, "m_DeselectSequence", Highlight());
		BootScene.Set(puzzle, "m_FlipDuration", 0.25f);
		root.SetActive(true);
		m_Asset.DoActivate();
	}

	void Press(int column)
	{
		m_Rig.Click(At(column));
		// Seventy frames, about 1.17 s, outlast the 0.25 s flip.
		EngineDriver.Step(70, 1f / 60f);
	}

	static void Near(Vector3 expected, Vector3 actual) { Assert.True(Vector3.Distance(expected, actual) < 1e-3f, expected + " != " + actual); }

	[Fact]
	public void J42_FlowerFlipper_FlippingTwoTurnedFlowersIntoPlace_SolvesThePuzzle()
	{
		// Both flowers start in each other's column turned 180 degrees, so one swap fixes both
		// place and facing.
		Flowers((1, 180f), (0, 180f));

		Press(0);
		m_Rig.Click(At(1));
		Assert.True(EngineDriver.RunUntil(() => m_Asset.IsCompleted, 120));

		Near(At(1), m_Tiles[0].transform.position);
		Near(At(0), m_Tiles[1].transform.position);
		// The flip has turned the flower from facing back to facing +z.
		Near(Vector3.forward, m_Tiles[0].transform.forward);
		Assert.False(m_Asset.IsActive);
	}

	[Fact]
	public void J42_AFarFlowerIsSelectedInstead_PressingItAgainDeselects_AndFlowersInPlaceFacingBackAreNotSolved()
	{
		Flowers((1, 0f), (0, 0f), (2, 0f));

		Press(0);
		// Column 2 is not next to column 0, so pressing it selects it instead of swapping;
		// pressing it again deselects it.
		Press(2);
		Press(2);
		Press(1);
		for (int i = 0; i < 3; i++) Near(At(i), m_Tiles[i].transform.position);
		// This swap puts the first two flowers in their solution columns, but the flip leaves the
		// first one facing back, so the puzzle stays unsolved.
		Press(0);

		Near(At(1), m_Tiles[0].transform.position);
		Near(Vector3.back, m_Tiles[0].transform.forward);
		Assert.False(m_Asset.IsCompleted);
	}
}
