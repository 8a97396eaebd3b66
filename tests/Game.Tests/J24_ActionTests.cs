/*
 * Tests components that call stored methods or set state: FyAction running the FyMethod calls in
 * its list when an event fires, FyAnimationEvents handling messages an animation would send, and
 * FyAnimationStatesOnEvents setting animator parameters from events. The Method helper builds a
 * FyMethod the way the inspector stores it, with the target, the method name and each argument in
 * a typed slot.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;
using ParamType = FyAnimationStatesOnEvents.AnimationParameterType;

public class J24_ActionTests : GameTest
{
	/// <summary>A method as the inspector saves it: return type and argument types by assembly-qualified name.</summary>
	internal static FyMethod Method(UnityEngine.Object target, string name, params object[] args)
	{
		var method = new FyMethod { m_hObject = target };
		var properties = new FyMethod.Property[args.Length];
		for (int i = 0; i < args.Length; i++)
		{
			// Each argument's type is stored by assembly-qualified name.
			properties[i] = new FyMethod.Property { m_sType = args[i].GetType().AssemblyQualifiedName };
			// A bool goes into m_Boolean, a float into m_Float and anything else into m_String.
			BootScene.Set(properties[i], args[i] is bool ? "m_Boolean" : args[i] is float ? "m_Float" : "m_String", args[i]);
		}
		BootScene.Set(method, "m_sType", typeof(void).AssemblyQualifiedName);
		BootScene.Set(method, "m_sName", name);
		BootScene.Set(method, "m_aProperties", properties);
		return method;
	}

	[Fact]
	public void J24_Action_InvokedOnEvent_CallsItsMethodsWithStoredArguments()
	{
		var actor = new GameObject("Actor");
		var animator = actor.AddComponent<Animator>();
		var door = new GameObject("Door");
		// Targets the GameObject with SetFloat("Speed", 1.5f); the next line redirects the call to
		// the Animator.
		var speed = Method(actor, "SetFloat", "Speed", 1.5f);
		BootScene.Set(speed, "m_hComponent", animator); // a chosen component is called rather than the object

		var scene = new GameObject("Scene");
		scene.SetActive(false);
		var action = scene.AddComponent<FyAction>();
		// Both calls run, in list order, on each invoke.
		action.m_ActionList = new[] { speed, Method(door, "SetActive", false) };
		var open = Asset<FyEventAsset>("Open");
		var onEvent = scene.AddComponent<FyInvokeOnEvent>();
		onEvent.m_Events.m_Value = new UnityEngine.Object[] { open };
		onEvent.m_InvokeObjects.m_Value = new UnityEngine.Object[] { action };
		scene.SetActive(true);

		open.Invoke();
		Assert.Equal(1.5f, animator.GetFloat("Speed"));
		Assert.False(door.activeSelf);
	}

	[Fact]
	public void J24_AnimationEvents_SentByTheAnimation_InvokeEventsAndSetBooleans()
	{
		var go = new GameObject("Animated");
		var events = go.AddComponent<FyAnimationEvents>();
		var hit = Asset<FyEventAsset>("Hit");
		var callers = new List<Component>();
		hit.Register(new Listener(callers));
		var flag = Asset<FyBooleanAsset>("Flag");

		// SendMessage reaches the handlers as an animation event does.
		go.SendMessage("InvokeEvent", hit);
		// A null event is passed over without an invoke, as the single recorded caller shows.
		go.SendMessage("InvokeEvent", null);
		go.SendMessage("EnableBoolean", flag);
		Assert.True(flag.Get());
		go.SendMessage("DisableBoolean", flag);
		// A null boolean is passed over, leaving Flag false.
		go.SendMessage("EnableBoolean", null);
		Assert.False(flag.Get());
		// The sender passed to the listener is the FyAnimationEvents component.
		Assert.Equal(new Component[] { events }, callers);
	}

	/// <summary>
	/// Records the sender of each invoke of the event it is registered to.
	/// </summary>
	class Listener : IFyEventListener
	{
		readonly List<Component> m_Callers;
		public Listener(List<Component> callers) { m_Callers = callers; }
		public void OnEvent(FyEventAsset hAsset, Component hTriggeredBy) { m_Callers.Add(hTriggeredBy); }
	}

	[Fact]
	public void J24_AnimationStates_OnEvent_SetMatchingParametersWhileEnabled()
	{
		FyEventAsset open = Asset<FyEventAsset>("Open"), shake = Asset<FyEventAsset>("Shake");
		var go = new GameObject("Chest");
		go.SetActive(false);
		var animator = go.AddComponent<Animator>();
		var states = go.AddComponent<FyAnimationStatesOnEvents>();
		BootScene.Set(states, "m_Animator", animator);
		// The open event sets a bool and an int, shake sets a trigger, and the last entry has no
		// event and is never applied.
		BootScene.Set(states, "m_ParameterEntries", new[]
		{
			new FyAnimationStatesOnEvents.AnimationParameterEntry { m_TriggerOnEvent = open, m_ParameterType = ParamType.BOOL, m_BooleanValue = true, m_ParameterName = "Open" },
			new FyAnimationStatesOnEvents.AnimationParameterEntry { m_TriggerOnEvent = open, m_ParameterType = ParamType.INT, m_IntValue = 2, m_ParameterName = "Stage" },
			new FyAnimationStatesOnEvents.AnimationParameterEntry { m_TriggerOnEvent = shake, m_ParameterType = ParamType.TRIGGER, m_ParameterName = "Shake" },
			new FyAnimationStatesOnEvents.AnimationParameterEntry { m_ParameterType = ParamType.FLOAT, m_FloatValue = 1f, m_ParameterName = "Unused" },
		});
		go.SetActive(true);

		open.Invoke();
		Assert.True(animator.GetBool("Open"));
		Assert.Equal(2, animator.GetInteger("Stage"));
		// Shake belongs to the other event, so Open leaves it unset.
		Assert.False(animator.GetBool("Shake"));
		states.enabled = false;
		// While the component is disabled the event sets nothing.
		shake.Invoke();
		Assert.False(animator.GetBool("Shake"));
		states.enabled = true;
		shake.Invoke();
		// Re-enabled, the trigger is set and reads back as true.
		Assert.True(animator.GetBool("Shake"));
	}
}
