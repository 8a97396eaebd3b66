/*
 * Exercises the trackball through a simulated mouse. Each test builds a fresh ball with Ball(),
 * drags it with the rig, then steps the engine to watch it coast after release. The facing and
 * velocity assets wired in Ball() are the read-back channels, checked against the transform and
 * against their own earlier values. Every lifecycle event is logged by name into m_Events, so
 * tests can assert the order of events.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class J14_TrackballTests : GameTest
{
	/// <summary>
	/// The ball sits five units in front of the origin. At() offsets pointer positions within the
	/// plane through this point.
	/// </summary>
	static readonly Vector3 Center = new Vector3(0f, 0f, 5f);
	readonly InputRig m_Rig;
	readonly List<string> m_Events = new List<string>();
	FyVector3Asset m_Facing;
	FyFloatAsset m_Velocity;

	public J14_TrackballTests() { m_Rig = new InputRig(); }

	FyEvent Event(string name) { return RecordedEvent(name, m_Events); }

	FyInteractionTrackball Ball()
	{
		var ball = m_Rig.Interaction<FyInteractionTrackball>("Ball", Center);
		ball.m_TargetTransform.SetToValue(ball.transform);
		ball.m_AcceptThreshold = 5f;
		// The chained assignment wires the ball and also keeps the asset in the fixture, so tests
		// read facing and velocity without going through the ball.
		ball.m_CurrentValue = m_Facing = Asset<FyVector3Asset>("Facing");
		ball.m_CurrentVelocity = m_Velocity = Asset<FyFloatAsset>("Velocity");
		ball.m_Grabbed = Event("Grabbed");
		ball.m_Released = Event("Released");
		ball.m_Accepted = Event("Accepted");
		ball.m_Stopped = Event("Stopped");
		ball.gameObject.SetActive(true);
		return ball;
	}

	static Vector3 At(float x, float y) { return Center + new Vector3(x, y, 0f); }

	[Fact]
	public void J14_Trackball_DragTurnsTheBallTowardThePointer_ThenItCoastsToRest()
	{
		var ball = Ball();
		m_Rig.MouseDown(At(0f, 0f));
		m_Rig.MouseMove(At(0.15f, 0f));
		m_Rig.MouseMove(At(0.3f, 0f));
		// The face under the pointer follows it to the right: the ball turns about -y.
		Vector3 dragged = m_Facing.Get();
		// The facing asset must equal the transform's forward exactly, not approximately.
		Assert.Equal(ball.transform.forward, dragged);
		// A 0.3 drag to the right must push facing x past -0.3 while y stays under 1e-4: a turn
		// about the vertical axis only.
		Assert.True(dragged.x < -0.3f && Mathf.Abs(dragged.y) < 1e-4f, "facing " + dragged);
		Assert.True(m_Velocity.Get() > 0f);

		m_Rig.MouseUp();
		// RunUntil allows up to 600 steps for Stopped to be raised; the assertion fails if it
		// never is.
		Assert.True(EngineDriver.RunUntil(() => m_Events.Contains("Stopped"), 600));
		Vector3 rested = m_Facing.Get();
		// The coast keeps turning the same way, so x moves further negative. At rest the velocity
		// reads exactly zero.
		Assert.True(rested.x < dragged.x && Mathf.Abs(rested.y) < 1e-4f, "facing " + rested);
		Assert.Equal(0f, m_Velocity.Get());
		Assert.Equal(new[] { "Grabbed", "Accepted", "Released", "Stopped" }, m_Events);
	}

	[Fact]
	public void J14_Trackball_ReleasedWhileDraggingBack_CoastsOnBackward()
	{
		Ball();
		m_Rig.MouseDown(At(0f, 0f));
		m_Rig.MouseMove(At(0.3f, 0f));
		// After the 0.3 peak, the pointer walks back toward the start in 0.05 steps, so the last
		// movements are leftward and the velocity turns negative.
		for (float x = 0.25f; x > 0.05f; x -= 0.05f)
			m_Rig.MouseMove(At(x, 0f));
		Vector3 dragged = m_Facing.Get();
		Assert.True(m_Velocity.Get() < 0f);
		m_Rig.MouseUp();
		// Five 60 Hz frames after release is short of a full stop, but long enough for facing x to
		// grow back.
		EngineDriver.Step(5, 1f / 60f);
		Assert.DoesNotContain("Stopped", m_Events);
		Assert.True(m_Facing.Get().x > dragged.x, "facing " + m_Facing.Get());
	}

	[Fact]
	public void J14_Trackball_GrabStopsTheCoast_AndTheNextReleaseCoastsAboutItsOwnDrag()
	{
		var ball = Ball();
		m_Rig.MouseDown(At(0f, 0f));
		m_Rig.MouseMove(At(0.1f, 0f));
		m_Rig.MouseMove(At(0.2f, 0f));
		m_Rig.MouseMove(At(0.3f, 0f));
		m_Rig.MouseUp();
		// Two frames let the first coast get under way before the second grab.
		EngineDriver.Step(2, 1f / 60f);

		m_Rig.MouseDown(At(0f, 0f));
		Quaternion held = ball.transform.localRotation;
		EngineDriver.Step();
		// Grabbing mid-coast holds the rotation: one more frame changes it by under 0.01 degrees.
		Assert.True(Quaternion.Angle(held, ball.transform.localRotation) < 0.01f);
		Assert.DoesNotContain("Stopped", m_Events);

		// An upward drag turns the ball about +x only; so must its coast.
		m_Rig.MouseMove(At(0f, 0.3f));
		m_Rig.MouseUp();
		Quaternion released = ball.transform.localRotation;
		Assert.True(EngineDriver.RunUntil(() => m_Events.Contains("Stopped"), 600));
		Vector3 axis;
		float angle;
		(ball.transform.localRotation * Quaternion.Inverse(released)).ToAngleAxis(out angle, out axis);
		Assert.True(angle > 1f);
		// The coast axis must be within 1 degree of +x, carrying nothing over from the first,
		// horizontal drag.
		Assert.True(Vector3.Angle(Vector3.right, axis) < 1f, "coast axis " + axis);
	}
}
