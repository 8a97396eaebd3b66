using UnityEngine;
using UnityEngine.Events;
using Xunit;

/// <summary>
/// A socket line pattern as a scene wires it: a row of solution sockets (a ring, read left to right),
/// a tray of non-solution sockets below holding the pieces, and pieces dragged across a table between
/// them (grabbing takes a piece out of its socket, releasing attaches it to the socket it overlaps).
/// </summary>
public class J47_LinePatternTests : GameTest
{
	readonly InputRig m_Rig;
	readonly GameObject m_Table;
	FyBooleanAsset m_Completed;
	PzObjectSocket[] m_Sockets;
	PzSocketableObject[] m_Pieces;

	public J47_LinePatternTests()
	{
		m_Rig = new InputRig();
		m_Table = new GameObject("Table");
		m_Table.transform.position = new Vector3(0f, 0f, 6.05f);
		m_Table.transform.localScale = new Vector3(30f, 30f, 0.1f);
		m_Table.AddComponent<BoxCollider>();
	}

	static PzObjectSocket Socket(string name, Vector3 position)
	{
		var go = new GameObject(name);
		go.transform.position = position;
		go.AddComponent<BoxCollider>().size = new Vector3(1f, 1f, 0.1f);
		return go.AddComponent<PzObjectSocket>();
	}

	void Build(int sockets, int pieces)
	{
		m_Sockets = new PzObjectSocket[sockets];
		for (int i = 0; i < sockets; i++)
			m_Sockets[i] = Socket("Socket" + i, new Vector3(2f * i - sockets + 1f, 1f, 5.5f));
		var tray = new PzObjectSocket[pieces];
		m_Pieces = new PzSocketableObject[pieces];
		for (int i = 0; i < pieces; i++)
		{
			tray[i] = Socket("Tray" + i, new Vector3(2f * i - pieces + 1f, -1.5f, 5.5f));
			var drag = m_Rig.Interaction<InteractionDragSurface>("Piece" + i, tray[i].transform.position);
			drag.transform.localScale = Vector3.one * 0.5f;
			drag.m_TargetTransform.SetToValue(drag.transform);
			drag.m_CollisionObject.SetToValue(m_Table);
			var piece = m_Pieces[i] = drag.gameObject.AddComponent<PzSocketableObject>();
			piece.m_SourceCollider = drag.GetComponent<BoxCollider>();
			drag.m_Grabbed = Event(piece.RemoveFromCurrentSocket);
			drag.m_Released = Event(() => piece.AttachIfOverlap(true));
			tray[i].m_StartingObjects = new[] { piece };
			drag.gameObject.SetActive(true);
		}
		var go = new GameObject("LinePattern");
		go.SetActive(false);
		var checker = go.AddComponent<LinePatternSolutionChecker>();
		checker.m_CompletionState = m_Completed = Asset<FyBooleanAsset>("Completed");
		checker.m_ObjectsOrder = m_Pieces;
		checker.m_SocketsOrder = m_Sockets;
		checker.m_NonSolutionSockets = tray;
		go.SetActive(true);
		EngineDriver.Step();
	}

	/// <summary>Grabs piece i through its centre and moves the pointer so that, keeping its grab offset, it lands on socket s.</summary>
	void Drag(int i, int s)
	{
		Vector3 from = m_Pieces[i].transform.position, to = m_Sockets[s].transform.position;
		m_Rig.MouseDown(from);
		m_Rig.MouseMove(to - from + from * (6f / from.z));
		m_Rig.MouseUp();
		EngineDriver.Step();
		Assert.Same(m_Sockets[s], m_Pieces[i].CurrentSocket);
	}

	[Fact]
	public void J47_LinePattern_PiecesDraggedIntoARunAroundTheRing_Complete()
	{
		Build(4, 4);
		Drag(0, 2);
		Drag(1, 3);
		Drag(3, 1);
		Assert.False(m_Completed.Get());

		// Sockets 2, 3, 0, 1: a forward run wrapping from the last socket to the first.
		Drag(2, 0);
		Assert.True(m_Completed.Get());
	}

	[Theory]
	[InlineData(new[] { 3, 4, 0 }, true)]
	[InlineData(new[] { 1, 0, 4 }, true)]
	[InlineData(new[] { 0, 1, 3 }, false)]
	public void J47_RingOfMoreSocketsThanPieces_WrapsAtItsLastSocket(int[] sockets, bool completes)
	{
		Build(5, 3);
		for (int i = 0; i < sockets.Length; i++)
			Drag(i, sockets[i]);
		Assert.Equal(completes, m_Completed.Get());
	}
}
