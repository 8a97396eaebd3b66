/*
 * Tests three rotator flaps and the checker that counts them. Each flap is a dial interaction
 * under a parent tilted -90 degrees about x, clamped between endcaps of 0 and 90 degrees. A small
 * press button sits one unit up the dial's local axis, which after the tilt points to -z, toward
 * the clicks. Press completion, dial grab and dial release call the flap's handlers, and the
 * constructor turns input on through the checker. Press clicks a button and runs 70 frames, and
 * Turn drags around a flap face. Tests follow m_flapStatus through LOCKED_ON_START, ROTABLE,
 * ON_TARGET_POSITION and SOLVED.
 */
using UnityEngine;
using UnityEngine.Events;
using Xunit;

/// <summary>
/// The change sphere's three rotator flaps as a scene wires them: each flap turns about its up axis (tilted
/// to face the camera) on a dial interaction, with a small press button in front of its centre; the checker
/// counts the flaps locked in place; the scene turns input on as the puzzle starts.
/// </summary>
public class J49_RotatorFlapTests : GameTest
{
	readonly InputRig m_Rig;
	readonly RotatorFlap[] m_Flaps = new RotatorFlap[3];
	readonly ChangeSphereRotatorChecker m_Checker;
	int m_Solved;

	/// <summary>
	/// Flaps 0, 1 and 2 are centred at x -3, 0 and 3 on the z = 6 plane.
	/// </summary>
	static Vector3 Center(int flap) { return new Vector3(3f * (flap - 1), 0f, 6f); }

	public J49_RotatorFlapTests()
	{
		m_Rig = new InputRig();
		for (int i = 0; i < 3; i++) m_Flaps[i] = Flap(i);
		var go = new GameObject("Checker");
		go.SetActive(false);
		m_Checker = go.AddComponent<ChangeSphereRotatorChecker>();
		m_Checker.EventSolvePuzzle = Event(() => m_Solved++);
		go.SetActive(true);
		// Input is switched on after the checker has been activated.
		m_Checker.SetInput(true);
	}

	/// <summary>
	/// Raise and lower sequences with no entries, so they finish without moving anything.
	/// </summary>
	static FySequence Sequence(GameObject go) { var sequence = go.AddComponent<FySequence>(); sequence.m_Entries = new FySequence.Entry[0]; return sequence; }

	RotatorFlap Flap(int index)
	{
		var tilt = new GameObject("Tilt" + index).transform;
		tilt.position = Center(index);
		tilt.rotation = Quaternion.Euler(-90f, 0f, 0f);
		var dial = m_Rig.Interaction<FyInteractionRotate>("Flap" + index, Vector3.zero);
		dial.transform.SetParent(tilt, false);
		dial.m_TargetTransform.SetToValue(dial.transform);
		// CLAMP holds the dial between 0 and 90 degrees, however far the pointer goes.
		dial.m_Endcaps = new Vector2(0f, 90f);
		dial.m_EndcapBehavior = FyMath.EndcapBehavior.CLAMP;
		var press = m_Rig.Interaction<FyInteractionPress>("Button" + index, Vector3.zero);
		press.transform.SetParent(dial.transform, false);
		press.transform.localPosition = Vector3.up;
		press.transform.localScale = Vector3.one * 0.2f;
		var path = new GameObject("Path" + index);
		path.SetActive(false);
		// A renderer with a material gives the modifier something to write its texture parameters
		// and colour to.
		path.AddComponent<MeshRenderer>().sharedMaterial = new Material((Shader)null);
		var modifier = path.AddComponent<FyMaterialModifier>();
		modifier.m_ModifyTexture = true;
		path.SetActive(true);
		var flap = dial.gameObject.AddComponent<RotatorFlap>();
		flap.m_PathMaterialModifier = modifier;
		// These flap fields are private, so they are set by reflection.
		BootScene.Set(flap, "m_SequenceRaise", Sequence(dial.gameObject));
		BootScene.Set(flap, "m_SequenceLower", Sequence(dial.gameObject));
		BootScene.Set(flap, "m_SolvedColor", Color.green);
		BootScene.Set(flap, "audio_OnUnlock", Asset<FyAudioAsset>("Unlock"));
		BootScene.Set(flap, "audio_OnLock", Asset<FyAudioAsset>("Lock"));
		press.m_Complete = Event(flap.OnFlapPressed);
		dial.m_Grabbed = Event(flap.OnFlapRotatorStart);
		dial.m_Released = Event(flap.OnFlapRotatorReleased);
		press.gameObject.SetActive(true);
		dial.gameObject.SetActive(true);
		return flap;
	}

