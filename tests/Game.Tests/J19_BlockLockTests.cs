/*
 * Tests input locking. A blocker at depth 4 sits in front of a press button at 5, and the lock
 * component turns the blocker on while any object holds a lock from the lock event. Clicks on the
 * button count presses, so a blocked click leaves the count unchanged. The last test fires the
 * lock and unlock events from Timeline clips instead of calling them directly.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Playables;
using UnityEngine.Timeline;
using Xunit;

public class J19_BlockLockTests : GameTest
{
	readonly InputRig m_Rig;
	readonly FyInteractionBlocker m_Blocker;
	readonly FyInteractionLockOnEvent m_Lock;
	readonly FyEventAsset m_LockEvent;
	readonly FyEventAsset m_UnlockEvent;
	readonly Vector3 m_At = new Vector3(0f, 0f, 5f);
	int m_Presses;

	public J19_BlockLockTests()
	{
		m_Rig = new InputRig();
		m_Blocker = m_Rig.Interaction<FyInteractionBlocker>("Blocker", new Vector3(0f, 0f, 4f));
		m_Blocker.m_InputBehavior = FyInputController.InputBehavior.MULTIPLE;
		m_Blocker.gameObject.SetActive(true);

		var press = m_Rig.Interaction<FyInteractionPress>("Button", m_At);
		press.m_Complete = Event(() => m_Presses++);
		press.gameObject.SetActive(true);

		m_LockEvent = Asset<FyEventAsset>("Lock");
		m_UnlockEvent = Asset<FyEventAsset>("Unlock");
		// The lock object is wired while inactive and activated only after its blocker and events
		// are set.
		var go = new GameObject("Lock");
		go.SetActive(false);
		m_Lock = go.AddComponent<FyInteractionLockOnEvent>();
		m_Lock.m_InteractionBlocker = m_Blocker;
		m_Lock.m_LockEvent = m_LockEvent;
		m_Lock.m_UnlockEvent = m_UnlockEvent;
		go.SetActive(true);
	}

	int PressesAfterClick() { m_Rig.Click(m_At); return m_Presses; }

	[Fact]
	public void J19_LockEvent_BlocksInputUntilUnlocked()
	{
		Assert.Equal(1, PressesAfterClick());
		Component puzzle = new GameObject("Puzzle").transform;
		m_LockEvent.Invoke(puzzle);
		Assert.Equal(1, PressesAfterClick());
		m_UnlockEvent.Invoke(puzzle);
		Assert.Equal(2, PressesAfterClick());
	}

	[Fact]
	public void J19_Locks_CountOncePerObject_AndSurviveADisable()
	{
		// Locking a twice still counts once: a single unlock of a releases it, while b keeps the
		// blocker on. Unlocking C, which never locked, changes nothing.
		Component a = new GameObject("A").transform, b = new GameObject("B").transform;
		m_LockEvent.Invoke(a);
		m_LockEvent.Invoke(a);
		m_LockEvent.Invoke(b);
		m_UnlockEvent.Invoke(a);
		Assert.True(m_Blocker.enabled);
		m_UnlockEvent.Invoke(new GameObject("C").transform);
		Assert.True(m_Blocker.enabled);

		m_Lock.enabled = false;
		// Disabling the lock component turns the blocker off. Re-enabling turns it back on,
		// because b's lock was kept.
		Assert.False(m_Blocker.enabled);
		m_Lock.enabled = true;
		Assert.True(m_Blocker.enabled);
		m_UnlockEvent.Invoke(b);
		Assert.False(m_Blocker.enabled);
	}

	[Fact]
	public void J19_LockFromATimeline_WithNoTrigger_Blocks()
	{
		var timeline = Asset<TimelineAsset>();
		var track = timeline.CreateTrack<FyEventPlayableTrack>("Events");
		// Lock clip at 0 s and unlock clip at 1 s, each 0.1 s long.
		Clip(track, 0.0, m_LockEvent);
		Clip(track, 1.0, m_UnlockEvent);
		var director = new GameObject("Director").AddComponent<PlayableDirector>();
		director.Play(timeline);
		EngineDriver.Step();

		// One frame played the lock clip, which carries no trigger object, yet the click is still
		// blocked.
		Assert.Equal(0, PressesAfterClick());
		// 60 frames at 1/60 s reach the unlock clip at 1 s.
		EngineDriver.Step(60, 1f / 60f);
		Assert.Equal(1, PressesAfterClick());
	}

	static void Clip(TrackAsset track, double start, FyEventAsset fired)
	{
		TimelineClip clip = track.CreateClip<FyEventPlayableClip>();
		clip.start = start;
		clip.duration = 0.1;
		((FyEventPlayableClip)clip.asset).m_Behaviour.m_Events.m_Value = new Object[] { fired };
	}
}
