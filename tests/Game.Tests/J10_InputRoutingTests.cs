/*
 * Checks how the interactable system routes one pointer press to the objects registered with it,
 * using the InputRig's camera on the z axis and mouse steps. Target puts a unit box collider on
 * that axis at a chosen depth. It also registers a callback that logs "name:state" and answers
 * with a status picked per state. Each test reads from that log the order of calls and which
 * targets stop hearing the input.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;
using Behavior = FyInputController.InputBehavior;
using State = FyInputController.InputState;
using Status = FyInputController.EventStatus;

public class J10_InputRoutingTests : GameTest
{
	readonly InputRig m_Rig;
	readonly List<string> m_Calls = new List<string>();

	public J10_InputRoutingTests() { m_Rig = new InputRig(); }

	/// <summary>A collider on the camera's axis at depth z, registered with the system as an interaction registers itself.</summary>
	GameObject Target(string name, float z, Behavior behavior, int priority, System.Func<State, Status> answer)
	{
		var go = new GameObject(name);
		go.transform.position = new Vector3(0f, 0f, z);
		go.AddComponent<BoxCollider>();
		// The state is logged before the answer is chosen, so a call shows in the log even when
		// its answer ends delivery.
		m_Rig.System.Register(go, e => { m_Calls.Add(name + ":" + e.m_eState); return answer(e.m_eState); }, null, behavior, priority);
		return go;
	}

	static Status Maintain(State s) { return Status.MAINTAIN; }

	[Fact]
	public void J10_Press_ReachesInteractionsByPriorityThenDistance()
	{
		Target("far", 10f, Behavior.MULTIPLE, 0, Maintain);
		Target("near", 5f, Behavior.MULTIPLE, 0, Maintain);
		Target("top", 20f, Behavior.MULTIPLE, 1, Maintain);
		// The screen point of (0, 0, 5) lies on the camera axis, so the ray passes through all
		// three boxes. top comes first on priority 1 though it is farthest, then near (z 5) before
		// far (z 10).
		m_Rig.MouseDown(new Vector3(0f, 0f, 5f));
		Assert.Equal(new[] { "top:BEGAN", "near:BEGAN", "far:BEGAN" }, m_Calls);
		m_Calls.Clear();
		m_Rig.MouseUp();
		Assert.Equal(new[] { "top:ENDED", "near:ENDED", "far:ENDED" }, m_Calls);
	}

	[Fact]
	public void J10_Behaviors_LimitWhoKeepsTheInput()
	{
		Target("single", 5f, Behavior.SINGLE, 0, Maintain);
		Target("under", 10f, Behavior.MULTIPLE, 0, Maintain);
		m_Rig.MouseDown(new Vector3(0f, 0f, 5f));
		m_Rig.MouseMove(new Vector3(0f, 0.1f, 5f));
		// under lies on the same ray yet never gets BEGAN once the SINGLE target has taken the
		// press.
		Assert.Equal(new[] { "single:BEGAN", "single:MOVED" }, m_Calls);
	}

	[Fact]
	public void J10_Accept_CancelsTheOthersUnlessMultiple()
	{
		Target("near", 5f, Behavior.SINGLE_WHEN_ACCEPTED, 0, s => s == State.MOVED ? Status.ACCEPT : Status.MAINTAIN);
		Target("far", 10f, Behavior.MULTIPLE, 0, Maintain);
		m_Rig.MouseDown(new Vector3(0f, 0f, 5f));
		m_Rig.MouseMove(new Vector3(0f, 0.1f, 5f));
		m_Rig.MouseMove(new Vector3(0f, 0.2f, 5f));
		// near answers ACCEPT on its first MOVED, which cancels far; the second move reaches near
		// only.
		Assert.Equal(new[] { "near:BEGAN", "far:BEGAN", "near:MOVED", "far:CANCELED", "near:MOVED" }, m_Calls);
	}

	[Fact]
	public void J10_Exclusive_BlockCancelAndComplete_EndDeliveryBelow()
	{
		Target("exclusive", 5f, Behavior.EXCLUSIVE, 1, Maintain);
		Target("other", 10f, Behavior.MULTIPLE, 0, Maintain);
		m_Rig.MouseDown(new Vector3(0f, 0f, 5f));
		m_Rig.MouseUp();
		// other, with lower priority, is never called while the EXCLUSIVE target holds the press.
		Assert.Equal(new[] { "exclusive:BEGAN", "exclusive:ENDED" }, m_Calls);

		m_Rig.System.m_aRegistry.Clear();
		m_Calls.Clear();
		Target("blocker", 5f, Behavior.MULTIPLE, 0, s => s == State.BEGAN ? Status.MAINTAIN : Status.BLOCK);
		Target("blocked", 10f, Behavior.MULTIPLE, 0, Maintain);
		m_Rig.MouseDown(new Vector3(0f, 0f, 5f));
		m_Rig.MouseMove(new Vector3(0f, 0.1f, 5f));
		m_Rig.MouseMove(new Vector3(0f, 0.2f, 5f));
		Assert.Equal(new[] { "blocker:BEGAN", "blocked:BEGAN", "blocker:MOVED", "blocked:CANCELED", "blocker:MOVED" }, m_Calls);
		m_Rig.MouseUp();

		m_Rig.System.m_aRegistry.Clear();
		m_Calls.Clear();
		Target("done", 5f, Behavior.MULTIPLE, 0, s => s == State.BEGAN ? Status.COMPLETE : Status.MAINTAIN);
		Target("refused", 10f, Behavior.MULTIPLE, 0, s => Status.CANCEL);
		m_Rig.MouseDown(new Vector3(0f, 0f, 5f));
		m_Rig.MouseMove(new Vector3(0f, 0.1f, 5f));
		m_Rig.MouseUp();
		// done answers COMPLETE on BEGAN, so refused is never called and done hears neither the
		// move nor the release.
		Assert.Equal(new[] { "done:BEGAN" }, m_Calls);
		m_Rig.MouseUp();

		// An exclusive entry below the top that blocks is left alone on the stack.
		m_Rig.System.m_aRegistry.Clear();
		m_Calls.Clear();
		Target("top", 10f, Behavior.MULTIPLE, 1, Maintain);
		Target("lower", 5f, Behavior.EXCLUSIVE, 0, s => Status.BLOCK);
		m_Rig.MouseDown(new Vector3(0f, 0f, 5f));
		m_Rig.MouseMove(new Vector3(0f, 0.1f, 5f));
		// After both log BEGAN, the move reaches lower only: top gets neither MOVED nor CANCELED.
		Assert.Equal(new[] { "top:BEGAN", "lower:BEGAN", "lower:MOVED" }, m_Calls);
	}

	[Fact]
	public void J10_Press_ReachesA2DColliderUnderThePointer()
	{
		m_Rig.Camera.orthographic = true;
		var flat = new GameObject("flat");
		flat.transform.position = new Vector3(2f, 1f, 0f);
		flat.AddComponent<BoxCollider2D>();
		m_Rig.System.Register(flat, e => { m_Calls.Add("flat:" + e.m_eState); return Status.MAINTAIN; });
		// With an orthographic camera the press at x -2 misses the 2D box at x 2, so only the
		// second press is logged.
		m_Rig.MouseDown(new Vector3(-2f, 1f, 5f));
		m_Rig.MouseUp();
		m_Rig.MouseDown(new Vector3(2f, 1f, 5f));
		m_Rig.MouseUp();
		Assert.Equal(new[] { "flat:BEGAN", "flat:ENDED" }, m_Calls);
	}

	[Fact]
	public void J10_InteractionWithoutCollider_IsSkipped()
	{
		m_Rig.System.Register(new GameObject("no collider"), e => { m_Calls.Add("none"); return Status.MAINTAIN; });
		Target("hit", 5f, Behavior.MULTIPLE, 0, Maintain);
		m_Rig.MouseDown(new Vector3(0f, 0f, 5f));
		// The object with no collider is never called, though it was registered first.
		Assert.Equal(new[] { "hit:BEGAN" }, m_Calls);
	}

	[Fact]
	public void J10_MouseCursor_FollowsShowHideAndImage()
	{
		m_Rig.MouseMove(new Vector3(0f, 0f, 5f));
		Assert.True(Cursor.visible);
		m_Rig.Mouse.HideCursor();
		m_Rig.Mouse.HideCursor();
		EngineDriver.Step();
		Assert.False(Cursor.visible);
		// Two hides take two shows: the first ShowCursor returns false, the second true.
		Assert.False(m_Rig.Mouse.ShowCursor());
		Assert.True(m_Rig.Mouse.ShowCursor());
		var image = new Texture2D(4, 4, TextureFormat.RGBA32, false);
		m_Rig.Mouse.SetImage(image, new Vector2(1f, 2f));
		EngineDriver.Step();
		Assert.True(Cursor.visible);
		Assert.Same(image, Cursor.texture);
		Assert.Equal(new Vector2(1f, 2f), Cursor.hotspot);
	}
}
