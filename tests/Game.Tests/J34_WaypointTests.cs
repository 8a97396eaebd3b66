/*
 * Tests the player's waypoint movement control. Control builds the control on an inactive player
 * object, wires its follower, camera, start waypoint, events and current-waypoint asset, then
 * activates it. Waypoint makes a waypoint with a camera-parameters child whose yaw the follower
 * takes on arrival, and Path builds a timed path from one waypoint to another. Each test gets a
 * fresh input rig and fresh assets, and the Event helper records every raised event's name in
 * m_Calls, so tests check both where the follower ends up and the order in which events fired.
 */
using System.Collections.Generic;
using Cinemachine;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

public class J34_WaypointTests : GameTest
{
	readonly InputRig m_Rig;
	/// <summary>
	/// Names of raised events in the order they fired, filled by listeners added in Event.
	/// </summary>
	readonly List<string> m_Calls = new List<string>();
	readonly FyEventAsset m_Save, m_LevelReady;
	readonly FyComponentAsset m_Resume;
	readonly PzWaypointMovementControl m_Control;
	readonly GameObject m_Follower;

	public J34_WaypointTests()
	{
		m_Rig = new InputRig();
		m_Save = Event("Save");
		m_LevelReady = Asset<FyEventAsset>("LevelReadyEvent");
		m_Resume = Asset<FyComponentAsset>("PlayerNavigationWaypointResume");
		m_Control = Control(m_Rig, m_LevelReady, m_Resume, m_Save);
		// The object the control moves. Tests read its position and yaw.
		m_Follower = (GameObject)BootScene.Get(m_Control, "m_PathFollower");
	}

	/// <summary>The player's movement control as the level scene wires it, with a wide drag collider behind everything.</summary>
	internal static PzWaypointMovementControl Control(InputRig rig, FyEventAsset levelReady, FyComponentAsset resume, FyEventAsset save)
	{
		var go = new GameObject("Player");
		// Inactive while the fields are set, so the control wakes with all of them in place.
		go.SetActive(false);
		go.transform.position = new Vector3(0f, 0f, 50f);
		go.AddComponent<BoxCollider>().size = new Vector3(1000f, 1000f, 1f);
		var control = go.AddComponent<PzWaypointMovementControl>();
		control.m_InteractableSystem = rig.System;
		control.m_DetectionObject.SetToValue(go);
		control.m_CollisionObject.SetToValue(go);
		BootScene.Set(control, "m_PathFollower", new GameObject("Follower"));
		BootScene.Set(control, "m_PlayerCamera", new GameObject("PlayerCamera").AddComponent<CinemachineVirtualCamera>());
		BootScene.Set(control, "m_StartWaypoint", Asset<FyComponentAsset>("StartWaypoint"));
		BootScene.Set(control, "m_ForceUpdateTransitions", Asset<FyEventAsset>("ForceUpdateTransitions"));
		BootScene.Set(control, "m_LevelReadyEvent", levelReady);
		BootScene.Set(control, "m_CurrentWaypointAsset", resume);
		BootScene.Set(control, "m_SaveEvent", save);
		// One ease-in-out curve serves for all easing. It is symmetric, so a blend is halfway
		// through at half its time.
		control.m_EaseIn = control.m_EaseOut = control.m_DefaultEase = AnimationCurve.EaseInOut(0f, 0f, 1f, 1f);
		control.m_FXTransform = new GameObject("FX");
		go.SetActive(true);
		return control;
	}

	/// <summary>A waypoint with its camera parameters child looking along the given yaw.</summary>
	internal static PzWaypoint Waypoint(string name, Vector3 position, float yaw = 0f)
	{
		var waypoint = new GameObject(name).AddComponent<PzWaypoint>();
		waypoint.transform.position = position;
		var parameters = new GameObject(name + "-Camera").AddComponent<PzWaypointCameraParameters>();
		parameters.transform.SetParent(waypoint.transform, false);
		parameters.transform.localRotation = Quaternion.Euler(0f, yaw, 0f);
		return waypoint;
	}

	FyEventAsset Event(string name)
	{
		FyEventAsset e = Asset<FyEventAsset>(name);
		e.Register(new BootScene.Listener(() => m_Calls.Add(name)));
		return e;
	}

