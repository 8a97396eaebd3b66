/*
 * Drives the pan interaction with the mouse on the panel's face and checks its two-axis value,
 * notch index and events. The constructor sets a shared setup: collision-space input, a scale of
 * 100 per world unit on each axis, and endcaps of ±50. Each test may override this before
 * activating the object. Values are read through the Value property and compared within 0.01.
 * HoldThenRelease keeps the pointer still so the release starts from zero velocity.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using Xunit;

public class J15_PanTests : GameTest
{
	static readonly Vector3 Center = new Vector3(0f, 0f, 5f);
	readonly InputRig m_Rig;
	readonly List<string> m_Calls = new List<string>();
	readonly FyInteractionPan m_Pan;

	public J15_PanTests()
	{
		m_Rig = new InputRig();
		m_Pan = m_Rig.Interaction<FyInteractionPan>("Panel", Center);
		// Offsets from the grab point on the panel's face: 0.1 across the face is 10 on the value.
		m_Pan.m_InputCalculationSpace = FyMath.InputCalculationSpace.COLLISION;
		m_Pan.m_AxisScalars = new Vector2(100f, 100f);
		// Read as X min, X max, Y min, Y max, as the clamp and spring cases below bear out.
		m_Pan.m_AxisEndcaps = new Vector4(-50f, 50f, -50f, 50f);
		m_Pan.m_Grabbed = Event("Grabbed");
		m_Pan.m_Released = Event("Released");
		m_Pan.m_Accepted = Event("Accepted");
		m_Pan.m_Stopped = Event("Stopped");
		m_Pan.m_CurrentValue = Asset<FyVector2Asset>("Value");
		m_Pan.m_CurrentNotch = Asset<FyVector2IntAsset>("Notch");
	}

	/// <summary>
	/// Each event appends its name to m_Calls when raised.
	/// </summary>
	FyEvent Event(string name) { return Event(() => m_Calls.Add(name)); }

	/// <summary>A point on the panel's face facing the camera.</summary>
	static Vector3 Face(float x, float y) { return new Vector3(x, y, 4.5f); }

	Vector2 Value { get { return m_Pan.m_CurrentValue.Get(); } }

	static void AssertNear(Vector2 expected, Vector2 actual) { Assert.True(Vector2.Distance(expected, actual) < 0.01f, "expected " + expected + ", got " + actual); }

	/// <summary>Holds the pointer still long enough for the averaged velocity to settle to zero, then lets go.</summary>
	void HoldThenRelease() { EngineDriver.Step(4, 1f / 60f); m_Rig.MouseUp(); }

	[Fact]
	public void J15_Pan_DragMovesBothAxes_ReleaseSettlesOnTheNotch()
	{
		m_Pan.m_AxisEndcapBehaviorX = FyMath.EndcapBehavior.CLAMP;
		m_Pan.m_AxisEndcaps = new Vector4(-30f, 30f, -50f, 50f);
		// Six notches over the clamped -30..30 range makes each notch 10 wide. Value 10 is notch
		// (10 - -30) / 10 = 4, and value 30 is notch 6.
		m_Pan.m_AxisNotchCount = new Vector2Int(6, 0);
		m_Pan.gameObject.SetActive(true);

		m_Rig.MouseDown(Face(0f, 0f));
		// 0.13 across scales to 13, but the test expects 10, the nearest notch. Y has no notches
		// and reads 0.1 × 100 = 10 directly.
		m_Rig.MouseMove(Face(0.13f, 0.1f));
		AssertNear(new Vector2(10f, 10f), Value);
		Assert.Equal(new Vector2Int(4, 0), m_Pan.m_CurrentNotch.Get());
		// 0.4 across scales to 40 and is clamped to the X endcap 30 (notch 6). Y reads 0.2 × 100 =
		// 20.
		m_Rig.MouseMove(Face(0.4f, 0.2f));
		AssertNear(new Vector2(30f, 20f), Value);
		Assert.Equal(new Vector2Int(6, 0), m_Pan.m_CurrentNotch.Get());

		HoldThenRelease();
		Assert.True(EngineDriver.RunUntil(() => m_Calls.Contains("Stopped"), 600));
		AssertNear(new Vector2(30f, 20f), Value);
		Assert.Equal(new Vector2Int(6, 0), m_Pan.m_CurrentNotch.Get());
		Assert.Equal(new[] { "Grabbed", "Accepted", "Released", "Stopped" }, m_Calls);
	}

	[Fact]
	public void J15_Pan_Endcaps_WrapAndSpringWhileDragging_SpringBackOnRelease_OutsideValueIsClamped()
	{
		// X: 0.2 × 400 = 80 wraps around the 100-wide range to -20. Y: 0.35 × 200 = 70 overshoots
		// the 50 endcap by 20, and the test expects 60 while held and 50 once the spring-back
		// ends.
		m_Pan.m_AxisScalars = new Vector2(400f, 200f);
		m_Pan.gameObject.SetActive(true);
		m_Rig.MouseDown(Face(0f, 0f));
		m_Rig.MouseMove(Face(0.2f, 0.35f));
		AssertNear(new Vector2(-20f, 60f), Value);
		HoldThenRelease();
		Assert.True(EngineDriver.RunUntil(() => m_Calls.Contains("Stopped"), 600));
		AssertNear(new Vector2(-20f, 50f), Value);

		// Writing -500 into the asset directly is expected to clamp Y to -50 at once, with no drag
		// involved.
		m_Pan.m_CurrentValue.Set(new Vector2(10f, -500f));
		AssertNear(new Vector2(10f, -50f), Value);
		m_Rig.MouseDown(Face(0f, 0f));
		m_Rig.MouseMove(Face(0.05f, 0.1f));
		// The new drag starts from the clamped (10, -50): 0.05 × 400 adds 20 on X and 0.1 × 200
		// adds 20 on Y.
		AssertNear(new Vector2(30f, -30f), Value);
	}

	[Fact]
	public void J15_Pan_AcceptThreshold_ThenLockToThePrimaryAxis()
	{
		m_Pan.m_AxisAcceptThreshold = new Vector2(10f, 10f);
		m_Pan.m_AxisLockToPrimary = true;
		m_Pan.gameObject.SetActive(true);
		m_Rig.MouseDown(Face(0f, 0f));
		m_Rig.MouseMove(Face(0.05f, 0.03f));
		Assert.Equal(new[] { "Grabbed" }, m_Calls);
		AssertNear(new Vector2(5f, 3f), Value);

		m_Rig.MouseMove(Face(0.3f, 0.12f));
		Assert.Equal(new[] { "Grabbed", "Accepted" }, m_Calls);
		AssertNear(new Vector2(30f, 0f), Value);
		m_Rig.MouseMove(Face(0.2f, -0.3f));
		AssertNear(new Vector2(20f, 0f), Value);
	}

	[Fact]
	public void J15_Pan_ForceReset_StopsTheCoastSilently_AndTheNextDragStartsFromIt()
	{
		// Endcaps are widened to ±500 so the coast runs freely without meeting one.
		m_Pan.m_AxisEndcaps = new Vector4(-500f, 500f, -500f, 500f);
		m_Pan.gameObject.SetActive(true);
		m_Rig.MouseDown(Face(0f, 0f));
		m_Rig.MouseMove(Face(0.2f, 0f));
		m_Rig.MouseUp();
		EngineDriver.Step(3, 1f / 60f);
		// The drag alone gives 0.2 × 100 = 20, so x past 20 shows the coast has carried it
		// further.
		Assert.True(Value.x > 20f);

		// ForceReset sets the value to (-5, 7) and ends the coast. The value then stays fixed for
		// 30 frames, and no Stopped is raised.
		m_Pan.ForceReset(new Vector2(-5f, 7f));
		Vector2 atReset = Value;
		EngineDriver.Step(30, 1f / 60f);
		Assert.Equal(atReset, Value);
		Assert.DoesNotContain("Stopped", m_Calls);

		m_Rig.MouseDown(Face(0f, 0f));
		m_Rig.MouseMove(Face(0.1f, 0.1f));
		// (-5, 7) plus 0.1 × 100 on each axis.
		AssertNear(new Vector2(5f, 17f), Value);
	}

	[Fact]
	public void J15_Pan_Disable_StopsOnlyACoastStillRunning()
	{
		m_Pan.gameObject.SetActive(true);
		m_Rig.MouseDown(Face(0f, 0f));
		m_Rig.MouseMove(Face(0.2f, 0f));
		m_Rig.MouseUp();
		EngineDriver.Step();
		// Only one frame has passed since release, so the coast is still running and disabling is
		// expected to raise Stopped.
		m_Pan.enabled = false;
		Assert.Equal(new[] { "Grabbed", "Accepted", "Released", "Stopped" }, m_Calls);

		m_Pan.enabled = true;
		EngineDriver.Step();
		m_Rig.MouseDown(Face(0f, 0f));
		m_Rig.MouseMove(Face(0.1f, 0f));
		HoldThenRelease();
		Assert.True(EngineDriver.RunUntil(() => m_Calls.Count == 8, 600));
		// That coast has already ended with its own Stopped, so this disable must add no ninth
		// call.
		m_Pan.enabled = false;
		Assert.Equal(new[] { "Grabbed", "Accepted", "Released", "Stopped", "Grabbed", "Accepted", "Released", "Stopped" }, m_Calls);
	}
}
