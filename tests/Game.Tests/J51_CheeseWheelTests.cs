/*
 * Tests the cheese wheel puzzle built in code and driven by simulated clicks. Wheel sets every
 * field on an inactive root, wires each press's completion to CheesePartPressed with that piece's
 * index, then activates the root and steps once. Click, Press and Notches share the InputRig and
 * the pieces that Wheel built.
 */
using UnityEngine;
using UnityEngine.Events;
using Xunit;

/// <summary>
/// The cheese wheel as a scene wires it: pieces under the puzzle, each with a press interaction whose
/// completion calls CheesePartPressed with the piece's index, and a completion event.
/// </summary>
public class J51_CheeseWheelTests : GameTest
{
	readonly InputRig m_Rig;
	CheeseWheelPiece[] m_Pieces;
	int m_Completed;

	public J51_CheeseWheelTests() { m_Rig = new InputRig(); }

	static Vector3 At(int i) { return new Vector3(2f * i, 0f, 5f); }

	static FySequence Sequence(GameObject go)
	{
		var sequence = go.AddComponent<FySequence>();
		sequence.m_Entries = new FySequence.Entry[0];
		return sequence;
	}

	CheeseWheelPuzzle Wheel(params int[] starting)
	{
		var root = new GameObject("CheeseWheel");
		root.SetActive(false);
		var puzzle = root.AddComponent<CheeseWheelPuzzle>();
		BootScene.Set(puzzle, "m_StartingRotations", starting);
		puzzle.m_InvokeOnCompleted = Event(() => m_Completed++);
		m_Pieces = new CheeseWheelPiece[starting.Length];
		for (int i = 0; i < starting.Length; i++)
		{
			// A per-iteration copy: the lambda would otherwise capture the shared loop variable
			// and see its final value.
			int index = i;
			var press = m_Rig.Interaction<FyInteractionPress>("Piece" + i, At(i));
			press.transform.parent = root.transform;
			press.m_Complete = Event(() => puzzle.CheesePartPressed(index));
			m_Pieces[i] = press.gameObject.AddComponent<CheeseWheelPiece>();
			var rotator = new GameObject("Rotator" + i).transform;
			rotator.parent = press.transform;
			BootScene.Set(m_Pieces[i], "m_InteractionPress", press);
			BootScene.Set(m_Pieces[i], "m_RotatorRoot", rotator);
			BootScene.Set(m_Pieces[i], "m_RotatorSequence", Sequence(rotator.gameObject));
			BootScene.Set(m_Pieces[i], "m_PressSequences", new[] { Sequence(press.gameObject) });
			press.gameObject.SetActive(true);
		}
		root.SetActive(true);
		EngineDriver.Step();
		return puzzle;
	}

	/// <summary>A click, then a frame released: the controller swallows a press in the frame right after a completed one.</summary>
	void Click(int i)
	{
		m_Rig.Click(At(i));
		EngineDriver.Step();
	}

	void Press(int i)
	{
		Click(i);
		// Sixty frames of 1/60 s give the turn a full second to finish before anything else
		// happens.
		EngineDriver.Step(60, 1f / 60f);
	}

	int[] Notches() { return System.Array.ConvertAll(m_Pieces, p => p.CurrentNotch); }

	[Fact]
	public void J51_CheeseWheel_PressingTwoPiecesTurnsTheOthersBackToNotchZero_Completes()
	{
		Wheel(2, 2, 1);
		// Notch 2 shows as 240 degrees about y, which is 120 degrees per notch.
		Assert.Equal(Quaternion.Euler(0f, 240f, 0f), ((Transform)BootScene.Get(m_Pieces[0], "m_RotatorRoot")).localRotation);

		// Pressing a piece turns each other piece one notch and wraps after 2. So 2,2,1 becomes
		// 2,0,2, and pressing piece 1 then gives 0,0,0.
		Press(0);
		Assert.Equal(new[] { 2, 0, 2 }, Notches());
		Assert.Equal(0, m_Completed);
		Press(1);

		Assert.Equal(new[] { 0, 0, 0 }, Notches());
		Assert.Equal(1, m_Completed);
	}

	[Fact]
	public void J51_PressesDuringAMove_AndOnceSolved_AreIgnored_AndCompletionFiresOnce()
	{
		Wheel(0, 1, 1);
		Click(0);
		// This click comes only one frame after piece 0's press, so it falls during that move and
		// is dropped: 0,1,1 becomes just 0,2,2.
		Click(1);
		EngineDriver.Step(60, 1f / 60f);
		Assert.Equal(new[] { 0, 2, 2 }, Notches());

		Press(0);
		Assert.Equal(1, m_Completed);
		// Once the wheel is solved, further presses must change neither the notches nor the
		// completion count.
		Press(2);
		Press(0);
		Assert.Equal(new[] { 0, 0, 0 }, Notches());
		Assert.Equal(1, m_Completed);
	}
}
