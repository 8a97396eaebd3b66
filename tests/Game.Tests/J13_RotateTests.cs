/*
 * Checks the rotate interaction on a dial facing the camera: dragging around its centre turns it,
 * releasing lets it coast, and notches and endcaps limit where it settles. Dial wires a dial at
 * Center with value, notch and event assets and leaves it inactive, so each test can set its
 * fields first. Rim gives pointer positions 0.4 from the centre at an angle, and AssertTurned
 * compares the dial's local rotation with a turn about forward, within 0.1 degrees.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class J13_RotateTests : GameTest
{
	static readonly Vector3 Center = new Vector3(0f, 0f, 5f);
	readonly InputRig m_Rig;
	readonly List<string> m_Events = new List<string>();
	FyFloatAsset m_Value;
	FyIntegerAsset m_Notch;

	public J13_RotateTests() { m_Rig = new InputRig(); }

	FyEvent Event(string name) { return RecordedEvent(name, m_Events); }

	/// <summary>A dial facing the camera, turning about its forward axis, wired to value, notch and event assets; still inactive.</summary>
	FyInteractionRotate Dial(int notches, Vector2 endcaps, FyMath.EndcapBehavior endcap)
	{
		var dial = m_Rig.Interaction<FyInteractionRotate>("Dial", Center);
		dial.m_TargetTransform.SetToValue(dial.transform);
		dial.m_RotationAxis = FyMath.Axis.FORWARD;
		dial.m_NotchCount = notches;
		dial.m_Endcaps = endcaps;
		dial.m_EndcapBehavior = endcap;
		dial.m_CurrentValue = m_Value = Asset<FyFloatAsset>("Value");
		dial.m_CurrentNotch = m_Notch = Asset<FyIntegerAsset>("Notch");
		dial.m_Grabbed = Event("Grabbed");
		dial.m_Released = Event("Released");
		dial.m_Accepted = Event("Accepted");
		dial.m_Stopped = Event("Stopped");
		return dial;
	}

	/// <summary>A point on the dial's face, at an angle from its right axis (positive turns toward up).</summary>
	static Vector3 Rim(float degrees) { return Center + Quaternion.AngleAxis(degrees, Vector3.forward) * (Vector3.right * 0.4f); }

	static void AssertTurned(float degrees, Transform t) { Assert.True(Quaternion.Angle(Quaternion.AngleAxis(degrees, Vector3.forward), t.localRotation) < 0.1f, "rotation " + t.localRotation.eulerAngles); }

	[Fact]
	public void J13_Rotate_DragTurnsTheDial_ReleaseCoastsIntoTheNextNotch()
	{
		var dial = Dial(3, new Vector2(0f, 120f), FyMath.EndcapBehavior.CLAMP);
		dial.m_AcceptThreshold = 10f;
		dial.gameObject.SetActive(true);

		m_Rig.MouseDown(Rim(0f));
		m_Rig.MouseMove(Rim(25f));
		m_Rig.MouseMove(Rim(50f));
		// The pointer moved 50° and the value reads 40°, which is 10° less, the accept threshold
		// set above. Three notches over 0..120 sit 40° apart, so 40 is notch 1.
		Assert.Equal(40f, m_Value.Get(), 3);
		Assert.Equal(1, m_Notch.Get());
		AssertTurned(40f, dial.transform);

		// Grabbed again while it coasts: it stops on the nearest notch of its endcap range.
		m_Rig.MouseUp();
		EngineDriver.Step(2, 1f / 60f);
		m_Rig.MouseDown(Rim(0f));
		Assert.Equal(80f, m_Value.Get(), 3);
		Assert.Equal(2, m_Notch.Get());
		AssertTurned(80f, dial.transform);

		m_Rig.MouseUp();
		Assert.True(EngineDriver.RunUntil(() => m_Events.Count == 7, 600));
		Assert.Equal(80f, m_Value.Get(), 3);
		Assert.Equal(2, m_Notch.Get());
		AssertTurned(80f, dial.transform);
		// The second grab logs no Accepted: the pointer did not move between that down and up.
		Assert.Equal(new[] { "Grabbed", "Accepted", "Released", "Stopped", "Grabbed", "Released", "Stopped" }, m_Events);
	}

	[Fact]
	public void J13_Rotate_GrabWhileCoastingWithoutNotches_StopsWhereItIs()
	{
		var dial = Dial(0, new Vector2(-180f, 180f), FyMath.EndcapBehavior.WRAP);
		dial.gameObject.SetActive(true);
		m_Rig.MouseDown(Rim(0f));
		m_Rig.MouseMove(Rim(30f));
		m_Rig.MouseUp();
		EngineDriver.Step(5, 1f / 60f);
		float coasted = m_Value.Get();
		Assert.True(coasted > 30f);

		m_Rig.MouseDown(Rim(0f));
		// With no notches, the grab stops the coast at once and the value stays where it was.
		Assert.Equal(coasted, m_Value.Get());
		Assert.Equal(new[] { "Grabbed", "Accepted", "Released", "Stopped", "Grabbed" }, m_Events);
		m_Rig.MouseMove(Rim(10f));
		Assert.Equal(coasted + 10f, m_Value.Get(), 2);
		AssertTurned(coasted + 10f, dial.transform);
	}

	[Fact]
	public void J13_Rotate_ClampEndcap_HoldsWhileDraggingAndCoasting_MaxIsTheLastNotch()
	{
		var dial = Dial(3, new Vector2(0f, 120f), FyMath.EndcapBehavior.CLAMP);
		dial.gameObject.SetActive(true);
		m_Rig.MouseDown(Rim(0f));
		m_Rig.MouseMove(Rim(40f));
		m_Rig.MouseMove(Rim(110f));
		Assert.Equal(3, m_Notch.Get());
		m_Rig.MouseMove(Rim(160f));
		// The 160° drag stops at the 120° cap, and notch 3 sits on that cap.
		Assert.Equal(120f, m_Value.Get(), 3);
		Assert.Equal(3, m_Notch.Get());
		m_Rig.MouseMove(Rim(110f));
		Assert.Equal(80f, m_Value.Get(), 2);

		m_Rig.MouseMove(Rim(130f));
		m_Rig.MouseUp();
		Assert.True(EngineDriver.RunUntil(() => m_Events.Contains("Stopped"), 2000));
		Assert.Equal(120f, m_Value.Get(), 3);
		Assert.Equal(3, m_Notch.Get());
		// After the release near the cap the dial settles at 120, the last notch, not beyond it.
		AssertTurned(120f, dial.transform);
	}

	[Fact]
	public void J13_Rotate_NotchOnStart_TakesTheSavedNotch()
	{
		var dial = Dial(4, new Vector2(0f, 180f), FyMath.EndcapBehavior.CLAMP);
		dial.m_SetNotchOnStart = true;
		dial.m_InitialNotch = 1;
		dial.m_SavedNotch = Asset<FyIntegerAsset>("Saved");
		dial.m_SavedNotch.Set(3);
		dial.gameObject.SetActive(true);
		EngineDriver.Step();
		// Four notches over 0..180 sit 45° apart; the saved notch 3 (135°) wins over
		// m_InitialNotch 1 (45°).
		Assert.Equal(135f, m_Value.Get(), 3);
		Assert.Equal(3, m_Notch.Get());
		AssertTurned(135f, dial.transform);

		m_Rig.MouseDown(Rim(0f));
		m_Rig.MouseMove(Rim(-40f));
		// Dragging 40° the other way leaves the dial on 90, notch 2 (2 × 45°).
		Assert.Equal(90f, m_Value.Get(), 3);
		Assert.Equal(2, m_Notch.Get());
	}

	[Fact]
	public void J13_Rotate_TiltedDial_TurnsAboutItsOwnAxis()
	{
		// Modelled turning about its up axis, tilted in the editor so that axis points at the camera.
		var dial = Dial(0, new Vector2(-180f, 180f), FyMath.EndcapBehavior.WRAP);
		dial.m_RotationAxis = FyMath.Axis.UP;
		// Euler(-90, 0, 0) sends the local up axis to world back, pointing at the camera at the
		// origin, and local forward to world up.
		dial.transform.localRotation = Quaternion.Euler(-90f, 0f, 0f);
		dial.gameObject.SetActive(true);
		Assert.True(Vector3.Angle(Vector3.up, dial.transform.forward) < 0.1f);

		m_Rig.MouseDown(Rim(90f));
		m_Rig.MouseMove(Rim(45f));
		m_Rig.MouseMove(Rim(0f));
		Assert.Equal(90f, m_Value.Get(), 2);
		Assert.True(Vector3.Angle(Vector3.back, dial.transform.up) < 0.1f, "up " + dial.transform.up);
		// Dragging from rim 90° (up) to 0° (right) turns it 90° about its up axis: up still points
		// back and forward has gone from up to right.
		Assert.True(Vector3.Angle(Vector3.right, dial.transform.forward) < 0.1f, "forward " + dial.transform.forward);
	}
}
