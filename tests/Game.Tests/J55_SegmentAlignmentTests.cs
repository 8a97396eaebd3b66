/*
 * Tests the segment alignment controller, which checks each segment under the sword root against
 * the root's transform and raises the solved event once all of them are upright. Segment gives a
 * child a rolled facing transform and a state asset. One test drags rotate dials whose stop calls
 * CheckSolved, and the other sets rotations and calls CheckSolved directly.
 */
using UnityEngine;
using UnityEngine.Events;
using Xunit;

public class J55_SegmentAlignmentTests : GameTest
{
	readonly GameObject m_Root;
	readonly SegmentAlignmentController m_Controller;
	readonly FyEventAsset m_Solved;
	int m_Solves;

	public J55_SegmentAlignmentTests()
	{
		m_Root = new GameObject("Sword");
		m_Root.SetActive(false);
		m_Controller = m_Root.AddComponent<SegmentAlignmentController>();
		m_Solved = Asset<FyEventAsset>("SwordAssembled");
		m_Solved.Register(new BootScene.Listener(() => m_Solves++));
		BootScene.Set(m_Controller, "m_CompareTransform", m_Root.transform);
		BootScene.Set(m_Controller, "m_OnSolvedEvent", m_Solved);
	}

	/// <summary>A segment under the sword, whose facing reference is its up axis turned by a roll about the forward axis.</summary>
	static AlignmentSegment Segment(GameObject go, float roll, FyBooleanAsset solved)
	{
		var facing = new GameObject("Facing").transform;
		facing.parent = go.transform;
		facing.localRotation = Quaternion.AngleAxis(roll, Vector3.forward);
		var segment = go.AddComponent<AlignmentSegment>();
		BootScene.Set(segment, "m_CorrectFacingTransform", facing);
		BootScene.Set(segment, "m_SolvedState", solved);
		return segment;
	}

	[Fact]
	public void J55_SegmentAlignment_TurningEverySegmentUpright_AssemblesTheSword()
	{
		var rig = new InputRig();
		var centers = new[] { new Vector3(-1f, 0f, 5f), new Vector3(1f, 0f, 5f) };
		var states = new FyBooleanAsset[2];
		foreach (int i in new[] { 0, 1 })
		{
			var dial = rig.Interaction<FyInteractionRotate>("Segment" + i, centers[i]);
			dial.transform.parent = m_Root.transform;
			// The dial turns its own object, which is the parent of the segment's facing
			// transform.
			dial.m_TargetTransform.SetToValue(dial.transform);
			dial.m_RotationAxis = FyMath.Axis.FORWARD;
			dial.m_NotchCount = 4;
			dial.m_Endcaps = new Vector2(0f, 180f);
			dial.m_Stopped = Event(m_Controller.CheckSolved);
			Segment(dial.gameObject, -90f, states[i] = Asset<FyBooleanAsset>());
			dial.gameObject.SetActive(true);
		}
		m_Root.SetActive(true);
		EngineDriver.Step();

		foreach (int i in new[] { 0, 1 })
		{
			Vector3 right = centers[i] + Vector3.right * 0.4f;
			rig.MouseMove(right);
			rig.MouseDown(right);
			// The drag sweeps 0, 25, then 50 degrees around the centre at radius 0.4. The test
			// then waits up to 600 frames for the segment's state to turn true.
			rig.MouseMove(centers[i] + Quaternion.AngleAxis(25f, Vector3.forward) * Vector3.right * 0.4f);
			rig.MouseMove(centers[i] + Quaternion.AngleAxis(50f, Vector3.forward) * Vector3.right * 0.4f);
			rig.MouseUp();
			Assert.True(EngineDriver.RunUntil(() => states[i].Get(), 600));
			// Segment 0 alone leaves the sword unsolved with 0 solves, and segment 1 makes it 1.
			Assert.Equal(i, m_Solves);
		}
		Assert.Equal(1, m_Solves);
	}

	[Fact]
	public void J55_EverySegmentIsRefreshedOnEachCheck_ASegmentWithoutStateStillCounts_AndTheSwordSolvesOnlyWhenAllAreUpright()
	{
		FyBooleanAsset a = Asset<FyBooleanAsset>(), b = Asset<FyBooleanAsset>();
		// A is off by -90 degrees, B is upright at 0, and C is off by -90 with no state asset.
		Transform first = Child("A", -90f, a), second = Child("B", 0f, b), stateless = Child("C", -90f, null);
		m_Root.SetActive(true);
		EngineDriver.Step();

		m_Controller.CheckSolved();
		Assert.False(a.Get());
		Assert.True(b.Get());

		// Turning A by 90 cancels its -90 roll, but C still keeps the sword unsolved.
		first.localRotation = Quaternion.AngleAxis(90f, Vector3.forward);
		m_Controller.CheckSolved();
		Assert.True(a.Get());
		Assert.Equal(0, m_Solves);

		// Turning B by 90 puts it off upright, so its state is refreshed back to false.
		stateless.localRotation = first.localRotation;
		second.localRotation = first.localRotation;
		m_Controller.CheckSolved();
		Assert.False(b.Get());
		Assert.Equal(0, m_Solves);

		// A, B and C are now all upright; C counts even though it has no state asset.
		second.localRotation = Quaternion.identity;
		m_Controller.CheckSolved();
		Assert.Equal(1, m_Solves);
	}

	Transform Child(string name, float roll, FyBooleanAsset solved)
	{
		var go = new GameObject(name);
		go.transform.parent = m_Root.transform;
		return Segment(go, roll, solved).transform;
	}
}
