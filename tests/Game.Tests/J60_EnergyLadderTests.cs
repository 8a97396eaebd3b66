using UnityEngine;
using UnityEngine.Events;
using Xunit;

/// <summary>
/// The energy ladder as a scene wires it: three upright rails 2 apart, each ending at a crystal lit by
/// its column's output, and four step points the manager fills with ladders spanning two rails; the
/// reset event puts the balls back, uncharges the ladders and darkens the crystals, and the puzzle is
/// complete when every crystal is lit.
/// </summary>
public class J60_EnergyLadderTests : GameTest
{
	const float Z = 10f;
	readonly PuzzleLadderManager m_Manager;
	readonly FyBooleanAsset m_Busy, m_Completed;
	readonly bool[] m_Lit = new bool[3];
	int m_Resets;

	static Transform Point(string name, Transform parent, Vector3 position)
	{
		var t = new GameObject(name).transform;
		t.parent = parent;
		t.localPosition = position;
		return t;
	}

	static FySequence Sequence(GameObject go)
	{
		var sequence = go.AddComponent<FySequence>();
		sequence.m_Entries = new FySequence.Entry[0];
		return sequence;
	}

	/// <summary>Ladders between rails 0-1 at heights 1 and 3, and between rails 1-2 at heights 2 and 3.5.</summary>
	public J60_EnergyLadderTests()
	{
		var prefabs = new GameObject("Prefabs");
		prefabs.SetActive(false);
		var ladder = Point("Ladder", prefabs.transform, Vector3.zero).gameObject.AddComponent<PuzzleLadderLadder>();
		var box = ladder.gameObject.AddComponent<BoxCollider>();
		box.size = new Vector3(2.2f, 0.2f, 0.2f);
		BootScene.Set(ladder, "m_LeftPoint", Point("Left", ladder.transform, Vector3.left));
		BootScene.Set(ladder, "m_RightPoint", Point("Right", ladder.transform, Vector3.right));
		BootScene.Set(ladder, "m_Collider", box);
		BootScene.Set(ladder, "m_GetCharge", Sequence(ladder.gameObject));
		BootScene.Set(ladder, "m_GetReady", Sequence(ladder.gameObject));
		var ball = Point("Ball", prefabs.transform, Vector3.zero).gameObject.AddComponent<PuzzleLadderBall>();
		BootScene.Set(ball, "m_Speed", 30f);

		var root = new GameObject("EnergyLadder");
		root.SetActive(false);
		m_Manager = root.AddComponent<PuzzleLadderManager>();
		m_Busy = Asset<FyBooleanAsset>("Busy");
		m_Completed = Asset<FyBooleanAsset>("Completed");
		BootScene.Set(m_Manager, "m_AssetLadderBusy", new FyBoolean { m_Asset = m_Busy });
		BootScene.Set(m_Manager, "m_AssetLadderCompleted", new FyBoolean { m_Asset = m_Completed });
		BootScene.Set(m_Manager, "m_PuzzleLadderPrefab", ladder);
		BootScene.Set(m_Manager, "audio_ResetLadders", Asset<FyAudioAsset>());
		m_Manager.m_PuzzleLadderBallPrefab = ball;
		var steps = Point("Steps", root.transform, Vector3.zero);
		foreach (Vector2 at in new[] { new Vector2(1f, 1f), new Vector2(3f, 2f), new Vector2(1f, 3f), new Vector2(3f, 3.5f) })
			Point("Step", steps, new Vector3(at.x, at.y, Z)).gameObject.AddComponent<PuzzleLadderStepPoint>();
		BootScene.Set(m_Manager, "m_PuzzleLadderRootObject", steps);
		var columns = new PuzzleLadderColumn[3];
		for (int i = 0; i < 3; i++)
		{
			int column = i;
			columns[i] = Point("Column" + i, root.transform, Vector3.zero).gameObject.AddComponent<PuzzleLadderColumn>();
			BootScene.Set(columns[i], "m_StartCap", Point("Start", columns[i].transform, new Vector3(2f * i, 0f, Z)));
			BootScene.Set(columns[i], "m_EndCap", Point("End", columns[i].transform, new Vector3(2f * i, 4.5f, Z)));
			BootScene.Set(columns[i], "m_OutputOn", Event(() => Light(column)));
		}
		BootScene.Set(m_Manager, "m_Columns", columns);
		m_Manager.OnReset = Event(() =>
		{
			m_Resets++;
			m_Manager.ResetAllBalls();
			foreach (PuzzleLadderLadder l in root.GetComponentsInChildren<PuzzleLadderLadder>())
				l.ResetLadderState();
			System.Array.Clear(m_Lit, 0, 3);
		});
		root.SetActive(true);
		EngineDriver.Step();
	}

	void Light(int column)
	{
		m_Lit[column] = true;
		if (System.Array.TrueForAll(m_Lit, lit => lit))
			m_Completed.Set(true);
	}

	PuzzleLadderBall Ball(int column) { return m_Manager.GetComponentsInChildren<PuzzleLadderColumn>()[column].EnergyBall; }

	int Charged() { return System.Array.FindAll(m_Manager.GetComponentsInChildren<BoxCollider>(), c => !c.enabled).Length; }

	/// <summary>Runs a column's ball and steps until the manager has finished with it (one frame past the ball's arrival).</summary>
	void Run(int column)
	{
		m_Manager.ExecuteLadderPuzzle(column);
		Assert.True(EngineDriver.RunUntil(() => !Ball(column).IsMoving, 600));
		EngineDriver.Step(2, 1f / 60f);
	}

	[Fact]
	public void J60_EnergyLadder_RunningTheRailsLeftToRight_LightsEveryCrystal_Completes()
	{
		// Rail 0 climbs over ladders 1, 2 and 3.5 to end on rail 1, charging them; rail 1 then
		// passes them to take the ladder at 3 onto rail 0; rail 2 passes every charged ladder.
		Run(0);
		Assert.Equal(new[] { false, true, false }, m_Lit);
		Assert.Equal(3, Charged());
		Assert.Equal(new Vector3(2f, 4.5f, Z), Ball(0).transform.position);
		Run(1);
		Assert.Equal(new[] { true, true, false }, m_Lit);
		Run(2);

		Assert.True(m_Completed.Get());
		Assert.Equal(1, m_Resets);
		Assert.Equal(4, Charged());
	}

	[Fact]
	public void J60_ARunHoldsTheBusyFlagUntilItEnds_AndAWrongOrderResetsTheLadder()
	{
		m_Manager.ExecuteLadderPuzzle(2);
		Assert.True(m_Busy.Get());
		Assert.True(EngineDriver.RunUntil(() => !m_Busy.Get(), 600));
		Assert.Equal(new[] { true, false, false }, m_Lit);

		// Rails 2, 1, 0 all end on rail 0: once every ball has run the ladder resets.
		Run(1);
		Run(0);
		Assert.False(m_Completed.Get());
		Assert.Equal(2, m_Resets);
		Assert.Equal(0, Charged());
		Assert.Equal(new[] { false, false, false }, m_Lit);
		Assert.Equal(new Vector3(0f, 0f, Z), Ball(0).transform.position);
		Assert.False(Ball(0).HasMoved);
	}
}
