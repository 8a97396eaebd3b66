/*
 * Tests a beam roulette puzzle in which a dial decides whether two beams run clear. Two emitters
 * at x = 1.5 and x = -1.5 fire along +z, and a four-notch dial centred between them carries one
 * blocker at local x 1.5, so at rest it stands in the x = 1.5 beam. QuarterTurn drags the pointer
 * around the dial's rim to turn it 90 degrees, then lets it settle. The tests step fixed 1/60
 * frames and watch the asset's IsCompleted, the beam end points and the centre crystal. Dispose
 * deactivates the asset before the base cleanup runs.
 */
using UnityEngine;
using Xunit;

/// <summary>
/// A beam roulette as a scene wires it: two emitters shooting along +z past a dial the player turns about
/// the camera axis, with one blocker on the dial's rim; the beams are clear only with the dial a quarter turn round.
/// </summary>
public class J48_BeamRouletteTests : GameTest, System.IDisposable
{
	static readonly Vector3 Center = new Vector3(0f, 0f, 6f);
	readonly InputRig m_Rig;
	readonly PzPuzzleAsset m_Asset;
	readonly BeamRoulettePuzzle m_Puzzle;
	readonly Transform m_Crystal;

	public J48_BeamRouletteTests()
	{
		m_Rig = new InputRig();
		// The asset's sub-assets are generated before use, so that activation and completion can
		// be read through it.
		m_Asset = BootScene.Asset<PzPuzzleAsset>("Beams");
		m_Asset.GenerateSubAssets();

		var dial = m_Rig.Interaction<FyInteractionRotate>("Dial", Center);
		dial.m_TargetTransform.SetToValue(dial.transform);
		dial.m_RotationAxis = FyMath.Axis.FORWARD;
		dial.m_NotchCount = 4;
		// Endcaps of -180 and 180 let the dial make full turns either way.
		dial.m_Endcaps = new Vector2(-180f, 180f);
		var blocker = new GameObject("Blocker");
		blocker.transform.SetParent(dial.transform, false);
		// The blocker's default unit box spans z 5.5 to 6.5 at x 1.5, which is where the blocked
		// beam is expected to end.
		blocker.transform.localPosition = new Vector3(1.5f, 0f, 0f);
		blocker.AddComponent<BoxCollider>();
		dial.gameObject.SetActive(true);

		var emitters = new GameObject("Emitters").transform;
		foreach (float x in new[] { 1.5f, -1.5f })
		{
			var emitter = new GameObject("Emitter").transform;
			emitter.SetParent(emitters, false);
			// Emitters start at z 3; with the beam length of 6 a clear beam ends near z 9, which
			// the test checks as z > 8.5.
			emitter.position = new Vector3(x, 0f, 3f);
		}
		var go = new GameObject("BeamRoulette");
		go.SetActive(false);
		m_Puzzle = go.AddComponent<BeamRoulettePuzzle>();
		// The puzzle component starts disabled, and the first test expects it disabled again after
		// completion.
		m_Puzzle.enabled = false;
		m_Puzzle.m_PuzzleAsset = m_Asset;
		m_Puzzle.m_LaserEmitterParent = emitters;
		m_Puzzle.m_layerMask = Physics.AllLayers;
		m_Puzzle.m_beamLenght = 6f;
		m_Puzzle.m_beamPrefabLR = new GameObject("Beam").AddComponent<LineRenderer>();
		m_Puzzle.m_beamPrefabHit = new GameObject("Hit").transform;
		m_Puzzle.audio_BeamHitsCenter = Asset<FyAudioAsset>("HitsCenter");
		m_Puzzle.audio_BeamExtends = Asset<FyAudioAsset>("Extends");
		m_Puzzle.m_CenterCrystal = m_Crystal = new GameObject("Crystal").transform;
		// Beams must stay clear for half a second before the puzzle completes.
		m_Puzzle.m_RequiredSolveTime = 0.5f;
		go.SetActive(true);
	}

	void System.IDisposable.Dispose()
	{
		// The asset is deactivated before the base Dispose runs.
		m_Asset.DoDeactivate();
		Dispose();
	}

	/// <summary>
	/// The asset is activated before the puzzle's own OnActivate.
	/// </summary>
	void Activate() { m_Asset.DoActivate(); m_Puzzle.OnActivate(); }

	/// <summary>
	/// A point 0.4 from the dial centre at the given angle, pulled 0.5 toward the camera to z 5.5;
	/// Rim(90) is (0, 0.4, 5.5).
	/// </summary>
	static Vector3 Rim(float degrees) { return Center + Quaternion.AngleAxis(degrees, Vector3.forward) * (Vector3.right * 0.4f) + Vector3.back * 0.5f; }

	/// <summary>Drags the dial by a quarter turn from where it is and lets it settle into its notch.</summary>
	void QuarterTurn(float sign)
	{
		m_Rig.MouseDown(Rim(0f));
		m_Rig.MouseMove(Rim(sign * 45f));
		// Repeating the final point gives the dial time to catch up with the pointer.
		for (int i = 0; i < 10; i++) m_Rig.MouseMove(Rim(sign * 90f));
		m_Rig.MouseUp();
		EngineDriver.Step(5, 1f / 60f);
	}

	LineRenderer[] Beams() { return m_Puzzle.GetComponentsInChildren<LineRenderer>(); }

	[Fact]
	public void J48_BeamRoulette_TurningTheBlockerOffTheBeams_CompletesOnceTheyStayClear()
	{
		Activate();
		EngineDriver.Step(120, 1f / 60f);
		Assert.False(m_Asset.IsCompleted);
		// At rest the beam stops on the blocker's front face at (1.5, 0, 5.5).
		Assert.True(Vector3.Distance(new Vector3(1.5f, 0f, 5.5f), Beams()[0].GetPosition(1)) < 1e-3f, "blocked end " + Beams()[0].GetPosition(1));

		QuarterTurn(1f);
		Assert.True(EngineDriver.RunUntil(() => m_Asset.IsCompleted, 60));
		Assert.False(m_Puzzle.enabled);
		foreach (LineRenderer beam in Beams()) Assert.True(beam.GetPosition(1).z > 8.5f, "beam end " + beam.GetPosition(1));
		// The centre crystal has been turned away from identity by the time the puzzle completes.
		Assert.NotEqual(Quaternion.identity, m_Crystal.rotation);
	}

	[Fact]
	public void J48_BlockingEitherBeam_RestartsTheClearTime()
	{
		// One second of clear time is required here, so the 20-frame gaps (a third of a second)
		// cannot complete the puzzle on their own.
		m_Puzzle.m_RequiredSolveTime = 1f;
		Activate();
		QuarterTurn(1f);
		EngineDriver.Step(20, 1f / 60f);
		// A second quarter turn carries the blocker to local x -1.5, into the other beam.
		QuarterTurn(1f);
		EngineDriver.Step(120, 1f / 60f);
		Assert.False(m_Asset.IsCompleted);

		// Turning back clears both beams; the clear time starts over, so the puzzle completes only
		// during the later wait.
		QuarterTurn(-1f);
		EngineDriver.Step(20, 1f / 60f);
		Assert.False(m_Asset.IsCompleted);
		Assert.True(EngineDriver.RunUntil(() => m_Asset.IsCompleted, 60));
	}
}
