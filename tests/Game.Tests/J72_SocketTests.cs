using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using Xunit;

/// <summary>
/// A piece dragged across a table between sockets, wired as a socket scene wires it: grabbing takes it
/// out of its socket, releasing attaches it to the socket it overlaps, or puts it back.
/// </summary>
public class J72_SocketTests : GameTest
{
	const float Z = 5.5f;
	readonly InputRig m_Rig;
	readonly List<string> m_Calls = new List<string>();
	readonly InteractionDragSurface m_Drag;
	readonly PzSocketableObject m_Piece;
	readonly PzObjectSocket m_A, m_B;

	public J72_SocketTests()
	{
		m_Rig = new InputRig();
		var table = new GameObject("Table");
		table.transform.position = new Vector3(0f, 0f, 6.05f);
		table.transform.localScale = new Vector3(20f, 20f, 0.1f);
		table.AddComponent<BoxCollider>();

		m_Drag = m_Rig.Interaction<InteractionDragSurface>("Piece", new Vector3(0f, 0f, Z));
		m_Drag.transform.localScale = Vector3.one * 0.5f;
		m_Drag.m_TargetTransform.SetToValue(m_Drag.transform);
		m_Drag.m_CollisionObject.SetToValue(table);
		m_Piece = m_Drag.gameObject.AddComponent<PzSocketableObject>();
		m_Piece.m_SourceCollider = m_Drag.GetComponent<BoxCollider>();
		m_Drag.m_Grabbed = Event(m_Piece.RemoveFromCurrentSocket);
		m_Drag.m_Released = Event(() => m_Piece.AttachIfOverlap(true));
		m_Drag.m_Accepted = new FyEvent { m_UseValue = true, m_Value = new UnityEvent() };

		m_A = Socket("A", 0f);
		m_A.m_StartingObjects = new[] { m_Piece };
		m_B = Socket("B", 2f);
	}

	/// <summary>A thin socket plate facing the camera at x, behind the piece's front face.</summary>
	PzObjectSocket Socket(string name, float x)
	{
		var go = new GameObject(name);
		go.transform.position = new Vector3(x, 0f, Z);
		go.AddComponent<BoxCollider>().size = new Vector3(1f, 1f, 0.1f);
		var socket = go.AddComponent<PzObjectSocket>();
		socket.Register((o, added) => m_Calls.Add(name + (added ? "+" : "-")));
		return socket;
	}

	void Activate() { m_Drag.gameObject.SetActive(true); EngineDriver.Step(); }

	/// <summary>Grabs the piece where it is, drops it at x on the table and lets a frame pass with the button up.</summary>
	void Drag(float x)
	{
		Vector3 from = m_Piece.transform.position;
		m_Rig.MouseDown(new Vector3(from.x, 0f, 6f));
		m_Rig.MouseMove(new Vector3(x, 0f, 6f));
		m_Rig.MouseUp();
		EngineDriver.Step();
	}

	void AssertIn(PzObjectSocket socket)
	{
		Assert.Same(socket, m_Piece.CurrentSocket);
		Assert.Same(socket.transform, m_Piece.transform.parent);
		Assert.True(Vector3.Distance(socket.transform.position, m_Piece.transform.position) < 0.001f, "at " + m_Piece.transform.position);
	}

	[Fact]
	public void J72_Socket_DroppedPieceAttachesToTheSocketItOverlaps_AndRevertsWhenDroppedOnNone()
	{
		Activate();
		AssertIn(m_A);

		// Dropped at x 1.3 the piece (half size 0.25) reaches x 1.55, over socket B's edge at 1.5.
		Drag(1.3f);
		AssertIn(m_B);

		Drag(4f);
		AssertIn(m_B);
		Assert.Equal(new[] { "A+", "A-", "B+", "B-", "B+" }, m_Calls);
	}

	[Fact]
	public void J72_SphereSource_OverlapsOnlyAsFarAsItsRadius()
	{
		var sphere = m_Piece.gameObject.AddComponent<SphereCollider>();
		m_Piece.m_SourceCollider = sphere;
		Activate();

		// Radius 0.25 at x 1.15 reaches 1.4, short of socket B's edge at 1.5: the piece goes back to A.
		Drag(1.15f);
		AssertIn(m_A);
	}

	[Fact]
	public void J72_NearestSocketRejectingThePiece_IsPassedOverForTheNextThatAccepts()
	{
		var c = Socket("C", 2.7f);
		m_B.m_AllowedTags = new[] { Asset<FyStringAsset>("Key") };
		Activate();

		// At x 2.2 the piece overlaps B (nearer) and C; B wants a tag the piece lacks.
		Drag(2.2f);
		AssertIn(c);

		m_Piece.m_Tags = m_B.m_AllowedTags;
		Drag(2.2f);
		AssertIn(m_B);
	}
}
