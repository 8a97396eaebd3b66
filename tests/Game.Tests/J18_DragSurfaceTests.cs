/*
 * Tests dragging an object across a collider surface. The pointer is aimed at points on a thin box
 * built by Surface(), and the puck moves by the pointer's motion while keeping its own depth. The
 * constructor places a half-scale puck at depth 5.5 over a 10-wide table whose front face is at 6.
 * One test swaps in a smaller shelf with SetCollisionSurface and drags past its edge.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using Xunit;

public class J18_DragSurfaceTests : GameTest
{
	static readonly Vector3 At = new Vector3(0f, 0f, 5.5f);
	readonly InputRig m_Rig;
	readonly List<string> m_Calls = new List<string>();
	readonly InteractionDragSurface m_Drag;

	public J18_DragSurfaceTests()
	{
		m_Rig = new InputRig();
		m_Drag = m_Rig.Interaction<InteractionDragSurface>("Puck", At);
		m_Drag.transform.localScale = Vector3.one * 0.5f;
		m_Drag.m_TargetTransform.SetToValue(m_Drag.transform);
		m_Drag.m_CollisionObject.SetToValue(Surface("Table", 6f, 10f));
		m_Drag.m_Grabbed = Event("Grabbed");
		m_Drag.m_Released = Event("Released");
		m_Drag.m_Accepted = Event("Accepted");
	}

	/// <summary>A flat box facing the camera, its front face at depth z, size wide and high.</summary>
	static GameObject Surface(string name, float z, float size)
	{
		var go = new GameObject(name);
		// The box is centred 0.05 behind z and is 0.1 deep, so its front face lies exactly at z.
		go.transform.position = new Vector3(0f, 0f, z + 0.05f);
		go.transform.localScale = new Vector3(size, size, 0.1f);
		go.AddComponent<BoxCollider>();
		return go;
	}

	FyEvent Event(string name) { return Event(() => m_Calls.Add(name)); }

	static void AssertNear(Vector3 expected, Vector3 actual) { Assert.True(Vector3.Distance(expected, actual) < 0.001f, "expected " + expected + ", got " + actual); }

	[Fact]
	public void J18_DragSurface_MovesTheObjectAcrossTheSurface_KeepingItsGrabOffset()
	{
		m_Drag.gameObject.SetActive(true);
		m_Rig.MouseDown(new Vector3(0f, 0f, 6f));
		m_Rig.MouseMove(new Vector3(1f, 0.5f, 6f));
		// The pointer moves by (1, 0.5) on the table face at depth 6. The puck moves by the same
		// amount and stays at depth 5.5.
		AssertNear(new Vector3(1f, 0.5f, 5.5f), m_Drag.transform.position);
		m_Rig.MouseUp();
		Assert.Equal(new[] { "Grabbed", "Accepted", "Released" }, m_Calls);
	}

	[Fact]
	public void J18_AcceptThreshold_IsTheDistanceFromTheGrabPosition()
	{
		// The threshold is a world distance from the grab position: a 0.3 move is not accepted, a
		// 0.6 move is.
		m_Drag.m_AcceptThreshold = 0.5f;
		m_Drag.gameObject.SetActive(true);
		m_Rig.MouseDown(new Vector3(0f, 0f, 6f));
		m_Rig.MouseMove(new Vector3(0.3f, 0f, 6f));
		Assert.Equal(new[] { "Grabbed" }, m_Calls);
		m_Rig.MouseMove(new Vector3(0.6f, 0f, 6f));
		Assert.Equal(new[] { "Grabbed", "Accepted" }, m_Calls);
	}

	[Fact]
	public void J18_SetCollisionSurface_DragsAlongTheNewOne_AndOffItTheObjectGoesToItsNearestPoint()
	{
		m_Drag.gameObject.SetActive(true);
		EngineDriver.Step();
		// The shelf sits at depth 8 and is 4 wide, spanning x -2 to 2.
		m_Drag.SetCollisionSurface(Surface("Shelf", 8f, 4f));
		Assert.True(m_Drag.enabled);

		m_Rig.MouseDown(new Vector3(0f, 0f, 8f));
		m_Rig.MouseMove(new Vector3(1f, 0f, 8f));
		// On the shelf the puck still keeps its depth of 5.5.
		AssertNear(new Vector3(1f, 0f, 5.5f), m_Drag.transform.position);

		m_Rig.MouseMove(new Vector3(4f, 0f, 8f));
		// At x 4 the pointer is off the shelf. The test expects the puck at the shelf's nearest
		// point (2, 0, 8) rather than at the grab offset.
		AssertNear(new Vector3(2f, 0f, 8f), m_Drag.transform.position);
	}
}
