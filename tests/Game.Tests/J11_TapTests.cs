/*
 * Checks a press interaction set to need two presses, driven by mouse clicks on its unit box at z
 * 5. Each event logs its name, and the tracked press count and press position are read from the
 * assets the constructor gives it.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using Xunit;

public class J11_TapTests : GameTest
{
	readonly InputRig m_Rig;
	readonly List<string> m_Calls = new List<string>();
	readonly FyInteractionPress m_Press;
	readonly Vector3 m_At = new Vector3(0f, 0f, 5f);

	public J11_TapTests()
	{
		m_Rig = new InputRig();
		m_Press = m_Rig.Interaction<FyInteractionPress>("Button", m_At);
		m_Press.m_PressCount = 2;
		m_Press.m_Grabbed = Event("Grabbed");
		m_Press.m_Released = Event("Released");
		m_Press.m_Accepted = Event("Accepted");
		m_Press.m_Complete = Event("Complete");
		m_Press.m_PressCounted = Event("Counted");
		m_Press.m_PressesTracked = Asset<FyIntegerAsset>();
		m_Press.m_PressPosition = Asset<FyVector3Asset>();
		m_Press.gameObject.SetActive(true);
	}

	FyEvent Event(string name) { return Event(() => m_Calls.Add(name)); }

	[Fact]
	public void J11_DoubleTap_CountsPressesThenCompletes()
	{
		m_Rig.Click(m_At);
		Assert.Equal(new[] { "Grabbed", "Released", "Counted", "Accepted" }, m_Calls);
		Assert.Equal(1, m_Press.m_PressesTracked.Get());
		// The press lands on the box's near face: the unit box centred at z 5 spans 4.5 to 5.5, so
		// the ray meets it at z 4.5.
		Assert.Equal(new Vector3(0f, 0f, 4.5f), m_Press.m_PressPosition.Get());

		m_Calls.Clear();
		m_Rig.Click(m_At);
		Assert.Equal(new[] { "Grabbed", "Released", "Counted", "Complete" }, m_Calls);
		Assert.Equal(2, m_Press.m_PressesTracked.Get());
	}

	[Fact]
	public void J11_SlowPress_IsNotCounted_AndAGapRestartsTheCount()
	{
		m_Rig.MouseDown(m_At);
		EngineDriver.Step(20, 1f / 60f);
		m_Rig.MouseUp();
		Assert.Equal(new[] { "Grabbed", "Released" }, m_Calls);

		m_Rig.Click(m_At);
		// 30 steps of 1/60 between clicks is long enough to restart the count, so the count is 1
		// again and only a third click completes.
		EngineDriver.Step(30, 1f / 60f);
		m_Rig.Click(m_At);
		Assert.Equal(1, m_Press.m_PressesTracked.Get());
		Assert.DoesNotContain("Complete", m_Calls);
		m_Rig.Click(m_At);
		Assert.Contains("Complete", m_Calls);
	}

	[Fact]
	public void J11_SlidingOff_ReleasesAndDropsThePress()
	{
		m_Rig.MouseDown(m_At);
		m_Rig.MouseMove(new Vector3(2f, 0f, 5f));
		m_Rig.MouseUp();
		Assert.Equal(new[] { "Grabbed", "Released" }, m_Calls);
		Assert.Equal(0, m_Press.m_PressesTracked.Get());
	}
}
