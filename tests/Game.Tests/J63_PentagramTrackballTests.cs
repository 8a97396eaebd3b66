/*
 * Tests a snappable pentagram ball driven by a trackball interaction. The trackball's grab event
 * stops the ball's snap, its stopped event starts one, and a counter also listens to each coming
 * to rest. Tests roll the ball with a short mouse drag and run frames until the snap-finished
 * event fires. They then measure how far the reported pentagon's notch vector sits from the
 * holder's up axis.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class J63_PentagramTrackballTests : GameTest
{
	static readonly Vector3 Center = new Vector3(0f, 0f, 5f);
	readonly InputRig m_Rig;
	readonly PuzzleSnappablePentagramTrackball m_Ball;
	readonly FyIntegerAsset m_Pentagon, m_Notch;
	/// <summary>
	/// Counts of snap-finished events and of rest events; the second test uses the gap between them
	/// to catch a snap still in progress.
	/// </summary>
	int m_Snapped, m_Rests;

	/// <summary>A pentagram ball in a holder, turned as a trackball: a grab stops its snap, and its coming to rest snaps it.</summary>
	public J63_PentagramTrackballTests()
	{
		m_Rig = new InputRig();
		var trackball = m_Rig.Interaction<FyInteractionTrackball>("Ball", Center);
		// The holder gives FromUp a parent up axis, and keeping the world position leaves the ball
		// at Center for the mouse.
		trackball.transform.SetParent(new GameObject("Holder").transform, true);
		trackball.m_TargetTransform.SetToValue(trackball.transform);
		m_Ball = trackball.gameObject.AddComponent<PuzzleSnappablePentagramTrackball>();
		m_Ball.currentPentagonIndex = m_Pentagon = Asset<FyIntegerAsset>("Pentagon");
		m_Ball.currentTrackballNotch = m_Notch = Asset<FyIntegerAsset>("Notch");
		m_Ball.OnSnapFinished = Event(() => m_Snapped++);
		trackball.m_Grabbed = Event(m_Ball.StopSnapCoroutine);
		trackball.m_Stopped = Event(m_Ball.SnaptoNotch);
		// Added after the snap listener, so each rest both starts a snap and is counted.
		trackball.m_Stopped.m_Value.AddListener(() => m_Rests++);
		trackball.gameObject.SetActive(true);
	}

	void Drag(Vector3 from, Vector3 to)
	{
		m_Rig.MouseDown(Center + from);
		for (int s = 1; s <= 4; s++) m_Rig.MouseMove(Center + Vector3.Lerp(from, to, s / 4f));
		m_Rig.MouseUp();
	}

	/// <summary>The angle between notch i of the ball and the holder's up axis.</summary>
	float FromUp(int i)
	{
		var notches = (List<Vector3>)BootScene.Get(m_Ball, "NotchList");
		// The notch vector is rotated into world space by the ball's rotation; the tests pass the
		// pentagon index to pick it from the private notch list.
		return Vector3.Angle(m_Ball.transform.rotation * notches[i], m_Ball.transform.parent.up);
	}

	[Fact]
	public void J63_PentagramTrackball_RolledAndLetGo_SnapsAPentagonUpAtANotch()
	{
		Drag(new Vector3(0f, -0.3f, 0f), new Vector3(0.1f, 0.3f, 0f));
		Assert.True(EngineDriver.RunUntil(() => m_Snapped == 1, 2000));
		Assert.InRange(FromUp(m_Pentagon.Get()), 0f, 0.01f);
		// The notch index is only checked to lie between 0 and 9.
		Assert.InRange(m_Notch.Get(), 0, 9);

		// A snapped ball is already at its notch: snapping again neither moves it nor fires.
		Quaternion snapped = m_Ball.transform.rotation;
		int pentagon = m_Pentagon.Get(), notch = m_Notch.Get();
		m_Ball.SnaptoNotch();
		// One second at 60 frames per second gives a second snap time to move the ball or fire.
		EngineDriver.Step(60, 1f / 60f);
		Assert.Equal(1, m_Snapped);
		Assert.True(Quaternion.Angle(snapped, m_Ball.transform.rotation) < 0.01f);
		Assert.Equal(new[] { pentagon, notch }, new[] { m_Pentagon.Get(), m_Notch.Get() });
	}

	[Fact]
	public void J63_AGrabDuringTheSnap_StopsIt_AndTheNextRestSnapsAgain()
	{
		Drag(new Vector3(0f, -0.3f, 0f), new Vector3(0.1f, 0.3f, 0f));
		Assert.True(EngineDriver.RunUntil(() => m_Rests == 1, 2000));
		// Ten frames after the rest the snap is under way. Holding the mouse on the ball for 300
		// frames must then leave it unsnapped and more than a degree off up.
		EngineDriver.Step(10, 1f / 60f);
		m_Rig.MouseDown(Center);
		EngineDriver.Step(300, 1f / 60f);
		Assert.Equal(0, m_Snapped);
		Assert.True(FromUp(m_Pentagon.Get()) > 1f);

		m_Rig.MouseUp();
		Assert.True(EngineDriver.RunUntil(() => m_Snapped == 1, 2000));
		Assert.InRange(FromUp(m_Pentagon.Get()), 0f, 0.01f);
	}
}
