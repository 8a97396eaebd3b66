using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using Xunit;
using Set = PuzzleHandleBall.PuzzleSet;

/// <summary>
/// The handle ball as a scene wires it: the trackball's snapped pentagon and notch and the base's
/// angle as variables, two puzzle sets each lighting its own rotator, and the snap calling
/// CheckPuzzleDelayed. Set 0 takes pentagon 3 at notch 2 or 7, set 1 pentagon 5 at 0 or pentagon 8 at 4.
/// </summary>
public class J59_HandleBallTests : GameTest
{
	readonly PuzzleHandleBall m_Ball;
	readonly MeshRenderer[] m_Rotators = new MeshRenderer[2];
	int m_Solved;

	static Set.PentagonNotchTuple Tuple(int pentagon, params int[] notches)
	{
		return new Set.PentagonNotchTuple { m_CorrectPentagonIndex = pentagon, m_CorrectAddedIndex = new List<int>(notches) };
	}

	public J59_HandleBallTests()
	{
		var go = new GameObject("HandleBall");
		go.SetActive(false);
		m_Ball = go.AddComponent<PuzzleHandleBall>();
		m_Ball.m_TrackballPentagramIndex = Asset<FyIntegerAsset>();
		m_Ball.m_TrackballPentagramNotch = Asset<FyIntegerAsset>();
		m_Ball.m_TrackballBaseAngle = Asset<FyFloatAsset>();
		m_Ball.m_MatInactive = new Material((Shader)null);
		m_Ball.m_MatActive = new Material((Shader)null);
		m_Ball.m_MatSolved = new Material((Shader)null);
		for (int i = 0; i < 2; i++) m_Rotators[i] = new GameObject("Rotator" + i).AddComponent<MeshRenderer>();
		m_Ball.m_allPuzzles = new List<Set>
		{
			new Set { m_RotatorCouple = { m_Rotators[0] }, m_allPentagonTuples = { Tuple(3, 2, 8) } },
			new Set { m_RotatorCouple = { m_Rotators[1] }, m_allPentagonTuples = { Tuple(5, 0), Tuple(8, 4) } },
		};
		m_Ball.On_Solve = Event(() => m_Solved++);
		m_Ball.a_EnableInput = go.AddComponent<FyAction>();
		m_Ball.a_DisableInput = go.AddComponent<FyAction>();
		m_Ball.audio_CorrectPosition = Asset<FyAudioAsset>();
		m_Ball.audio_NewPuzzleRevealed = Asset<FyAudioAsset>();
		go.SetActive(true);
	}

	/// <summary>The ball snaps to a pentagon and notch with the base turned to an angle, and the snap asks for a check.</summary>
	void Snap(int pentagon, int notch, float baseAngle)
	{
		m_Ball.m_TrackballPentagramIndex.Set(pentagon);
		m_Ball.m_TrackballPentagramNotch.Set(notch);
		m_Ball.m_TrackballBaseAngle.Set(baseAngle);
		m_Ball.CheckPuzzleDelayed(0.5f);
		EngineDriver.Step(60, 1f / 60f);
	}

	Material[] Materials() { return System.Array.ConvertAll(m_Rotators, r => r.sharedMaterial); }

	[Fact]
	public void J59_HandleBall_SnappingEachSetsPentagonToItsNotch_SolvesTheSetsInOrder()
	{
		Assert.Equal(new[] { m_Ball.m_MatActive, m_Ball.m_MatInactive }, Materials());

		// Base -144 degrees (notch -4, the position of 216) plus ball notch 2 wraps round to 8.
		Snap(3, 2, -144f);
		Assert.Equal(new[] { m_Ball.m_MatSolved, m_Ball.m_MatActive }, Materials());
		Assert.Equal(0, m_Solved);

		// Base notch 5 plus ball notch 9 wraps round to 4.
		Snap(8, 9, 180f);
		Assert.Equal(new[] { m_Ball.m_MatSolved, m_Ball.m_MatSolved }, Materials());
		Assert.Equal(1, m_Solved);
	}

	[Fact]
	public void J59_AWrongPentagonOrNotch_LeavesTheSetActive()
	{
		Snap(5, 0, 0f);
		Snap(3, 3, 0f);
		Assert.Equal(new[] { m_Ball.m_MatActive, m_Ball.m_MatInactive }, Materials());
		Assert.Equal(0, m_Solved);
	}
}
