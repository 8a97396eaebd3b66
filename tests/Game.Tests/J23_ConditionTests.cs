/*
 * Tests FyCondition, whose entries form a boolean expression of COMPARE, AND, OR, NOT, OPEN and
 * CLOSE steps. Its private Entry and Property types are built by reflection and filled field by
 * field, as serialized data would be. Each condition gets a true and a false event asset whose
 * listeners append "true" or "false" to m_Fired, so each test checks which result fired and how
 * often, under ON_RESULT_CHANGED or ON_EACH_EVALUATION.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using Xunit;
using Cmp = FyCondition.Comparison;
using Op = FyCondition.Operation;
using Trigger = FyCondition.EventsTrigger;

public class J23_ConditionTests : GameTest
{
	/// <summary>
	/// Entry is a non-public nested type, so it is looked up by name.
	/// </summary>
	static readonly Type EntryType = typeof(FyCondition).GetNestedType("Entry", BindingFlags.NonPublic);
	readonly List<string> m_Fired = new List<string>();

	/// <summary>
	/// Builds the operand of a comparison: a bool goes into m_Boolean, any other value into
	/// m_Integer, and null keeps the defaults.
	/// </summary>
	static object Operand(object value)
	{
		object p = Activator.CreateInstance(typeof(FyCondition).GetNestedType("Property", BindingFlags.NonPublic));
		if (value != null) BootScene.Set(p, value is bool ? "m_Boolean" : "m_Integer", value);
		return p;
	}

	/// <summary>An entry as the inspector saves it; a COMPARE queries the variable asset's Get().</summary>
	static object Entry(Op op, ScriptableObject variable = null, Type returns = null, Cmp cmp = Cmp.EQUAL, object min = null, object max = null)
	{
		object e = Activator.CreateInstance(EntryType);
		BootScene.Set(e, "m_eOperation", op);
		BootScene.Set(e, "m_eComparison", cmp);
		BootScene.Set(e, "m_hCompareMinimum", Operand(min));
		BootScene.Set(e, "m_hCompareMaximum", Operand(max));
		var method = (FyMethod)BootScene.Get(e, "m_hMethod");
		method.m_hObject = variable;
		// Operator entries pass no return type and get void; a COMPARE passes the type of the
		// variable's value.
		BootScene.Set(method, "m_sType", (returns ?? typeof(void)).AssemblyQualifiedName);
		BootScene.Set(method, "m_sName", "Get");
		return e;
	}

	/// <summary>
	/// True when the asset's value equals true.
	/// </summary>
	static object Is(FyBooleanAsset b) { return Entry(Op.COMPARE, b, typeof(bool), Cmp.EQUAL, true); }
	static object E(Op op) { return Entry(op); }

	static FyBooleanAsset Bool(bool value) { var b = Asset<FyBooleanAsset>(); b.Set(value); return b; }

	FyCondition Condition(Trigger trigger, params object[] entries)
	{
		var go = new GameObject("Condition");
		go.SetActive(false);
		var condition = go.AddComponent<FyCondition>();
		// The field holds an Entry array, so a typed array is created and filled instead of
		// assigning the object array.
		Array array = Array.CreateInstance(EntryType, entries.Length);
		for (int i = 0; i < entries.Length; i++) array.SetValue(entries[i], i);
		BootScene.Set(condition, "m_Entries", array);
		BootScene.Set(condition, "m_EventsTrigger", trigger);
		// Each result gets its own event asset, whose listener records that result's name.
		foreach (string result in new[] { "true", "false" })
		{
			var asset = Asset<FyEventAsset>(result);
			asset.Register(new BootScene.Listener(() => m_Fired.Add(result)));
			BootScene.Set(condition, result == "true" ? "m_OnTrue" : "m_OnFalse", new FyEvent { m_Asset = asset });
		}
		go.SetActive(true);
		return condition;
	}

	[Fact]
	public void J23_Condition_InvokedOnEvent_FiresWhenItsResultChanges()
	{
		var count = Asset<FyIntegerAsset>();
		count.Set(3);
		FyBooleanAsset open = Bool(false), locked = Bool(true);
		// Count within [2, 4] AND (Open OR NOT Locked)
		var condition = Condition(Trigger.ON_RESULT_CHANGED, Entry(Op.COMPARE, count, typeof(int), Cmp.WITHIN_RANGE, 2, 4),
			E(Op.AND), E(Op.OPEN), Is(open), E(Op.OR), E(Op.NOT), Is(locked), E(Op.CLOSE));
		var evaluate = Asset<FyEventAsset>("Evaluate");
		var invoker = new GameObject("Invoker");
		invoker.SetActive(false);
		var onEvent = invoker.AddComponent<FyInvokeOnEvent>();
		onEvent.m_Events.m_Value = new UnityEngine.Object[] { evaluate };
		onEvent.m_InvokeObjects.m_Value = new UnityEngine.Object[] { condition };
		invoker.SetActive(true);

		// Count 3 is within [2, 4], but Open false OR NOT Locked true is false, so the result is
		// false and nothing fires.
		evaluate.Invoke();
		Assert.Empty(m_Fired);
		// Open false OR NOT false is true, so the whole result turns true and fires once; the
		// repeated evaluation fires nothing.
		locked.Set(false);
		evaluate.Invoke();
		evaluate.Invoke();
		// 5 is outside [2, 4], so the result turns false and fires "false".
		count.Set(5);
		evaluate.Invoke();
		Assert.Equal(new[] { "true", "false" }, m_Fired);
	}

	[Fact]
	public void J23_Expression_ReadsLeftToRightWithoutPrecedence_FiringOnEachEvaluation()
	{
		// (A OR B) AND C, where the usual precedence would read A OR (B AND C).
		var condition = Condition(Trigger.ON_EACH_EVALUATION, Is(Bool(true)), E(Op.OR), Is(Bool(false)), E(Op.AND), Is(Bool(false)));
		// true OR false gives true, then AND false gives false; each evaluation fires "false" even
		// though the result repeats.
		condition.Evaluate();
		condition.Evaluate();
		Assert.Equal(new[] { "false", "false" }, m_Fired);
	}

	[Fact]
	public void J23_Not_AtTheStart_NegatesTheOperandOrGroup()
	{
		FyBooleanAsset a = Bool(true), b = Bool(false);
		// NOT true is false; NOT (true AND false) is true.
		Assert.False(Condition(Trigger.ON_RESULT_CHANGED, E(Op.NOT), Is(a)).EvaluateWithResult());
		Assert.True(Condition(Trigger.ON_RESULT_CHANGED, E(Op.NOT), E(Op.OPEN), Is(a), E(Op.AND), Is(b), E(Op.CLOSE)).EvaluateWithResult());
	}

	[Fact]
	public void J23_EmptyEntryList_EvaluatesFalse()
	{
		var condition = Condition(Trigger.ON_EACH_EVALUATION);
		// With no entries the result is false, and ON_EACH_EVALUATION fires "false" once.
		Assert.False(condition.EvaluateWithResult());
		Assert.Equal(new[] { "false" }, m_Fired);
	}
}
