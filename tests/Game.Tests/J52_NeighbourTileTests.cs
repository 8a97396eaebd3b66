/*
 * Tests the neighbour tile puzzle, which is built like the cheese wheel but with one-notch tiles
 * whose leaf carries a FresnelAnimator. Tiles sets every field on an inactive root, activates it,
 * steps two frames and returns the pieces. Fresnel reads the _Fresnel value from each leaf
 * renderer's property block.
 */
using UnityEngine;
using UnityEngine.Events;
using Xunit;

/// <summary>
/// The neighbour tiles as a scene wires them: flip tiles (one notch each way) under the puzzle, each
/// with a press interaction calling CheesePartPressed with its index, a fresnel-lit leaf, and a
/// completion event.
/// </summary>
public class J52_NeighbourTileTests : GameTest
{
	readonly InputRig m_Rig;
	int m_Completed;

	public J52_NeighbourTileTests() { m_Rig = new InputRig(); }

	static Vector3 At(int i) { return new Vector3(2f * i, 0f, 5f); }

	static FySequence Sequence(GameObject go)
	{
		var sequence = go.AddComponent<FySequence>();
		sequence.m_Entries = new FySequence.Entry[0];
		return sequence;
	}

	CheeseWheelPiece[] Tiles(params int[] starting)
	{
		var root = new GameObject("NeighbourTiles");
		root.SetActive(false);
		var puzzle = root.AddComponent<NeighbourTilePuzzle>();
		BootScene.Set(puzzle, "m_StartingRotations", starting);
		BootScene.Set(puzzle, "m_MaxNotches", 1);
		puzzle.m_InvokeOnCompleted = Event(() => m_Completed++);
		var pieces = new CheeseWheelPiece[starting.Length];
		for (int i = 0; i < starting.Length; i++)
		{
			int index = i;
			var press = m_Rig.Interaction<FyInteractionPress>("Tile" + i, At(i));
			press.transform.parent = root.transform;
			press.m_Complete = Event(() => puzzle.CheesePartPressed(index));
			pieces[i] = press.gameObject.AddComponent<CheeseWheelPiece>();
			// The leaf needs a MeshRenderer because Fresnel finds it with GetComponentInChildren
			// to read the property block.
			var leaf = new GameObject("Leaf" + i, typeof(MeshRenderer));
			leaf.transform.parent = press.transform;
			var fresnel = leaf.AddComponent<FresnelAnimator>();
			BootScene.Set(fresnel, "m_FresnelMaxValue", 1f);
			BootScene.Set(pieces[i], "m_InteractionPress", press);
			BootScene.Set(pieces[i], "m_RotatorRoot", leaf.transform);
			BootScene.Set(pieces[i], "m_RotatorSequence", Sequence(leaf));
			BootScene.Set(pieces[i], "m_PressSequences", new FySequence[0]);
			BootScene.Set(pieces[i], "m_FresnelAnimator", fresnel);
			press.gameObject.SetActive(true);
		}
		root.SetActive(true);
		EngineDriver.Step(2, 1f / 60f);
		return pieces;
	}

	static float Fresnel(CheeseWheelPiece piece)
	{
		var block = new MaterialPropertyBlock();
		piece.GetComponentInChildren<MeshRenderer>().GetPropertyBlock(block);
		return block.GetFloat("_Fresnel");
	}

	[Fact]
	public void J52_NeighbourTiles_PressingTheFirstTileFlipsItsRingNeighbours_Completes()
	{
		CheeseWheelPiece[] tiles = Tiles(0, 1, 0, 0, 1);
		// Tiles at notch 0 read the fresnel maximum of 1, and tiles at notch 1 read 0.
		Assert.Equal(new[] { 1f, 0f, 1f, 1f, 0f }, System.Array.ConvertAll(tiles, Fresnel));
		// A tile at notch 1 shows its leaf turned 180 degrees about z.
		Assert.True(Quaternion.Angle(Quaternion.Euler(0f, 0f, 180f), tiles[1].GetComponentInChildren<MeshRenderer>().transform.localRotation) < 0.01f);

		// The tiles form a ring, so tile 0's neighbours are tiles 1 and 4. Both start at notch 1
		// and flip back to 0 while tile 0 stays, so 0,1,0,0,1 is solved by one press.
		m_Rig.Click(At(0));
		EngineDriver.Step(60, 1f / 60f);

		Assert.Equal(new[] { 0, 0, 0, 0, 0 }, System.Array.ConvertAll(tiles, t => t.CurrentNotch));
		Assert.Equal(1, m_Completed);
	}
}
