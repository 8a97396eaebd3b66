/*
 * Checks a hold interaction that counts timed cycles while the pointer stays on its box, then
 * completes after m_CycleCount cycles. Event logs a name only when it differs from the last entry,
 * so an event raised on many frames in a row shows once per run.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using Xunit;

public class J12_HoldTests : GameTest
{
	readonly InputRig m_Rig;
	readonly List<string> m_Calls = new List<string>();
	readonly FyInteractionHold m_Hold;
	readonly Vector3 m_At = new Vector3(0f, 0f, 5f);

	public J12_HoldTests()
	{
		m_Rig = new InputRig();
		m_Hold = m_Rig.Interaction<FyInteractionHold>("Button", m_At);
		m_Hold.m_CycleInterval = 0.5f;
		m_Hold.m_CycleCount = 2;
		m_Hold.m_Grabbed = Event("Grabbed");
		m_Hold.m_Released = Event("Released");
		m_Hold.m_Accepted = Event("Accepted");
		m_Hold.m_Complete = Event("Complete");
		m_Hold.m_CycleCounted = Event("Cycle");
		m_Hold.m_CycleProgress = Asset<FyFloatAsset>();
		m_Hold.m_HoldPosition = Asset<FyVector3Asset>();
		m_Hold.gameObject.SetActive(true);
	}

	FyEvent Event(string name) { return Event(() => { if (m_Calls.Count == 0 || m_Calls[m_Calls.Count - 1] != name) m_Calls.Add(name); }); }

	[Fact]
	public void J12_Hold_RunsItsCyclesThenCompletes()
	{
		m_Hold.m_CycleInterval = 0.3f;
		m_Hold.m_CycleCount = 3;
		m_Hold.m_CyclesTracked = Asset<FyIntegerAsset>();
		m_Rig.MouseDown(m_At);
		Assert.Equal(0, m_Hold.m_CyclesTracked.Get());
		EngineDriver.Step(18, 0.02f);
		// 18 × 0.02 s = 0.36 s is 1.2 intervals of 0.3 s: one cycle counted and 0.2 of the next.
		Assert.Equal(0.2f, m_Hold.m_CycleProgress.Get(), 3);
		Assert.Equal(1, m_Hold.m_CyclesTracked.Get());
		Assert.Equal(new Vector3(0f, 0f, 4.5f), m_Hold.m_HoldPosition.Get());

		Assert.True(EngineDriver.RunUntil(() => m_Calls.Contains("Complete"), 100));
		Assert.Equal(new[] { "Grabbed", "Accepted", "Cycle", "Accepted", "Cycle", "Accepted", "Cycle", "Complete" }, m_Calls);
		Assert.Equal(1f, m_Hold.m_CycleProgress.Get());
		Assert.Equal(3, m_Hold.m_CyclesTracked.Get());
	}

	[Fact]
	public void J12_SlidingOffBeforeTheEnd_Cancels_AndTheNextPressStartsOver()
	{
		m_Rig.MouseDown(m_At);
		EngineDriver.Step(40, 1f / 60f);
		m_Rig.MouseMove(new Vector3(2f, 0f, 5f));
		EngineDriver.Step(60, 1f / 60f);
		m_Rig.MouseUp();
		// Sliding off after one cycle ends in Released with no Complete, though 60 more steps
		// pass.
		Assert.Equal(new[] { "Grabbed", "Accepted", "Cycle", "Accepted", "Released" }, m_Calls);

		m_Calls.Clear();
		m_Rig.MouseDown(m_At);
		EngineDriver.Step(40, 1f / 60f);
		// The new press starts from zero cycles, giving the same first four entries.
		Assert.Equal(new[] { "Grabbed", "Accepted", "Cycle", "Accepted" }, m_Calls);
		Assert.True(EngineDriver.RunUntil(() => m_Calls.Contains("Complete"), 100));
	}
}
