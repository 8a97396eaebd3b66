/*
 * Tests event assets and the components that relay them. FyEventAsset is invoked with a sender
 * component, conditions can block it, FyEvent has a value mode and an asset mode, listeners can be
 * toggled during dispatch, and the FyInvokeOnEvent family forwards events. Heard is a listener
 * that records each sender. OnEvent builds an FyInvokeOnEvent wired while inactive, so any
 * registration happens only once it is activated.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using Xunit;

public class J21_EventTests : GameTest
{
	/// <summary>An event asset as an invoke target; From holds the sender of each call.</summary>
	class Heard : IFyEventListener
	{
		/// <summary>
		/// Each Heard owns a fresh event asset and registers itself on it in the constructor.
		/// </summary>
		public readonly FyEventAsset Event = Asset<FyEventAsset>("Heard");
		public readonly List<Component> From = new List<Component>();
		public Heard() { Event.Register(this); }
		public void OnEvent(FyEventAsset hAsset, Component hTriggeredBy) { From.Add(hTriggeredBy); }
	}

	/// <summary>An FyInvokeOnEvent on a new object listening to one event and invoking one object; active or not.</summary>
	static FyInvokeOnEvent OnEvent(string name, FyEventAsset onEvent, Object invoke, bool active = true)
	{
		var go = new GameObject(name);
		go.SetActive(false);
		var listener = go.AddComponent<FyInvokeOnEvent>();
		listener.m_Events.m_Value = new Object[] { onEvent };
		listener.m_InvokeObjects.m_Value = new Object[] { invoke };
		go.SetActive(active);
		return listener;
	}

	[Fact]
	public void J21_EventAsset_InvokedByComponent_ReachesListenerRegisteredInOnEnable()
	{
		var pressed = Asset<FyEventAsset>("Pressed");
		var relayed = Asset<FyEventAsset>("Relayed");
		// m_TriggeredBy keeps the sender of relayed's latest invoke.
		relayed.m_TriggeredBy = Asset<FyComponentAsset>("RelayedBy");

		var scene = new GameObject("Scene");
		scene.SetActive(false);
		var key = new GameObject("Key");
		key.transform.SetParent(scene.transform);
		var onKey = key.AddComponent<FyInvokeOnKey>();
		onKey.m_Key = KeyCode.Space;
		onKey.m_InvokeObjects.m_Value = new Object[] { pressed };
		var listener = new GameObject("Listener").AddComponent<FyInvokeOnEventTriggeredBy>();
		listener.transform.SetParent(scene.transform);
		listener.m_Events.m_Value = new Object[] { pressed };
		listener.m_ValidCallers.m_Value = new Object[] { key };
		listener.m_InvokeObjects.m_Value = new Object[] { relayed };
		// The whole scene activates at once, so the key component and the listener enable in the
		// same pass.
		scene.SetActive(true);

		EngineDriver.Step();
		// With no key held, nothing has been relayed yet.
		Assert.Null(relayed.m_TriggeredBy.GetValue());
		Input.SetKey(KeyCode.Space, true);
		EngineDriver.Step();
		// The relayed sender is the key component itself: the filtered listener passes on the
		// incoming sender, since the key's GameObject is one of its valid callers.
		Assert.Same(onKey, relayed.m_TriggeredBy.GetValue());
	}

	[Fact]
	public void J21_EventAsset_FalseCondition_BlocksListenersAndTheTriggerSource()
	{
		var unlocked = BootScene.Variable<FyBooleanAsset, bool>("Unlocked", false);
		var open = new Heard();
		open.Event.m_Condition = unlocked;
		open.Event.m_TriggeredBy = Asset<FyComponentAsset>("OpenedBy");
		var key = new GameObject("Key").transform;
		var wired = new FyInvokable { m_Object = open.Event };

		wired.Invoke(key);
		// While the condition is false, the listener is not called and m_TriggeredBy stays null.
		Assert.Empty(open.From);
		Assert.Null(open.Event.m_TriggeredBy.Get());

		unlocked.SetValue(true);
		wired.Invoke(key);
		// Once unlocked, the same invoke reaches the listener and records key as the sender.
		Assert.Equal(new Component[] { key }, open.From);
		Assert.Same(key, open.Event.m_TriggeredBy.Get());
	}

	[Fact]
	public void J21_FyEvent_ValueModeCallsItsUnityEventOnly_AssetModeWithoutAssetDoesNothing()
	{
		var asset = new Heard();
		var called = 0;
		var unityEvent = new UnityEvent();
		unityEvent.AddListener(() => called++);

		// In value mode only the UnityEvent runs, once; the asset set alongside it is never
		// invoked.
		new FyEvent { m_UseValue = true, m_Value = unityEvent, m_Asset = asset.Event }.Invoke();
		// A default FyEvent has neither value nor asset, and invoking it has no effect.
		new FyEvent().Invoke(new GameObject("Caller").transform);
		Assert.Equal(1, called);
		Assert.Empty(asset.From);
	}

	[Fact]
	public void J21_ListenersEnabledOrDisabledDuringDispatch_JoinOrLeaveAfterIt()
	{
		var flip = Asset<FyEventAsset>("Flip");
		Heard saidEarly = new Heard(), saidLate = new Heard();
		var early = OnEvent("Early", flip, saidEarly.Event).gameObject;
		var late = OnEvent("Late", flip, saidLate.Event, false).gameObject;
		var toggler = new GameObject("Toggler");
		toggler.SetActive(false);
		var toggle = toggler.AddComponent<FyEventEnableDisable>();
		toggle.m_ToggleEvent = flip;
		// Each flip is expected to swap which of Early and Late is active.
		toggle.m_Objects.m_Value = new Object[] { early, late };
		toggler.SetActive(true);

		flip.Invoke();      // Early hears it, then the toggle swaps the two listeners mid-dispatch
		Assert.Equal((1, 0), (saidEarly.From.Count, saidLate.From.Count));
		flip.Invoke();
		flip.Invoke();
		// Trace: flip two reaches Late (now active) and swaps again; flip three reaches Early.
		// Totals are Early 2, Late 1.
		Assert.Equal((2, 1), (saidEarly.From.Count, saidLate.From.Count));
	}

	[Fact]
	public void J21_InvokeOnEvent_SendsItself_TriggeredBy_PassesOnlyListedCallersOn()
	{
		var pressed = Asset<FyEventAsset>("Pressed");
		Heard plainHeard = new Heard(), filteredHeard = new Heard();
		var plain = OnEvent("Plain", pressed, plainHeard.Event);
		var caller = new GameObject("Caller").transform;
		var filtered = new GameObject("Filtered");
		filtered.SetActive(false);
		var triggeredBy = filtered.AddComponent<FyInvokeOnEventTriggeredBy>();
		triggeredBy.m_Events.m_Value = new Object[] { pressed };
		triggeredBy.m_ValidCallers.m_Value = new Object[] { caller.gameObject };
		triggeredBy.m_InvokeObjects.m_Value = new Object[] { filteredHeard.Event };
		filtered.SetActive(true);

		// Plain relays all three invokes with itself as sender. Filtered passes on only the invoke
		// whose sender is the caller's Transform, matched through its listed GameObject.
		pressed.Invoke(null);
		pressed.Invoke(new GameObject("Stranger").transform);
		pressed.Invoke(caller);
		Assert.Equal(new Component[] { plain, plain, plain }, plainHeard.From);
		Assert.Equal(new Component[] { caller }, filteredHeard.From);
	}
}
