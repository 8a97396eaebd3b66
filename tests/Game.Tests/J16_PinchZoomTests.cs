/*
 * Checks pinch-zoom with two simulated touches placed either side of the object, plus the mouse
 * wheel. The value is the change in finger spread since the gesture began, in screen pixels or,
 * under PROJECTION, in degrees between the finger directions. Spreading past m_PinchThreshold ends
 * the gesture with Released then Pinch. Closing past the negative m_ZoomThreshold ends it with
 * Released then Zoom. Lift() separates gestures so each one's event log can be checked from empty.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class J16_PinchZoomTests : GameTest
{
	static readonly Vector3 Center = new Vector3(0f, 0f, 5f);
	readonly InputRig m_Rig;
	readonly List<string> m_Calls = new List<string>();
	readonly FyInteractionPinchZoom m_Pinch;

	public J16_PinchZoomTests()
	{
		m_Rig = new InputRig();
		m_Pinch = m_Rig.Interaction<FyInteractionPinchZoom>("Map", Center);
		// As Reset wires it: two inputs, shared with the interactions around it.
		m_Pinch.m_MaxInputs = 2;
		m_Pinch.m_InputBehavior = FyInputController.InputBehavior.MULTIPLE;
		m_Pinch.m_Grabbed = Event("Grabbed");
		m_Pinch.m_Released = Event("Released");
		m_Pinch.m_Accepted = Event("Accepted");
		m_Pinch.m_PinchComplete = Event("Pinch");
		m_Pinch.m_ZoomComplete = Event("Zoom");
		m_Pinch.m_CurrentValue = Asset<FyFloatAsset>("Value");
	}

	FyEvent Event(string name) { return Event(() => m_Calls.Add(name)); }

	/// <summary>Two fingers on the object's face, a half-spread apart either side of its centre.</summary>
	static Vector3[] Fingers(float halfSpread) { return new[] { Center + Vector3.left * halfSpread, Center + Vector3.right * halfSpread }; }

	/// <summary>
	/// Spread in pixels between the two finger points as the rig projects them to the screen.
	/// Expectations built from it follow whatever camera the rig uses.
	/// </summary>
	float PixelSpread(float halfSpread) { return Vector2.Distance(m_Rig.ScreenPoint(Fingers(halfSpread)[0]), m_Rig.ScreenPoint(Fingers(halfSpread)[1])); }

	/// <summary>Lifts every finger, then lets a frame pass with none down, as a hand does between two gestures.</summary>
	void Lift() { m_Rig.Touches(); EngineDriver.Step(); }

	[Fact]
	public void J16_PinchZoom_SpreadingFiresPinch_ClosingFiresZoom()
	{
		m_Pinch.m_PinchThreshold = 40f;
		m_Pinch.m_ZoomThreshold = -40f;
		m_Pinch.gameObject.SetActive(true);

		m_Rig.Touches(Fingers(0.2f));
		m_Rig.Touches(Fingers(0.25f));
		// Spreading from 0.2 to 0.25 must give exactly the pixel growth, to 3 decimals, so the
		// value is measured from where the fingers first landed.
		Assert.Equal(PixelSpread(0.25f) - PixelSpread(0.2f), m_Pinch.m_CurrentValue.Get(), 3);
		m_Rig.Touches(Fingers(0.35f));
		// Held apart past the threshold: the completed gesture fires nothing more.
		m_Rig.Touches(Fingers(0.35f));
		m_Rig.Touches(Fingers(0.35f));
		// Crossing 40 ends the gesture once: Released and Pinch appear a single time, though the
		// fingers stay down for two more calls.
		Assert.Equal(new[] { "Grabbed", "Accepted", "Accepted", "Accepted", "Accepted", "Released", "Pinch" }, m_Calls);
		Lift();

		m_Calls.Clear();
		m_Rig.Touches(Fingers(0.4f));
		// Closing from 0.4 to 0.25 narrows past -40, so Zoom ends this gesture.
		m_Rig.Touches(Fingers(0.25f));
		Assert.Equal(new[] { "Grabbed", "Accepted", "Accepted", "Released", "Zoom" }, m_Calls);
	}

	[Fact]
	public void J16_MouseWheel_DownPinches_UpZooms_OnlyWithItsThresholdSet()
	{
		m_Pinch.m_PinchThreshold = 40f;
		m_Pinch.gameObject.SetActive(true);
		m_Rig.MouseMove(Center);

		// Wheel down counts toward Pinch and wheel up toward Zoom. With no zoom threshold set yet,
		// the up scroll fires nothing.
		m_Rig.Scroll(-1f);
		EngineDriver.Step();
		m_Rig.Scroll(1f);
		EngineDriver.Step();
		Assert.Equal(new[] { "Pinch" }, m_Calls);

		m_Pinch.m_ZoomThreshold = -40f;
		m_Rig.Scroll(1f);
		// Once the zoom threshold is set, one scroll up fires Zoom without a further Step.
		Assert.Equal(new[] { "Pinch", "Zoom" }, m_Calls);
	}

	[Fact]
	public void J16_Zoom_FiresOnlyWhenClosedPastItsThreshold_AndNeverAtZero()
	{
		m_Pinch.m_PinchThreshold = 40f;
		m_Pinch.m_ZoomThreshold = -40f;
		m_Pinch.gameObject.SetActive(true);
		m_Rig.Touches(Fingers(0.3f));
		m_Rig.Touches(Fingers(0.33f));
		// 0.3 to 0.33 to 0.28 ends only slightly narrower than the start, well short of -40.
		m_Rig.Touches(Fingers(0.28f));
		Assert.DoesNotContain("Zoom", m_Calls);
		m_Rig.Touches(Fingers(0.15f));
		Assert.Contains("Zoom", m_Calls);
		Lift();

		m_Calls.Clear();
		// With a zoom threshold of 0, closing the fingers never fires Zoom; only Grabbed and
		// Accepted are logged.
		m_Pinch.m_ZoomThreshold = 0f;
		m_Rig.Touches(Fingers(0.3f));
		m_Rig.Touches(Fingers(0.3f));
		m_Rig.Touches(Fingers(0.1f));
		Assert.Equal(new[] { "Grabbed", "Accepted", "Accepted", "Accepted", "Accepted" }, m_Calls);
	}

	[Fact]
	public void J16_Projection_MeasuresTheAngleBetweenTheRays()
	{
		m_Pinch.m_InputCalculationSpace = FyMath.InputCalculationSpace.PROJECTION;
		m_Pinch.gameObject.SetActive(true);
		m_Rig.Touches(Fingers(0.1f));
		m_Rig.Touches(Fingers(0.3f));
		// The expected value treats each finger point as a direction from the world origin, so
		// this check relies on rays starting there.
		float expected = Vector3.Angle(Fingers(0.3f)[0], Fingers(0.3f)[1]) - Vector3.Angle(Fingers(0.1f)[0], Fingers(0.1f)[1]);
		Assert.Equal(expected, m_Pinch.m_CurrentValue.Get(), 2);
	}

	[Fact]
	public void J16_ThirdFinger_IsRefused_AndLiftingEndsTheGesture()
	{
		// Thresholds of ±400 are high enough that neither Pinch nor Zoom can end the gesture here.
		m_Pinch.m_PinchThreshold = 400f;
		m_Pinch.m_ZoomThreshold = -400f;
		m_Pinch.gameObject.SetActive(true);
		m_Rig.Touches(Fingers(0.2f));
		m_Rig.Touches(Fingers(0.2f)[0], Fingers(0.2f)[1], Center);
		// A third finger at the centre is refused: the gesture releases after two Accepted calls.
		Assert.Equal(new[] { "Grabbed", "Accepted", "Accepted", "Released" }, m_Calls);

		m_Rig.Touches(Fingers(0.25f)[0], Fingers(0.25f)[1], Center);
		// With the third finger still down, the value keeps tracking the outer two. Lifting every
		// finger resets it to 0.
		Assert.True(m_Pinch.m_CurrentValue.Get() > 0f);
		Lift();
		Assert.Equal(0f, m_Pinch.m_CurrentValue.Get());

		m_Calls.Clear();
		m_Rig.Touches(Fingers(0.2f));
		// A fresh two-finger touch is grabbed again, so the refusal does not persist past the
		// lift.
		Assert.Equal(new[] { "Grabbed" }, m_Calls);
	}
}
