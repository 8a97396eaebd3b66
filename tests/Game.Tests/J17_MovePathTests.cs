/*
 * Tests a drag that moves its own transform along FyPath objects built by Path(), reporting the
 * current path, location and velocity through assets. Each test sets a starting path and location
 * before activation, then drags with the mouse and checks position, facing and location. One test
 * checks switching between paths in a network. With no path at all, the grab is refused.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using Xunit;

public class J17_MovePathTests : GameTest
{
	readonly InputRig m_Rig;
	readonly List<string> m_Calls = new List<string>();
	readonly FyInteractionMovePath m_Move;

	public J17_MovePathTests()
	{
		m_Rig = new InputRig();
		m_Move = m_Rig.Interaction<FyInteractionMovePath>("Slider", new Vector3(0f, 0f, 5f));
		m_Move.m_TargetTransform.SetToValue(m_Move.transform);
		m_Move.m_Grabbed = Event("Grabbed");
		m_Move.m_Released = Event("Released");
		m_Move.m_Accepted = Event("Accepted");
		m_Move.m_CurrentPath = Asset<FyComponentAsset>();
		m_Move.m_CurrentPathLocation = Asset<FyFloatAsset>();
		m_Move.m_CurrentVelocity = Asset<FyFloatAsset>();
	}

	FyEvent Event(string name) { return Event(() => m_Calls.Add(name)); }

	static FyPath Path(string name, Vector3 a, Vector3 b)
	{
		// Each end point is its own GameObject, and the path holds only their transforms.
		var path = new GameObject(name).AddComponent<FyPath>();
		path.m_EndPointA = new GameObject(name + " A").transform;
		path.m_EndPointA.position = a;
		path.m_EndPointB = new GameObject(name + " B").transform;
		path.m_EndPointB.position = b;
		return path;
	}

	static void Near(Vector3 expected, Vector3 actual) { Assert.True(Vector3.Distance(expected, actual) < 1e-3f, expected + " != " + actual); }

	[Fact]
	public void J17_Drag_MovesTheTargetAlongThePath()
	{
		FyPath path = Path("Path", new Vector3(-2f, 0f, 5f), new Vector3(2f, 0f, 5f));
		m_Move.m_StartingPath.SetToValue(path);
		m_Move.m_StartingPathLocation = 0.5f;
		m_Move.gameObject.SetActive(true);
		// Location 0.5 on the path from x -2 to x 2 puts the slider at x 0.
		Near(new Vector3(0f, 0f, 5f), m_Move.transform.position);

		m_Rig.MouseDown(new Vector3(0f, 0f, 5f));
		m_Rig.MouseMove(new Vector3(0.4f, 0f, 5f));
		m_Rig.MouseMove(new Vector3(0.8f, 0f, 5f));
		// Dragging to x 0.8 maps to location (0.8 - -2) / 4 = 0.7.
		Near(new Vector3(0.8f, 0f, 5f), m_Move.transform.position);
		// Facing turns to +x, the A-to-B direction and the way the pointer moved.
		Near(Vector3.right, m_Move.transform.forward);
		Assert.Equal(0.7f, m_Move.m_CurrentPathLocation.Get(), 3);
		Assert.Same(path, m_Move.m_CurrentPath.Get());
		Assert.True(m_Move.m_CurrentVelocity.Get() > 0f);

		m_Rig.MouseUp();
		Assert.Equal(new[] { "Grabbed", "Accepted", "Released" }, m_Calls);
		// The location stays 0.7 after release, read through the getter rather than the asset.
		Assert.Equal(0.7f, m_Move.GetCurrentPathLocation(), 3);
	}

	[Fact]
	public void J17_Network_DragSwitchesToTheClosestPath()
	{
		// The two paths meet at (0, 0, 5): Along ends there and Up starts there.
		FyPath along = Path("Along", new Vector3(-2f, 0f, 5f), new Vector3(0f, 0f, 5f));
		FyPath up = Path("Up", new Vector3(0f, 0f, 5f), new Vector3(0f, 2f, 5f));
		var paths = Asset<FyCollectionAsset>();
		// The collection is typed to FyPath by name, and both path objects are registered in it.
		paths.m_TypeName = "FyPath";
		paths.Register(along.gameObject);
		paths.Register(up.gameObject);
		m_Move.m_PathNetwork = Asset<FyPathNetworkAsset>();
		m_Move.m_PathNetwork.m_PathCollection = paths;
		m_Move.m_StartingPath.SetToValue(along);
		// Location 0.9 on Along (x -2 to 0) is x -0.2, where the mouse goes down.
		m_Move.m_StartingPathLocation = 0.9f;
		m_Move.gameObject.SetActive(true);

		m_Rig.MouseDown(new Vector3(-0.2f, 0f, 5f));
		// Dragging straight up from the junction is expected to switch onto Up and follow it to y
		// 0.6.
		m_Rig.MouseMove(new Vector3(0f, 0.3f, 5f));
		m_Rig.MouseMove(new Vector3(0f, 0.6f, 5f));
		Assert.Same(up, m_Move.GetCurrentPath());
		Near(new Vector3(0f, 0.6f, 5f), m_Move.transform.position);
	}

	[Fact]
	public void J17_WithoutAPath_TheGrabIsRefused()
	{
		m_Move.gameObject.SetActive(true);
		m_Rig.MouseDown(new Vector3(0f, 0f, 5f));
		// With no path, only Released is logged: the grab never reaches Grabbed or Accepted.
		Assert.Equal(new[] { "Released" }, m_Calls);
	}
}
