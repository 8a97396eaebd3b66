/*
 * Drives the FSMTest child tester, a FiniteStateMachine, through its state changes. The
 * constructor makes a fresh, started machine for each test. A reflection helper calls the
 * non-public ChangeState, and ReleaseSpace presses and releases Space over two frames. Tests check
 * menu commands, logged text, rejection of an unknown state, the time spent in a state, and that
 * disabling the component stops state updates.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using FSMTest;
using IxneRel.FiniteStateMachine;
using UnityEngine;
using Xunit;
using Base = FSMTest.FSMTesterBaseClass.BaseTestStates;
using Extended = FSMTest.FSMTesterChildClass.ExtendedTestStates;

public class J33_StateMachineTests : GameTest
{
	readonly FSMTesterChildClass m_Fsm;

	/// <summary>The child tester on an object, started: Awake creates the states, Start enters INACTIVE.</summary>
	public J33_StateMachineTests()
	{
		m_Fsm = new GameObject("Fsm").AddComponent<FSMTesterChildClass>();
		EngineDriver.Step();
	}

	/// <summary>A context-menu command of the base tester, as the editor runs it.</summary>

	void ChangeState(Enum state) { typeof(FiniteStateMachine).GetMethod("ChangeState", BindingFlags.Instance | BindingFlags.NonPublic, null, new[] { typeof(Enum) }, null).Invoke(m_Fsm, new object[] { state }); }

	/// <summary>
	/// Space is held for one frame and released in the next, so the states see a release.
	/// </summary>
	static void ReleaseSpace()
	{
		Input.SetKey(KeyCode.Space, true);
		EngineDriver.Step();
		Input.SetKey(KeyCode.Space, false);
		EngineDriver.Step();
	}

	Enum Current { get { return m_Fsm.CurrentState.Identifier; } }

	[Fact]
	public void J33_ChildTester_MenuToActive_SpaceReleaseChangesToFoo()
	{
		var logs = new List<string>();
		Action<string, LogType> log = (text, type) => logs.Add(text);
		Debug.logged += log;
		Assert.Equal(Base.INACTIVE, Current);
		BootScene.Command(m_Fsm, "ChangeToRun");
		Assert.Equal(Base.ACTIVE, Current);
		ReleaseSpace();
		Debug.logged -= log;
		Assert.Equal(Extended.FOO, Current);
		// This is the only message logged between subscribing and unsubscribing.
		Assert.Equal(new[] { "Exit IDLE state. Go to ACTIVE" }, logs);
	}

	[Fact]
	public void J33_ChangeState_UnknownIdentifierLogsAndKeepsBarRunning_BarLeavesAfterFiveSeconds()
	{
		var errors = new List<string>();
		Action<string, LogType> log = (text, type) => { if (type == LogType.Error) errors.Add(text); };
		// BAR is entered before the handler is attached, so only the error from the unknown
		// HIGHEST is counted.
		ChangeState(Extended.BAR);
		Debug.logged += log;
		ChangeState(Base.HIGHEST);
		Debug.logged -= log;
		Assert.Single(errors);
		Assert.Equal(Extended.BAR, Current);
		// Four seconds in, BAR still holds and the time in state reads 4. Two more seconds pass
		// five, and the machine moves to FOO.
		EngineDriver.Step(4f);
		Assert.Equal(Extended.BAR, Current);
		Assert.Equal(4f, m_Fsm.CurrentStateTime, 3);
		EngineDriver.Step(2f);
		Assert.Equal(Extended.FOO, Current);
	}

	[Fact]
	public void J33_Disable_StopsTheStateLoops_EnableResumesThem()
	{
		BootScene.Command(m_Fsm, "ChangeToRun");
		// While disabled, the machine ignores the Space release and stays ACTIVE. The same release
		// after re-enabling reaches FOO.
		m_Fsm.enabled = false;
		ReleaseSpace();
		Assert.Equal(Base.ACTIVE, Current);
		m_Fsm.enabled = true;
		ReleaseSpace();
		Assert.Equal(Extended.FOO, Current);
	}
}
