/*
 * Tests components that enable and disable objects. FyEventEnableDisable reacts to enable, disable
 * and toggle events over a mixed list of a Behaviour, a component variable, a GameObject, a
 * GameObject variable and a collection, reaching through each variable or collection to what it
 * holds. It logs an error for an entry it cannot use and carries on, and OnValidate prunes such
 * entries. FyEnableDisableOnBooleans and FyToggleRendererOnBooleans apply a boolean combination's
 * result when enabled and on each change.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;
using Cond = FyBooleanCombination.AssetConditionPair;

public class J26_EnableDisableTests : GameTest
{
	[Fact]
	public void J26_EventEnableDisable_EventsSetEveryKindOfReference()
	{
		FyEventAsset enable = Asset<FyEventAsset>("Enable"), disable = Asset<FyEventAsset>("Disable"), toggle = Asset<FyEventAsset>("Toggle");
		var behaviour = new GameObject("Behaviour").AddComponent<FyInvokeOnKey>();
		var inAsset = new GameObject("InAsset").AddComponent<FyInvokeOnKey>();
		var inCollection = new GameObject("InCollection").AddComponent<FyInvokeOnKey>();
		var target = new GameObject("Target");
		var targetInAsset = new GameObject("TargetInAsset");
		var componentAsset = BootScene.Variable<FyComponentAsset, Component>("Component", inAsset);
		var gameObjectAsset = BootScene.Variable<FyGameObjectAsset, GameObject>("GameObject", targetInAsset);
		var collection = Asset<FyCollectionAsset>();
		collection.m_TypeName = nameof(FyInvokeOnKey);
		// The GameObject is registered; the entry later switched is its FyInvokeOnKey, the type
		// the collection names.
		collection.Register(inCollection.gameObject);

		var go = new GameObject("Switch");
		go.SetActive(false);
		var sw = go.AddComponent<FyEventEnableDisable>();
		sw.m_EnableEvent = enable;
		sw.m_DisableEvent = disable;
		sw.m_ToggleEvent = toggle;
		sw.m_Objects.m_Value = new Object[] { behaviour, componentAsset, target, gameObjectAsset, collection };
		go.SetActive(true);

		// Order: behaviour, component in asset, target, target in asset, component in collection.
		bool[] States() { return new[] { behaviour.enabled, inAsset.enabled, target.activeSelf, targetInAsset.activeSelf, inCollection.enabled }; }
		disable.Invoke();
		// Every kind of entry is switched off, through the variables and the collection too.
		Assert.Equal(new[] { false, false, false, false, false }, States());
		behaviour.enabled = true;
		target.SetActive(true);
		// Toggle flips each state: the two set back on go off, the three still off come on.
		toggle.Invoke();
		Assert.Equal(new[] { false, true, false, true, true }, States());
		go.SetActive(false);    // registered from Awake to OnDestroy: a disabled switch still reacts
		enable.Invoke();
		Assert.Equal(new[] { true, true, true, true, true }, States());
		Object.Destroy(go);
		// Stepping lets the destruction complete; afterwards the switch no longer reacts.
		EngineDriver.Step();
		disable.Invoke();
		Assert.True(behaviour.enabled);
	}

	[Fact]
	public void J26_EventEnableDisable_BadEntriesAreLoggedAndSkipped_ValidationDropsOneAtItsIndex()
	{
		var disable = Asset<FyEventAsset>("Disable");
		var behaviour = new GameObject("Behaviour").AddComponent<FyInvokeOnKey>();
		var transform = new GameObject("Plain").transform;
		var empty = Asset<FyComponentAsset>("Empty");
		var go = new GameObject("Switch");
		go.SetActive(false);
		var sw = go.AddComponent<FyEventEnableDisable>();
		sw.m_DisableEvent = disable;
		// Null at index 0, a Transform (not a Behaviour) at 1, a component variable with no value
		// at 2, a usable behaviour at 3.
		sw.m_Objects.m_Value = new Object[] { null, transform, empty, behaviour };
		go.SetActive(true);

		var errors = new List<string>();
		System.Action<string, LogType> log = (text, type) => { if (type == LogType.Error) errors.Add(text); };
		Debug.logged += log;
		disable.Invoke();
		Debug.logged -= log;
		Assert.False(behaviour.enabled);
		// Null logs nothing; three errors are logged in index order, and the behaviour at index 3
		// is still disabled.
		Assert.Equal(3, errors.Count);
		Assert.Contains("index 1 ", errors[0]);
		Assert.Contains("at index 2!", errors[1]);
		Assert.Contains("index 3 ", errors[2]);

		// Validation removes only the Transform; null and the empty variable stay, so the
		// behaviour moves to index 2.
		BootScene.Command(sw, "OnValidate");
		Assert.Equal(new Object[] { null, empty, behaviour }, sw.m_Objects.m_Value);
	}

	[Fact]
	public void J26_EnableDisableOnBooleans_AppliesTheResultOnEnableAndOnEachChange()
	{
		var open = BootScene.Variable<FyBooleanAsset, bool>("Open", false);
		var behaviour = new GameObject("Behaviour").AddComponent<FyInvokeOnKey>();
		var target = new GameObject("Target");
		var go = new GameObject("Switch");
		go.SetActive(false);
		var sw = go.AddComponent<FyEnableDisableOnBooleans>();
		sw.m_Booleans.m_Conditions = new[] { new Cond { m_BooleanAsset = open, m_CompareTo = true } };
		sw.m_GameObjects.m_Value = new Object[] { target };
		// m_UseValue makes the field read its own list instead of an asset.
		sw.m_Components.m_UseValue = true;
		sw.m_Components.m_Value = new Object[] { behaviour };
		go.SetActive(true);

		// Open is false, so enabling applied false at once.
		Assert.False(behaviour.enabled);
		Assert.False(target.activeSelf);
		open.SetValue(true);
		Assert.True(behaviour.enabled);
		Assert.True(target.activeSelf);
		// Disabled, the switch leaves the target as it was.
		go.SetActive(false);
		open.SetValue(false);
		Assert.True(target.activeSelf);
	}

	[Fact]
	public void J26_ToggleRendererOnBooleans_SetsEveryRendererUnderTheParents()
	{
		var visible = BootScene.Variable<FyBooleanAsset, bool>("Visible", true);
		var parent = new GameObject("Parent");
		var child = new GameObject("Child");
		child.transform.SetParent(parent.transform);
		child.SetActive(false);
		Renderer own = parent.AddComponent<MeshRenderer>(), inactiveChild = child.AddComponent<MeshRenderer>();
		var go = new GameObject("Switch");
		go.SetActive(false);
		var sw = go.AddComponent<FyToggleRendererOnBooleans>();
		// The condition is true when Visible is false.
		sw.m_Booleans.m_Conditions = new[] { new Cond { m_BooleanAsset = visible, m_CompareTo = false } };
		sw.m_RendererParents.m_Value = new Object[] { parent };
		go.SetActive(true);

		// Visible is true, so the result is false and every renderer under the parent is disabled,
		// the inactive child's included.
		Assert.False(own.enabled);
		Assert.False(inactiveChild.enabled);
		visible.SetValue(false);
		Assert.True(own.enabled);
		Assert.True(inactiveChild.enabled);
	}
}
