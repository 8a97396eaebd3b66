/*
 * Tests invoker components, each of which invokes the event assets in its lists and passes itself
 * as the sender. The Target helper is an event asset with a listener that records each sender, so
 * a test checks both how often and by which component a target was invoked. Invokers are wired on
 * an inactive object and then activated; they are tested against boolean combinations, a timed
 * interval, key input, lifecycle callbacks and variable changes, including that they stop reacting
 * once disabled.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;
using Cond = FyBooleanCombination.AssetConditionPair;

public class J25_InvokerTests : GameTest
{
	/// <summary>An event asset as an invoke target; Calls holds the sender of each invoke.</summary>
	class Target : IFyEventListener
	{
		public readonly FyEventAsset Event = Asset<FyEventAsset>();
		public readonly List<Component> Calls = new List<Component>();
		/// <summary>
		/// Registers itself in its constructor, so it records from creation.
		/// </summary>
		public Target() { Event.Register(this); }
		public void OnEvent(FyEventAsset hAsset, Component hTriggeredBy) { Calls.Add(hTriggeredBy); }
	}

	/// <summary>
	/// Returns an inactive object so components can be wired before their Awake and OnEnable run.
	/// </summary>
	static GameObject Inactive(string name) { var go = new GameObject(name); go.SetActive(false); return go; }

	[Fact]
	public void J25_InvokeOnBooleans_StateChanged_InvokesTheListOfTheNewResultOnly()
	{
		var a = BootScene.Variable<FyBooleanAsset, bool>("A", false);
		var b = BootScene.Variable<FyBooleanAsset, bool>("B", false);
		Target onTrue = new Target(), onFalse = new Target();
		var go = Inactive("Booleans");
		var invoker = go.AddComponent<FyInvokeOnBooleans>();
		// Both A and B must be true.
		invoker.m_Booleans.m_Conditions = new[] { new Cond { m_BooleanAsset = a, m_CompareTo = true }, new Cond { m_BooleanAsset = b, m_CompareTo = true } };
		invoker.m_InvokeOnTrue.m_Value = new Object[] { onTrue.Event };
		invoker.m_InvokeOnFalse.m_Value = new Object[] { onFalse.Event };
		go.SetActive(true);

		a.SetValue(true);   // still false overall: the starting state, nothing invoked
		// Both are now true: the result turns true and onTrue is invoked once.
		b.SetValue(true);
		// The result turns false: onFalse is invoked once.
		a.SetValue(false);
		Assert.Equal(new Component[] { invoker }, onTrue.Calls);
		Assert.Equal(new Component[] { invoker }, onFalse.Calls);

		// An inactive invoker ignores the change back to true.
		go.SetActive(false);
		a.SetValue(true);
		Assert.Single(onTrue.Calls);
	}

	[Fact]
	public void J25_InvokeOnBooleans_EachEvaluation_OnStartAndOnInvoke_RepeatsTheSameResult()
	{
		Target onTrue = new Target();
		var go = Inactive("Booleans");
		var invoker = go.AddComponent<FyInvokeOnBooleans>();
		// The starting state already matches the result, yet EACH_EVALUTATION invokes on every
		// evaluation.
		invoker.m_StartingState = true;
		invoker.m_EvaluateOnStart = true;
		invoker.m_InvokeOn = FyInvokeOnBooleans.InvokeOn.EACH_EVALUTATION;
		invoker.m_Booleans.m_Conditions = new[] { new Cond { m_BooleanAsset = BootScene.Variable<FyBooleanAsset, bool>("A", true), m_CompareTo = true } };
		invoker.m_InvokeOnTrue.m_Value = new Object[] { onTrue.Event };
		go.SetActive(true);
		// Start evaluates once for the first call; the direct OnInvoke evaluates again for the
		// second.
		EngineDriver.Step();
		((IFyInvoke)invoker).OnInvoke(null);
		Assert.Equal(2, onTrue.Calls.Count);
	}

	[Fact]
	public void J25_InvokeOnInterval_DropsMissedTicksUnlessMultipleAndKeepsTheRemainder()
	{
		Target single = new Target(), multiple = new Target();
		var go = Inactive("Interval");
		var one = go.AddComponent<FyInvokeOnInterval>();
		one.m_Interval = 0.5f;
		one.m_InvokeObjects.m_Value = new Object[] { single.Event };
		var many = go.AddComponent<FyInvokeOnInterval>();
		many.m_Interval = 0.5f;
		many.m_MultipleInvokesPerFrame = true;
		many.m_InvokeObjects.m_Value = new Object[] { multiple.Event };
		go.SetActive(true);

		// 1.2 s covers two 0.5 s intervals with 0.2 s left: the single invoker fires once and
		// drops the missed tick, the multiple one fires twice.
		EngineDriver.Step(1.2f);
		Assert.Equal(new Component[] { one }, single.Calls);
		Assert.Equal(new Component[] { many, many }, multiple.Calls);
		// The 0.2 s left over plus 0.3 s completes another interval.
		EngineDriver.Step(0.3f);
		Assert.Equal(2, single.Calls.Count);
	}

	[Fact]
	public void J25_InvokeOnKey_HoldInvokesEachFrameAndUpOnceOnRelease()
	{
		Target held = new Target(), released = new Target();
		var go = Inactive("Keys");
		var hold = go.AddComponent<FyInvokeOnKey>();
		hold.m_Key = KeyCode.Space;
		hold.m_InputType = FyInvokeOnKey.InputType.HOLD;
		hold.m_InvokeObjects.m_Value = new Object[] { held.Event };
		var up = go.AddComponent<FyInvokeOnKey>();
		up.m_Key = KeyCode.Space;
		up.m_InputType = FyInvokeOnKey.InputType.UP;
		up.m_InvokeObjects.m_Value = new Object[] { released.Event };
		go.SetActive(true);

		Input.SetKey(KeyCode.Space, true);
		// Three frames held give one invoke per frame.
		EngineDriver.Step(3, 1f / 60f);
		Assert.Equal(3, held.Calls.Count);
		Assert.Empty(released.Calls);
		Input.SetKey(KeyCode.Space, false);
		// After release HOLD stops, and UP fires only on the first frame.
		EngineDriver.Step(2, 1f / 60f);
		Assert.Equal(3, held.Calls.Count);
		Assert.Single(released.Calls);
	}

	[Fact]
	public void J25_InvokeOnState_EachLifecycleFlagInvokesOnItsOwnCallback()
	{
		Target start = new Target(), all = new Target();
		var go = Inactive("State");
		var onStart = go.AddComponent<FyInvokeOnState>();
		// Left at its default flags, this one invokes on Start only, as the last assert shows.
		onStart.m_InvokeObjects.m_Value = new Object[] { start.Event };
		var onAll = go.AddComponent<FyInvokeOnState>();
		// All lifecycle flags on.
		onAll.m_InvokeOn = new FyFlags(typeof(FyInvokeOnState.InvokeOn), true);
		onAll.m_InvokeObjects.m_Value = new Object[] { all.Event };

		go.SetActive(true);         // AWAKE, ENABLED
		Assert.Equal(2, all.Calls.Count);
		EngineDriver.Step();        // START
		Assert.Equal(3, all.Calls.Count);
		go.SetActive(false);        // DISABLED
		go.SetActive(true);         // ENABLED
		EngineDriver.Step();
		// Disable and enable add two; Start does not run again.
		Assert.Equal(5, all.Calls.Count);
		Object.Destroy(go);         // DISABLED, DESTROY
		EngineDriver.Step();
		// Stepping lets destruction complete, adding two more.
		Assert.Equal(7, all.Calls.Count);
		Assert.Equal(new Component[] { onStart }, start.Calls);
	}

	[Fact]
	public void J25_InvokeOnVariableChange_AnyListedVariableInvokesWhileEnabled()
	{
		var number = BootScene.Variable<FyIntegerAsset, int>("Number", 0);
		var flag = BootScene.Variable<FyBooleanAsset, bool>("Flag", false);
		Target target = new Target();
		var go = Inactive("Change");
		var invoker = go.AddComponent<FyInvokeOnVariableChange>();
		invoker.m_Variables.m_Value = new Object[] { number, flag };
		invoker.m_InvokeObjects.m_Value = new Object[] { target.Event };
		go.SetActive(true);

		// Each change of any listed variable invokes once.
		number.Set(3);
		flag.SetValue(true);
		Assert.Equal(new Component[] { invoker, invoker }, target.Calls);
		// Inactive, the invoker ignores changes.
		go.SetActive(false);
		number.Set(4);
		Assert.Equal(2, target.Calls.Count);
	}
}