	/// <summary>A path from a to b lasting the given seconds, made as the editor makes it (Reset, then Reset Path).</summary>
	static PzWaypointPath Path(PzWaypoint a, PzWaypoint b, float seconds)
	{
		var path = new GameObject(a.name + "-" + b.name).AddComponent<PzWaypointPath>();
		// The path object sits at a's position before Reset. The editor's Reset Path runs only
		// after the endpoints and the duration are set.
		path.transform.position = a.transform.position;
		BootScene.Command(path, "Reset");
		path.m_WaypointA = a;
		path.m_WaypointB = b;
		path.m_PathMovementType = PzWaypointPath.PathMovementType.Duration;
		path.m_PathMovementValue.Set(seconds);
		path.ResetPath();
		// The path is registered on a only, so it is offered when leaving a.
		a.m_Paths.Add(path);
		return path;
	}

	[Fact]
	public void J34_DoubleTap_MovesAlongThePath_LeavesArrivesAndSaves()
	{
		PzWaypoint a = Waypoint("A", new Vector3(0f, 0f, -10f)), b = Waypoint("B", new Vector3(0f, 0f, 10f), 90f);
		PzWaypointPath path = Path(a, b, 1f);
		path.m_Events = new[] { new PzWaypointPath.PathEvent { m_TriggerAt = 0.5f, m_Event = new FyEvent { m_Asset = Event("Halfway") } } };
		a.m_LeavingEvents.m_Value = new Object[] { Event("LeftA") };
		b.m_ArrivedEvents.m_Value = new Object[] { Event("ArrivedB") };
		b.m_SaveAtThisWaypoint = true;
		b.m_AtThisWaypoint = BootScene.Variable<FyBooleanAsset, bool>("AtB", false);

		// The tap's event names the tapped interaction; the scene hands that to Goto.
		var tapped = Asset<FyComponentAsset>("Tapped");
		var tapEvent = Asset<FyEventAsset>("WaypointTapped");
		// The tap event carries the tapped interaction through the Tapped asset, and its listener
		// passes that asset to Goto.
		tapEvent.m_TriggeredBy = tapped;
		tapEvent.Register(new BootScene.Listener(() => m_Control.Goto(tapped)));
		var toB = m_Rig.Interaction<PzWaypointInteraction>("ToB", new Vector3(0f, 0f, 5f));
		toB.m_Waypoint = b;
		toB.m_Complete = new FyEvent { m_Asset = tapEvent };
		toB.gameObject.SetActive(true);
		// a's accessible interactions are switched on and hold toB, so the teleport to a enables
		// toB.
		a.m_AccessibleInteractions.m_UseValue = true;
		a.m_AccessibleInteractions.m_Value = new Object[] { toB };
		// One frame lets the new objects start before the teleport.
		EngineDriver.Step();
		m_Control.TeleportTo(a);
		Assert.True(toB.enabled);

		// Two clicks make the double tap. Afterwards the interaction is off, and only the leaving
		// event has fired while no frame has passed.
		m_Rig.Click(toB.transform.position);
		m_Rig.Click(toB.transform.position);
		Assert.False(toB.enabled);
		Assert.Equal(new[] { "LeftA" }, m_Calls);

		EngineDriver.RunUntil(() => m_Calls.Contains("Halfway"));
		Assert.Equal(0f, m_Follower.transform.position.z, 0);   // halfway along the 20-unit path, not clamped to its end
		// Up to 120 frames for arrival, which is marked by b's boolean variable.
		Assert.True(EngineDriver.RunUntil(() => b.m_AtThisWaypoint.Get(), 120));
		// Arrival fires ArrivedB and then the save at b. The resume asset then holds b, and the
		// follower has b's 90 degree yaw.
		Assert.Equal(new[] { "LeftA", "Halfway", "ArrivedB", "Save" }, m_Calls);
		Assert.Same(b, m_Resume.Get());
		Assert.Equal(b.transform.position, m_Follower.transform.position);
		Assert.Equal(90f, m_Follower.transform.eulerAngles.y, 1);
	}

