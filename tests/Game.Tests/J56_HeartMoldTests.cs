/*
 * Tests the heart mold manager and the corners and clamp audio it controls; the manager is
 * expected to apply the active and inactive object lists of the StateInfo for each state. The
 * constructor builds the mold under an inactive root and adds the manager last, so the state list
 * can reference the finished corners. The tests enable the puzzle through its asset, move between
 * states with ChangeState, drive the clamp through float assets, solve corners by rotating discs
 * and calling CheckSolved, and step frames while MoveCornersIntoPlace slides corners along their
 * paths.
 */
using FMODUnity;
using System.Collections.Generic;
using UnityEngine;
using Xunit;
using S = HeartMoldManager.EHeartMoldStates;

public class J56_HeartMoldTests : GameTest
{
	/// <summary>
	/// This is the event the clamp audio plays; the tests read it back through
	/// RuntimeManager.IsPlaying.
	/// </summary>
	const string Grind = "event:/HeartMold/Clamp";
	readonly HeartMoldManager m_Manager;
	readonly FyBooleanAsset m_Enabled;
	readonly GameObject m_Clamps, m_Lid, m_Done;
	readonly HeartMoldCorner[] m_Corners = new HeartMoldCorner[2];
	readonly Transform[] m_Discs = new Transform[2];
	readonly GameObject[] m_Feedback = new GameObject[2];
	readonly FyBooleanAsset[] m_Completed = new FyBooleanAsset[2];
	readonly FyFloatAsset m_Velocity, m_Progress, m_Speed;

	/// <summary>
	/// The inactive objects are taken as params, so a state can leave them out.
	/// </summary>
	static HeartMoldManager.StateInfo State(S state, GameObject[] active, params GameObject[] inactive)
	{
		return new HeartMoldManager.StateInfo { State = state, ActiveObjects = active, InactiveObjects = inactive };
	}

	/// <summary>The mold: clamps with their audio, a lid, two corners (a disc the player turns, turned 90 degrees off; each assembles along a path to (i, 1, 0)) and a completed object.</summary>
	public J56_HeartMoldTests()
	{
		m_Enabled = Asset<FyBooleanAsset>("Enabled");
		m_Velocity = Asset<FyFloatAsset>("Velocity");
		m_Progress = Asset<FyFloatAsset>("Progress");
		m_Speed = Asset<FyFloatAsset>("Speed");
		var root = new GameObject("HeartMold");
		root.SetActive(false);
		m_Clamps = new GameObject("Clamps");
		// Clamps start inactive, and only the CLOSE_CLAMPS entry lists them as active.
		m_Clamps.SetActive(false);
		var player = m_Clamps.AddComponent<FyAudioPlayer>();
		player.m_AudioAsset = Asset<FyAudioAsset>();
		player.m_AudioAsset.m_Event = Grind;
		var audio = m_Clamps.AddComponent<HeartMoldClampAudio>();
		BootScene.Set(audio, "m_ClampVelocity", m_Velocity);
		BootScene.Set(audio, "m_ClampProgress", m_Progress);
		BootScene.Set(audio, "m_AudioSpeed", m_Speed);
		BootScene.Set(audio, "m_MinVelocity", 1f);
		BootScene.Set(audio, "m_MaxVelocity", 5f);
		m_Lid = new GameObject("Lid");
		m_Done = new GameObject("Done");
		for (int i = 0; i < 2; i++)
		{
			var go = new GameObject("Corner" + i);
			go.SetActive(false);
			go.transform.parent = root.transform;
			m_Corners[i] = go.AddComponent<HeartMoldCorner>();
			m_Discs[i] = new GameObject("Disc" + i).transform;
			// Each disc starts 90 degrees about z away from the identity rotation of its compare
			// transform.
			m_Discs[i].rotation = Quaternion.Euler(0f, 0f, 90f);
			m_Feedback[i] = new GameObject("Feedback" + i);
			m_Completed[i] = Asset<FyBooleanAsset>("Corner" + i);
			var path = new GameObject("Path" + i).AddComponent<FyPath>();
			path.m_EndPointA = new GameObject("Start" + i).transform;
			path.m_EndPointB = new GameObject("Slot" + i).transform;
			// Corners and path starts sit at the origin, so corner i travels from (0, 0, 0) to (i,
			// 1, 0).
			path.m_EndPointB.position = new Vector3(i, 1f, 0f);
			BootScene.Set(m_Corners[i], "m_ControllerTransform", m_Discs[i]);
			BootScene.Set(m_Corners[i], "m_CompareTransform", new GameObject("Upright").transform);
			BootScene.Set(m_Corners[i], "m_SolvedFeedback", m_Feedback[i]);
			BootScene.Set(m_Corners[i], "m_AssemblePath", path);
			BootScene.Set(m_Corners[i], "m_MoveOnPathDuration", 0.5f);
			BootScene.Set(m_Corners[i], "m_CompletedAsset", m_Completed[i]);
		}
		m_Manager = root.AddComponent<HeartMoldManager>();
		BootScene.Set(m_Manager, "m_PuzzleEnabledAsset", m_Enabled);
		BootScene.Set(m_Manager, "m_StateInfos", new List<HeartMoldManager.StateInfo>
		{
			State(S.DISABLED, new GameObject[0], m_Lid, m_Done),
			State(S.CLOSE_CLAMPS, new[] { m_Clamps }),
			State(S.CLOSE_LID, new[] { m_Lid }, m_Clamps),
			State(S.TURN_DISCS, new[] { m_Corners[0].gameObject, m_Corners[1].gameObject }, m_Lid),
			State(S.COMPLETED, new[] { m_Done }),
		});
		root.SetActive(true);
	}