	/// <summary>A point on flap i's face at an angle about the camera axis.</summary>
	static Vector3 Rim(int flap, float degrees) { return Center(flap) + Quaternion.AngleAxis(degrees, Vector3.forward) * (Vector3.right * 0.4f) + Vector3.back * 0.5f; }

	/// <summary>
	/// Clicks one unit in front of the flap centre at z 5, where the tilted button lies, then runs
	/// 70 frames.
	/// </summary>
	void Press(int flap) { m_Rig.Click(Center(flap) + Vector3.back); EngineDriver.Step(70, 1f / 60f); }

	void Turn(int flap, float to)
	{
		m_Rig.MouseDown(Rim(flap, 0f));
		// Steps 1 to 4 move the pointer to 25, 50, 75 and 100 percent of the angle, and steps 5 to
		// 12 hold the end point; a turn of -100 passes through -25, -50 and -75.
		for (int step = 1; step <= 12; step++) m_Rig.MouseMove(Rim(flap, to * Mathf.Min(step, 4) / 4f));
		m_Rig.MouseUp();
		EngineDriver.Step(30, 1f / 60f);
	}

	[Fact]
	public void J49_RotatorFlaps_UnlockTurnAndLockEachOfThree_SolvesTheChangeSphere()
	{
		for (int i = 0; i < 3; i++)
		{
			Assert.Equal(0, m_Solved);
			Press(i);
			Assert.Equal(RotatorFlap.FlapStatus.ROTABLE, m_Flaps[i].m_flapStatus);
			// A turn of -100 overshoots the endcap, so the clamp stops the flap at 90 degrees, its
			// target position.
			Turn(i, -100f);
			Assert.Equal(RotatorFlap.FlapStatus.ON_TARGET_POSITION, m_Flaps[i].m_flapStatus);
			Assert.Equal(90f, m_Flaps[i].transform.localEulerAngles.y, 2);
			// At the target, the path texture parameter z has reached 1.
			Assert.Equal(1f, m_Flaps[i].m_PathMaterialModifier.GetTextureParams().z, 2);
			Press(i);
			Assert.Equal(RotatorFlap.FlapStatus.SOLVED, m_Flaps[i].m_flapStatus);
			Assert.Equal(Color.green, m_Flaps[i].m_PathMaterialModifier.GetColor());
		}
		// The puzzle is solved only once, after all three flaps are locked.
		Assert.Equal(1, m_Solved);
	}

	[Fact]
	public void J49_FlapLeftShortOfItsEndCap_StaysTurnable_AndInputOffLocksEveryFlap()
	{
		Press(0);
		Turn(0, -45f);
		Press(0);
		// Left 45 degrees short of its endcap, the flap cannot be locked and stays turnable.
		Assert.Equal(RotatorFlap.FlapStatus.ROTABLE, m_Flaps[0].m_flapStatus);
		Assert.Equal(45f, m_Flaps[0].transform.localEulerAngles.y, 1);

		// With input off, a press leaves flap 1 locked and a drag leaves flap 0 at 45 degrees.
		m_Checker.SetInput(false);
		Press(1);
		Turn(0, -60f);
		Assert.Equal(RotatorFlap.FlapStatus.LOCKED_ON_START, m_Flaps[1].m_flapStatus);
		Assert.Equal(45f, m_Flaps[0].transform.localEulerAngles.y, 1);

		m_Checker.SetInput(true);
		Turn(0, -100f);
		Assert.Equal(RotatorFlap.FlapStatus.ON_TARGET_POSITION, m_Flaps[0].m_flapStatus);
	}
}