	[Fact]
	public void J34_LevelReady_ResumesAtTheRestoredWaypoint_WithoutSaving()
	{
		// A full boot scene supplies the level-ready event, the save event and the serialised
		// current-waypoint asset.
		BootScene boot = BootScene.Create();
		boot.SaveEvent.Register(new BootScene.Listener(() => m_Calls.Add("Save")));
		PzWaypoint start = Waypoint("Start", Vector3.zero), saved = Waypoint("Saved", new Vector3(5f, 0f, 0f), 45f);
		saved.m_SaveAtThisWaypoint = true;
		saved.m_ArrivedEvents.m_Value = new Object[] { Event("ArrivedSaved") };
		// Deactivated while it is rewired to the boot scene's assets, then reactivated so it wakes
		// with them.
		m_Control.gameObject.SetActive(false);
		((FyComponentAsset)BootScene.Get(m_Control, "m_StartWaypoint")).Set(start);
		BootScene.Set(m_Control, "m_LevelReadyEvent", boot.LevelReadyEvent);
		BootScene.Set(m_Control, "m_CurrentWaypointAsset", boot.IntroSerialization.m_CurrentWaypointAsset);
		m_Control.gameObject.SetActive(true);
		// Where the restore of the save leaves it (J04): the level's current waypoint is the saved one.
		boot.IntroSerialization.m_CurrentWaypointAsset.Set(saved);

		EngineDriver.Step();
		// Starting the level should bring the follower to saved within 600 frames.
		boot.LevelController.OnStartSelected();
		Assert.True(EngineDriver.RunUntil(() => m_Calls.Contains("ArrivedSaved"), 600));
		EngineDriver.Step();
		Assert.Equal(saved.transform.position, m_Follower.transform.position);
		Assert.Equal(45f, m_Follower.transform.eulerAngles.y, 1);
		// Only ArrivedSaved fires and no Save, even though saved has m_SaveAtThisWaypoint.
		Assert.Equal(new[] { "ArrivedSaved" }, m_Calls);

		// With no saved waypoint the level starts at its start waypoint.
		boot.IntroSerialization.m_CurrentWaypointAsset.Set(null);
		// Invoking level-ready directly with no stored waypoint puts the follower on start at
		// once, before any frame.
		boot.LevelReadyEvent.Invoke();
		Assert.Equal(start.transform.position, m_Follower.transform.position);
	}

	[Fact]
	public void J34_GoToWaypointEvents_BlendWhereNoPathLeads_AndTeleport()
	{
		PzWaypoint a = Waypoint("A", Vector3.zero), b = Waypoint("B", new Vector3(0f, 0f, 5f), 90f);
		// The go-to component finds the control through this asset.
		var controller = Asset<FyComponentAsset>("PlayerViewPointController");
		controller.Set(m_Control);
		var go = new GameObject("GoToB");
		// Inactive while its events and target are set.
		go.SetActive(false);
		var goTo = go.AddComponent<PzGoToWaypoint>();
		goTo.m_MovementController = controller;
		goTo.m_TransitionOnEvent = Asset<FyEventAsset>("Move");
		goTo.m_TeleportOnEvent = Asset<FyEventAsset>("Jump");
		goTo.m_TargetWaypoint.SetToValue(b);
		go.SetActive(true);
		m_Control.TeleportTo(a);

		// 5 units at 2.5 a second: two seconds, eased.
		goTo.m_TransitionOnEvent.Invoke();
		// Sixty frames of 1/60 s make one second, half of the blend, so the symmetric ease puts
		// the follower near 2.5 of the 5 units.
		EngineDriver.Step(60, 1f / 60f);
		Assert.InRange(m_Follower.transform.position.z, 2.2f, 2.8f);
		// Up to 120 more frames for the control's private current waypoint to become b.
		Assert.True(EngineDriver.RunUntil(() => ReferenceEquals(BootScene.Get(m_Control, "m_CurrentWaypoint"), b), 120));

		m_Control.TeleportTo(a);
		// The teleport lands on b with no frame stepped.
		goTo.m_TeleportOnEvent.Invoke();
		Assert.Equal(b.transform.position, m_Follower.transform.position);
		Assert.Same(b, BootScene.Get(m_Control, "m_CurrentWaypoint"));
	}

	[Fact]
	public void J34_ClosestWaypoint_PreparesAndFiresForWhereTheCameraWas()
	{
		var go = new GameObject("Closest");
		var closest = go.AddComponent<EventFromClosestWaypoint>();
		closest.m_AllTuples = new List<EventFromClosestWaypoint.WaypointTuple>();
		// Waypoints at z 10, 2 and 6, each with a go event and a prepare event.
		foreach (float z in new[] { 10f, 2f, 6f })
		{
			var tuple = new EventFromClosestWaypoint.WaypointTuple { m_Transform = Waypoint("W" + z, new Vector3(0f, 0f, z)).transform };
			tuple.m_Event = new FyEvent { m_Asset = Event("Go" + z) };
			tuple.m_OnPrepare = new FyEvent { m_Asset = Event("Prepare" + z) };
			closest.m_AllTuples.Add(tuple);
		}
		// From z 3 the nearest waypoint is W2, 1 unit away.
		m_Rig.Camera.transform.position = new Vector3(0f, 0f, 3f);
		closest.PrepareClosest();
		// Moved to z 9, where W10 would be nearest. Execution still fires Go2, the waypoint chosen
		// at prepare time.
		m_Rig.Camera.transform.position = new Vector3(0f, 0f, 9f);
		closest.ExecuteClosest();
		Assert.Equal(new[] { "Prepare2", "Go2" }, m_Calls);
	}
}