	static void Near(Vector3 expected, Vector3 actual) { Assert.True(Vector3.Distance(expected, actual) < 1e-4f, expected + " != " + actual); }

	[Fact]
	public void J56_HeartMold_ClampsLidAndDiscs_AssembleTheMold()
	{
		// The lid was created active, so this expects the manager to have applied the DISABLED
		// entry when the root was activated.
		Assert.False(m_Lid.activeSelf);
		m_Enabled.SetValue(true);
		m_Manager.ChangeState((int)S.CLOSE_CLAMPS);
		Assert.True(m_Clamps.activeSelf);
		m_Velocity.Set(3f);
		EngineDriver.Step();
		Assert.True(RuntimeManager.IsPlaying(Grind));
		// A velocity of 3 within the 1 to 5 range gives (3 − 1) / (5 − 1) = 0.5.
		Assert.Equal(0.5f, m_Speed.Get(), 4);
		// Full progress is expected to stop the grind sound and set the velocity to zero.
		m_Progress.Set(1f);
		EngineDriver.Step();
		Assert.False(RuntimeManager.IsPlaying(Grind));
		Assert.Equal(0f, m_Velocity.Get());

		m_Manager.ChangeState((int)S.CLOSE_LID);
		m_Manager.ChangeState((int)S.TURN_DISCS);
		Assert.False(m_Clamps.activeSelf || m_Lid.activeSelf);
		Assert.False(m_Completed[0].Get() || m_Feedback[0].activeSelf);
		for (int i = 0; i < 2; i++)
		{
			// A disc five degrees off upright still counts as solved.
			m_Discs[i].rotation = Quaternion.Euler(0f, 0f, 5f);
			m_Corners[i].CheckSolved();
		}
		Assert.True(m_Completed[0].Get() && m_Completed[1].Get() && m_Feedback[1].activeSelf);

		for (int i = 0; i < 2; i++)
		{
			// With a 2 s ease-in-out, 60 frames is half the time, where the symmetric curve is at
			// 0.5, so each corner is half-way; 80 more frames pass the end of the path.
			BootScene.Set(m_Corners[i], "m_MoveOnPathCurve", AnimationCurve.EaseInOut(0f, 0f, 1f, 1f));
			BootScene.Set(m_Corners[i], "m_MoveOnPathDuration", 2f);
		}
		m_Manager.MoveCornersIntoPlace();
		EngineDriver.Step(60, 1f / 60f);
		for (int i = 0; i < 2; i++)
			Near(new Vector3(i, 1f, 0f) * 0.5f, m_Corners[i].transform.position);     // half-way in time: the eased midpoint
		EngineDriver.Step(80, 1f / 60f);
		for (int i = 0; i < 2; i++)
			Near(new Vector3(i, 1f, 0f), m_Corners[i].transform.position);
		m_Manager.ChangeState((int)S.COMPLETED);
		Assert.True(m_Done.activeSelf);
	}

	[Fact]
	public void J56_WhileDisabled_StatesAreOnlyRecorded_RefreshAppliesThem_AndATurnedBackCornerIsUnsolved()
	{
		// Enabled is still false, so the state is only stored here; Refresh applies it once the
		// puzzle is enabled.
		m_Manager.ChangeState((int)S.TURN_DISCS);
		Assert.False(m_Corners[0].gameObject.activeSelf);
		m_Enabled.SetValue(true);
		m_Manager.Refresh();
		Assert.True(m_Corners[0].gameObject.activeSelf);

		m_Discs[0].rotation = Quaternion.identity;
		m_Corners[0].CheckSolved();
		// The corner is solved at identity, then turned 15 degrees about x and checked again;
		// completed and feedback must then both read off.
		m_Discs[0].rotation = Quaternion.Euler(15f, 0f, 0f);
		m_Corners[0].CheckSolved();
		Assert.False(m_Completed[0].Get() || m_Feedback[0].activeSelf);
	}

	[Fact]
	public void J56_ClampAudio_StopsWhenTheClampHalts_AndOnlyActiveCornersMove()
	{
		m_Enabled.SetValue(true);
		m_Manager.ChangeState((int)S.CLOSE_CLAMPS);
		m_Velocity.Set(9f);
		EngineDriver.Step();
		// A velocity of 9 is above the maximum of 5, so the speed clamps to 1.
		Assert.Equal(1f, m_Speed.Get());
		m_Velocity.Set(0f);
		EngineDriver.Step();
		Assert.False(RuntimeManager.IsPlaying(Grind));
		Assert.Equal(0f, m_Speed.Get());

		// Only corner 1 is active. Forty frames exceed its 0.5 s path, while the inactive corner 0
		// stays at the origin.
		m_Corners[1].gameObject.SetActive(true);
		m_Manager.MoveCornersIntoPlace();
		EngineDriver.Step(40, 1f / 60f);
		Near(new Vector3(1f, 1f, 0f), m_Corners[1].transform.position);
		Near(Vector3.zero, m_Corners[0].transform.position);
	}
}
