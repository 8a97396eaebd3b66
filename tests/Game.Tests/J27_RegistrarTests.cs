/*
 * Tests registrar components that publish into assets. FyCollectionRegistrar adds its GameObject's
 * components of the collection's type while active and removes them when deactivated, notifying
 * the collection's listeners; a FyEnableDisableOnBooleans reads that collection as its component
 * list. FyComponentRegistrar and FyGameObjectRegistrar put a value into a variable while enabled
 * and, on disable, clear the variable only if it still holds their own value.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;
using Cond = FyBooleanCombination.AssetConditionPair;
using Mod = FyCollectionAsset.Modification;

public class J27_RegistrarTests : GameTest
{
	[Fact]
	public void J27_CollectionRegistrar_FillsTheAssetAFyCollectionReads()
	{
		var collection = Asset<FyCollectionAsset>();
		collection.m_TypeName = nameof(FyInvokeOnKey);
		var changes = new List<string>();
		// Each change is recorded as "name:modification"; a component's name is its GameObject's.
		collection.Register((c, m) => changes.Add(c.name + ":" + m));
		var member = new GameObject("Member");
		member.SetActive(false);
		member.AddComponent<FyInvokeOnKey>();
		// Two FyInvokeOnKey components give two entries.
		member.AddComponent<FyInvokeOnKey>();
		member.AddComponent<FyCollectionRegistrar>().m_Collection = collection;
		var renderers = Asset<FyCollectionAsset>();
		renderers.m_TypeName = "UnityEngine.Renderer";   // an engine type, named as the inspector names it
		var look = member.AddComponent<MeshRenderer>();
		member.AddComponent<FyCollectionRegistrar>().m_Collection = renderers;
		var open = BootScene.Variable<FyBooleanAsset, bool>("Open", false);
		var go = new GameObject("Switch");
		go.SetActive(false);
		var sw = go.AddComponent<FyEnableDisableOnBooleans>();
		sw.m_Booleans.m_Conditions = new[] { new Cond { m_BooleanAsset = open, m_CompareTo = true } };
		sw.m_Components.m_Asset = collection;   // a Behaviour collection reads an asset by default
		go.SetActive(true);

		member.SetActive(true);
		// Activation also registers the renderer in the second collection.
		Assert.True(renderers.Contains(look));
		open.SetValue(true);
		// Switched on and then off, both keys end disabled.
		open.SetValue(false);
		Assert.Equal(new[] { false, false }, System.Array.ConvertAll(member.GetComponents<FyInvokeOnKey>(), k => k.enabled));
		member.SetActive(false);
		// Deactivation empties the collection, and each removal is reported.
		Assert.Equal(0, sw.m_Components.Length);
		Assert.Equal(new[] { "Member:ADDED", "Member:ADDED", "Member:REMOVED", "Member:REMOVED" }, changes);

		member.SetActive(true);
		var late = new List<Mod>();
		// Registering with true replays the current entries as EXISTING, one per component.
		collection.Register((c, m) => late.Add(m), true);
		Assert.Equal(new[] { Mod.EXISTING, Mod.EXISTING }, late);
	}

	[Fact]
	public void J27_ComponentRegistrar_OnlyItsOwnComponentIsCleared()
	{
		var current = Asset<FyComponentAsset>("Current");
		var first = new GameObject("First").AddComponent<FyInvokeOnKey>();
		var second = new GameObject("Second").AddComponent<FyInvokeOnKey>();
		FyComponentRegistrar Registrar(Component c)
		{
			c.gameObject.SetActive(false);
			var r = c.gameObject.AddComponent<FyComponentRegistrar>();
			r.m_Variable = current;
			r.m_Component = c;
			c.gameObject.SetActive(true);
			return r;
		}
		var a = Registrar(first);
		var b = Registrar(second);
		// The later registrar overwrote the first.
		Assert.Same(second, current.Get());
		a.enabled = false;
		// The variable holds second, so disabling the first changes nothing.
		Assert.Same(second, current.Get());
		b.enabled = false;
		Assert.Null(current.Get());
	}

	[Fact]
	public void J27_GameObjectRegistrar_RegistersItsObjectOrItself_ClearsOnlyItsOwn()
	{
		var current = Asset<FyGameObjectAsset>("Current");
		FyGameObjectRegistrar Registrar(GameObject host, GameObject registered)
		{
			host.SetActive(false);
			var r = host.AddComponent<FyGameObjectRegistrar>();
			r.m_Variable = current;
			r.m_Object = registered;
			host.SetActive(true);
			return r;
		}
		var doorA = new GameObject("Door A");
		// With no object set, the registrar registers its own GameObject.
		var a = Registrar(doorA, null);
		Assert.Same(doorA, current.Get());
		var doorB = new GameObject("Door B");
		var b = Registrar(new GameObject("Switch"), doorB);
		Assert.Same(doorB, current.Get());
		a.enabled = false;
		Assert.Same(doorB, current.Get());
		b.enabled = false;
		Assert.Null(current.Get());
	}
}
