using Cinemachine;
using UnityEngine;
using UnityEngine.Events;
using Xunit;

public class J35_LookZoomTests : GameTest
{
	readonly InputRig m_Rig;
	readonly PzWaypointMovementControl m_Control;
	readonly Transform m_Follower;
	readonly PzWaypoint m_Waypoint;

	public J35_LookZoomTests()
	{
		m_Rig = new InputRig();
		m_Control = J34_WaypointTests.Control(m_Rig, Asset<FyEventAsset>("LevelReadyEvent"), Asset<FyComponentAsset>("Resume"), Asset<FyEventAsset>("SaveEvent"));
		m_Follower = ((GameObject)BootScene.Get(m_Control, "m_PathFollower")).transform;
		m_Waypoint = J34_WaypointTests.Waypoint("Window", Vector3.zero);
		var limits = m_Waypoint.GetComponentInChildren<PzWaypointCameraParameters>();
		limits.m_HorizontalLimits = new Vector2(-40f, 20f);
		limits.transform.rotation = Quaternion.Euler(0f, -10f, 0f);     // the camera faces 10 degrees left
		limits.m_VerticalLimits = new Vector2(-20f, 20f);
	}

	/// <summary>The view's yaw and pitch in -180..180.</summary>
	Vector2 View { get { Vector3 e = m_Follower.eulerAngles; return new Vector2(Mathf.DeltaAngle(0f, e.y), Mathf.DeltaAngle(0f, e.x)); } }

	/// <summary>A point on the drag surface behind everything (1 unit there is about 19 pixels).</summary>
	static Vector3 Drag(float x, float y) { return new Vector3(x, y, 49.5f); }

	[Fact]
	public void J35_Drag_TurnsWithinTheLimits_CoastsOnRelease_AndInverts()
	{
		m_Control.TeleportTo(m_Waypoint);
		m_Rig.MouseDown(Drag(0f, 0f));
		m_Rig.MouseMove(Drag(3f, 0f));
		Assert.Equal(-10f, View.x, 3);                    // as the camera faces; under the threshold (5% of the width)
		Assert.Equal(0f, View.y, 3);
		m_Rig.MouseMove(Drag(10f, 0f));
		float yaw = View.x;
		Assert.InRange(yaw, -15f, -11f);                  // dragging right turns the view left
		EngineDriver.Step();
		Assert.Equal(yaw, View.x, 3);                     // held still: no turn
		m_Rig.MouseMove(Drag(100f, 100f));
		Assert.Equal(-40f, View.x, 3);                    // the drag turns no further than the limits
		Assert.Equal(20f, View.y, 3);
		m_Rig.MouseMove(Drag(90f, 100f));
		yaw = View.x;
		m_Rig.MouseUp();
		Assert.True(View.x > yaw);                        // after release the turn coasts on
		EngineDriver.Step(120, 1f / 60f);
		yaw = View.x;
		EngineDriver.Step();
		Assert.Equal(yaw, View.x, 2);                     // then stops

		m_Control.SetInverted(true);
		m_Rig.MouseDown(Drag(0f, 0f));
		m_Rig.MouseMove(Drag(10f, 0f));
		Assert.True(View.x > yaw);                        // inverted: the same drag turns the other way
		Assert.Equal(180f, m_Control.m_FXTransform.transform.localEulerAngles.z, 3);
	}

	[Fact]
	public void J35_ZoomButtonChangesTheFieldOfView_PinchOutGoesBack()
	{
		var lens = (CinemachineVirtualCamera)BootScene.Get(m_Control, "m_PlayerCamera");
		lens.m_Lens.FieldOfView = 60f;
		var go = new GameObject("ZoomButton");
		go.SetActive(false);
		var button = go.AddComponent<UIZoomButton>();
		button.m_MovementController = Asset<FyComponentAsset>("PlayerViewPointController");
		button.m_MovementController.Set(m_Control);
		button.m_IsZoomed = BootScene.Variable<FyBooleanAsset, bool>("IsZoomed", false);
		go.SetActive(true);
		EngineDriver.Step();

		button.m_IsZoomed.Set(true);                      // the zoom's first step is taken at once
		EngineDriver.Step(29, 1f / 60f);
		Assert.Equal(60f * Mathf.Pow(20f / 60f, 0.5f), lens.m_Lens.FieldOfView, 1);   // halfway in time, halfway in ratio
		EngineDriver.Step(31, 1f / 60f);
		Assert.Equal(20f, lens.m_Lens.FieldOfView, 3);
		button.m_IsZoomed.Set(false);
		EngineDriver.Step(61, 1f / 60f);
		Assert.Equal(60f, lens.m_Lens.FieldOfView, 3);
		Object.Destroy(go);
		EngineDriver.Step();
		button.m_IsZoomed.Set(true);
		EngineDriver.Step(61, 1f / 60f);
		Assert.Equal(60f, lens.m_Lens.FieldOfView, 3);

		// A pinch (the wheel turned down) at a close-up goes back to its pinch-out waypoint.
		PzWaypoint closeUp = J34_WaypointTests.Waypoint("CloseUp", new Vector3(0f, 0f, 1f));
		closeUp.m_PinchOutTarget = m_Waypoint;
		var pinch = m_Rig.Interaction<FyInteractionPinchZoom>("Pinch", new Vector3(0f, 0f, 5f));
		pinch.m_PinchThreshold = 40f;
		pinch.m_PinchComplete = Event(m_Control.PinchOut);
		pinch.gameObject.SetActive(true);
		m_Control.TeleportTo(closeUp);
		m_Rig.MouseMove(new Vector3(0f, 0f, 5f));
		m_Rig.Scroll(-1f);
		Assert.True(EngineDriver.RunUntil(() => Vector3.Distance(m_Follower.position, m_Waypoint.transform.position) < 0.01f, 120));
	}
}
