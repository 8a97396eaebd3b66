/*
 * Tests variable assets and the components that read them: integer and string variables changed by
 * calls wired on a UnityEvent, a reset driven by an event asset, when Set notifies its listeners,
 * clamping and wrapping of integer and float ranges, an AND of boolean conditions, and a component
 * field reading a destroyed object as null. Components are added to an inactive object and wired
 * before it is activated, so their Awake and OnEnable see the finished fields.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using Xunit;
using Cond = FyBooleanCombination.AssetConditionPair;

public class J22_VariableTests : GameTest
{
	[Fact]
	public void J22_Variables_ChangedByWiredCalls_NotifyInsideTheirRange_AndResetOnEvent()
	{
		var score = BootScene.Variable<FyIntegerAsset, int>("Score", 1);
		// Score starts at 1 in the inclusive range 0..3 with wrapping on, so the range holds four
		// values.
		score.m_MinMax = new Vector2Int(0, 3);
		score.m_Wrap = true;
		var title = BootScene.Variable<FyStringAsset, string>("Title", "Go");
		var changes = new List<string>();
		// Each change is recorded as "old>new".
		score.Register((n, o, by) => changes.Add(o + ">" + n));
		var clicked = new UnityEvent();        // a button's persistent calls, as the inspector wires them
		clicked.AddListener(() => score.Add(2));
		clicked.AddListener(() => title.Append("!"));
		// With m_UseValue set, invoking the FyEvent runs the UnityEvent held in m_Value, as the
		// asserts below show.
		var onClick = new FyEvent { m_UseValue = true, m_Value = clicked };

		// First invoke: 1 + 2 = 3, inside the range, recorded as "1>3".
		onClick.Invoke();
		onClick.Invoke();                      // 5 wraps into 0..3
		// Second invoke: 3 + 2 = 5, less the four-value span, gives 1; the title gained one "!"
		// per invoke.
		Assert.Equal(new[] { "1>3", "3>1" }, changes);
		Assert.Equal("Go!!", title.Get());

		var restart = Asset<FyEventAsset>("Restart");
		var go = new GameObject("Reset");
		go.SetActive(false);
		var reset = go.AddComponent<FyVariableReset>();
		reset.m_VariableAssets.m_Value = new Object[] { score, title };
		var onRestart = go.AddComponent<FyInvokeOnEvent>();
		onRestart.m_Events.m_Value = new Object[] { restart };
		onRestart.m_InvokeObjects.m_Value = new Object[] { reset };
		go.SetActive(true);
		// Score moves from 1 to 2 so the reset has a change to undo.
		score.Add(1);
		restart.Invoke();
		// The reset returns both variables to the values they were created with.
		Assert.Equal(1, score.Get());
		Assert.Equal("Go", title.Get());
	}

	[Fact]
	public void J22_Set_SameValueOrNullOverNullIsNoChange_NotifyFalseIsSilent_ChangerIsPassedOn()
	{
		var held = Asset<FyComponentAsset>("Held");
		var seen = new List<object[]>();
		held.Register((n, o, by) => seen.Add(new object[] { n, o, by }));
		var cup = new GameObject("Cup").transform;
		var hand = Asset<FyEventAsset>("Hand");

		// Setting null over null is no change and sends nothing.
		held.Set(null);
		held.Set(cup, true, hand);
		// Setting the held value again sends nothing.
		held.SetValue(cup);
		// With notify false the value changes to null silently, leaving one record: new cup, old
		// null, changer hand.
		held.Set(null, false);
		Assert.Null(held.Get());
		Assert.Single(seen);
		Assert.Equal(new object[] { cup, null, hand }, seen[0]);
	}

	[Fact]
	public void J22_IntegerAndFloat_ClampOrWrapOnlyInsideANonZeroRange()
	{
		var notch = Asset<FyIntegerAsset>();
		notch.m_MinMax = new Vector2Int(0, 10);
		// 0 + 15 clamps to 10, then 10 - 13 = -3 clamps to 0.
		notch.Add(15);
		Assert.Equal(10, notch.Get());
		notch.Subtract(13);
		Assert.Equal(0, notch.Get());
		notch.m_Wrap = true;
		notch.Subtract(1);                     // integer ranges include both ends
		// 0 - 1 = -1 wraps over the eleven values 0..10 to 10.
		Assert.Equal(10, notch.Get());

		var angle = Asset<FyFloatAsset>();
		angle.m_MinMax = new Vector2(0f, 360f);
		angle.m_Wrap = true;
		// 0 - 10 = -10 wraps to 350.
		angle.Subtract(10f);
		Assert.Equal(350f, angle.Get());
		// 350 + 370 = 720, which wraps to 0.
		angle.Add(370f);
		Assert.Equal(0f, angle.Get());         // float ranges leave the top out
		angle.m_Wrap = false;
		// Without wrapping, 0 - 5 = -5 clamps to 0.
		angle.Subtract(5f);
		Assert.Equal(0f, angle.Get());

		var free = Asset<FyIntegerAsset>();
		// With no range set nothing is bounded: 0 - 7 = -7, and integer division truncates -7 / 2
		// to -3.
		free.Subtract(7);
		free.Divide(2);
		Assert.Equal(-3, free.Get());
	}

	[Fact]
	public void J22_BooleanCombination_AndsEveryAssetEntry_SkipsEntriesWithoutOne()
	{
		var powered = BootScene.Variable<FyBooleanAsset, bool>("Powered", false);
		var jammed = BootScene.Variable<FyBooleanAsset, bool>("Jammed", true);
		var on = BootScene.Variable<FyBooleanAsset, bool>("On", true);
		var lamp = new GameObject("Lamp");
		var go = new GameObject("Switch");
		go.SetActive(false);
		var sw = go.AddComponent<FyEnableDisableOnBooleans>();
		// The middle entry has no asset and is skipped; the lamp needs Powered true and Jammed
		// false.
		sw.m_Booleans.m_Conditions = new[] { new Cond { m_BooleanAsset = powered, m_CompareTo = true }, new Cond(), new Cond { m_BooleanAsset = jammed, m_CompareTo = false } };
		sw.m_GameObjects.m_Value = new Object[] { lamp };
		go.SetActive(true);
		// Powered is false, so the combination is false.
		Assert.False(lamp.activeSelf);

		// Powered becomes false OR true = true, but Jammed is still true.
		powered.Or(on);
		Assert.False(lamp.activeSelf);
		// Jammed becomes false, so both entries match.
		jammed.Not();
		Assert.True(lamp.activeSelf);
		// Powered becomes true AND false = false.
		powered.And(jammed);
		Assert.False(lamp.activeSelf);
	}

	[Fact]
	public void J22_ObjectFields_ReadDestroyedObjectsAsNull()
	{
		var box = new GameObject("Box").AddComponent<BoxCollider>();
		var held = new FyComponent(typeof(BoxCollider)) { m_Asset = Asset<FyComponentAsset>() };
		held.Set(box);
		Assert.Same(box, held.Get<BoxCollider>());
		// Destroying the GameObject destroys the collider with it; the field then reads as null.
		Object.DestroyImmediate(box.gameObject);
		Assert.Null(held.Get<BoxCollider>());
	}
}
