/*
 * Evaluates a serialized list of entries as a boolean expression and fires one of two events with
 * the outcome. Awake binds each COMPARE entry to two delegates: a query that reads its method's
 * return value into a shared scratch Property, and a compare that tests that value against the
 * entry's minimum, and also its maximum for ranges. EvaluateWithResult walks the entries left to
 * right, pushing results, operators and group markers onto one stack. EvaluateStack folds that
 * stack after each comparison and each CLOSE. The top of the stack becomes the result, and
 * comparing it with the stored m_Result decides whether OnTrue or OnFalse fires.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class FyCondition : FyMath, IFyInvoke, IFyEditorHierarchyMessage
{
	/// <summary>
	/// AND, OR and NOT are written as their own entries: AND and OR go between two operands and NOT
	/// goes before one. OPEN and CLOSE bracket a sub-expression.
	/// </summary>
	public enum Operation
	{
		COMPARE,
		AND,
		OR,
		NOT,
		OPEN,
		CLOSE
	}

	/// <summary>
	/// Kinds of stack item: TRUE and FALSE are reduced values, AND, OR and NOT are operators still
	/// waiting for an operand, and STOP marks an OPEN that no CLOSE has matched yet.
	/// </summary>
	private enum EvaluationState
	{
		TRUE,
		FALSE,
		AND,
		OR,
		NOT,
		STOP
	}

	/// <summary>
	/// ON_RESULT_CHANGED fires an event only when the new result differs from m_Result, while
	/// ON_EACH_EVALUATION fires one on every evaluation.
	/// </summary>
	public enum EventsTrigger
	{
		ON_RESULT_CHANGED,
		ON_EACH_EVALUATION
	}

	public enum Comparison
	{
		EQUAL,
		NOT_EQUAL,
		MORE_THAN,
		MORE_OR_EQUAL,
		LESS_THAN,
		LESS_OR_EQUAL,
		/// <summary>
		/// The two range comparisons include both ends: with minimum 2 and maximum 5, the values 2
		/// through 5 are within range and 1 or 6 are outside it.
		/// </summary>
		WITHIN_RANGE,
		OUTSIDE_RANGE
	}

	public enum Evaluation
	{
		MANUAL,
		INTERVAL,
		CONTINUOUS,
		ON_ENABLE
	}

	/// <summary>
	/// Holds one slot per supported value type. Only the slot that matches an entry's query is
	/// written and read, so the other slots can hold stale values.
	/// </summary>
	[Serializable]
	private class Property
	{
		public bool m_Boolean;

		public int m_Integer;

		public float m_Float;

		public string m_String = string.Empty;

		public UnityEngine.Object m_Object;

		public string m_sTypeName = string.Empty;

		/// <summary>
		/// Unity does not serialize System.Type, so this field is excluded from serialization and
		/// starts as typeof(void).
		/// </summary>
		[NonSerialized]
		public Type m_hType = typeof(void);
	}

	[Serializable]
	private class Entry
	{
		public Operation m_eOperation;

		public FyMethod m_hMethod = new FyMethod(typeof(bool), typeof(int), typeof(float), typeof(string), typeof(GameObject), typeof(Component), typeof(ScriptableObject));

		public Comparison m_eComparison;

		/// <summary>
		/// Every single-value comparison tests against this value; only the range comparisons also
		/// read m_hCompareMaximum.
		/// </summary>
		public Property m_hCompareMinimum;

		public Property m_hCompareMaximum;

		/// <summary>
		/// Both delegates are set in Awake from the method's return type and m_eComparison and are
		/// not serialized. They stay null on entries that are not COMPARE, and changing either
		/// input after Awake has no effect until InitializeEntryDelegates runs again for that
		/// entry.
		/// </summary>
		[NonSerialized]
		public PropertyQuery m_hEvaluationQuery;

		[NonSerialized]
		public PropertyCompare m_hEvaluationCompare;
	}

	private delegate void PropertyQuery(Property hProperty, Entry hEntry);

	private delegate bool PropertyCompare(Property hProperty, Property hMin, Property hMax);

	[SerializeField]
	private EventsTrigger m_EventsTrigger;

	/// <summary>
	/// Also serialized, so under ON_RESULT_CHANGED the first evaluation fires an event only if its
	/// result differs from the value set in the inspector.
	/// </summary>
	[FyToggle("True", "False")]
	[SerializeField]
	private bool m_Result;

	[SerializeField]
	private FyEvent m_OnTrue;

	[SerializeField]
	private FyEvent m_OnFalse;

	[SerializeField]
	private Entry[] m_Entries;

	/// <summary>
	/// Scratch stack reused by every evaluation and cleared at its start; 32 is only its initial
	/// capacity.
	/// </summary>
	private Stack<EvaluationState> m_EvaluationStack = new Stack<EvaluationState>(32);

	/// <summary>
	/// Each COMPARE writes its queried value here and its compare delegate reads it straight away,
	/// so this one instance serves every entry.
	/// </summary>
	private Property m_EvaluationValue = new Property();

	/// <summary>
	/// The result is discarded, but the events still fire as in EvaluateWithResult.
	/// </summary>
	public void Evaluate()
	{
		EvaluateWithResult();
	}

	/// <summary>
	/// Entries are read strictly left to right with no operator precedence: in A OR B AND C, A OR B
	/// is reduced as soon as B is pushed, so the whole expression yields (A OR B) AND C.
	/// </summary>
	public bool EvaluateWithResult()
	{
		m_EvaluationStack.Clear();
		foreach (Entry entry in m_Entries)
		{
			switch (entry.m_eOperation)
			{
			case Operation.COMPARE:
				// The query must fill the matching slot of m_EvaluationValue before the compare
				// delegate reads it, so these two calls must stay in this order.
				entry.m_hEvaluationQuery(m_EvaluationValue, entry);
				m_EvaluationStack.Push(entry.m_hEvaluationCompare(m_EvaluationValue, entry.m_hCompareMinimum, entry.m_hCompareMaximum) ? EvaluationState.TRUE : EvaluationState.FALSE);
				// Folding right after each operand resolves a pending NOT, AND or OR as soon as
				// its right-hand side exists, for example [TRUE, AND, FALSE] becomes [FALSE].
				EvaluateStack();
				break;
			case Operation.CLOSE:
				// Drops the STOP beneath the group's single reduced value, so that value can
				// combine with any operator waiting outside the group.
				EvaluateStack(bClearPreviousStop: true);
				break;
			case Operation.AND:
				m_EvaluationStack.Push(EvaluationState.AND);
				break;
			case Operation.OR:
				m_EvaluationStack.Push(EvaluationState.OR);
				break;
			case Operation.NOT:
				m_EvaluationStack.Push(EvaluationState.NOT);
				break;
			case Operation.OPEN:
				// STOP walls off the stack below it, so values inside the group do not combine
				// with operators outside it until CLOSE removes the marker.
				m_EvaluationStack.Push(EvaluationState.STOP);
				break;
			}
		}
		// A final reduction in case the last entry left an operator pending; an empty entry list
		// leaves nothing here to pop and evaluates as false.
		EvaluateStack();
		// Only the top item counts. Anything left beneath it, such as an unmatched STOP at the
		// bottom, is ignored here and cleared at the next evaluation.
		bool bResult = m_EvaluationStack.Count > 0 && m_EvaluationStack.Pop() == EvaluationState.TRUE;
		// m_Result still holds the previous outcome at this point, because it is updated only
		// after the events.
		if (m_EventsTrigger == EventsTrigger.ON_EACH_EVALUATION || bResult != m_Result)
		{
			// Exactly one of the two events fires for each evaluation that passes the trigger
			// check.
			if (bResult)
			{
				m_OnTrue.Invoke(this);
			}
			else if (!bResult)
			{
				m_OnFalse.Invoke(this);
			}
		}
		m_Result = bResult;
		return bResult;
	}

	private void Awake()
	{
		// Only COMPARE entries have a method to bind. Operator entries keep null delegates, which
		// EvaluateWithResult never calls for them.
		foreach (Entry entry in m_Entries)
		{
			if (entry.m_eOperation == Operation.COMPARE)
			{
				entry.m_hMethod.Initialize();
				InitializeEntryDelegates(entry);
			}
		}
	}

	void IFyInvoke.OnInvoke(Component hFrom)
	{
		Evaluate();
	}

	FyEditor.HierarchyState IFyEditorHierarchyMessage.GetHierarchyState(ref string sMessage)
	{
		// A null list and a zero-length list both count as empty; otherwise EMPTY is returned and
		// sMessage is left unchanged.
		if (m_Entries == null || m_Entries.Length == 0)
		{
			sMessage = "entry list is empty";
			return FyEditor.HierarchyState.WARNING;
		}
		return FyEditor.HierarchyState.EMPTY;
	}

	/// <summary>
	/// Each query invokes the entry's method through the matching typed call and stores the result
	/// in the one slot that its compare delegates read.
	/// </summary>
	private void QueryBooleanMethod(Property hProperty, Entry hEntry)
	{
		hProperty.m_Boolean = hEntry.m_hMethod.InvokeBoolean();
	}

	private void QueryIntegerMethod(Property hProperty, Entry hEntry)
	{
		hProperty.m_Integer = hEntry.m_hMethod.InvokeInteger();
	}

	private void QueryFloatMethod(Property hProperty, Entry hEntry)
	{
		hProperty.m_Float = hEntry.m_hMethod.InvokeFloat();
	}

	private void QueryStringMethod(Property hProperty, Entry hEntry)
	{
		hProperty.m_String = hEntry.m_hMethod.InvokeString();
	}

	private void QueryObjectMethod(Property hProperty, Entry hEntry)
	{
		hProperty.m_Object = hEntry.m_hMethod.InvokeObject();
	}

	/// <summary>
	/// The boolean and object comparisons support only EQUAL and NOT_EQUAL and test against the
	/// minimum's slot; hMax is unused.
	/// </summary>
	private bool CompareBooleanEqual(Property hProperty, Property hMin, Property hMax)
	{
		return hProperty.m_Boolean == hMin.m_Boolean;
	}

	private bool CompareBooleanNotEqual(Property hProperty, Property hMin, Property hMax)
	{
		return hProperty.m_Boolean != hMin.m_Boolean;
	}

	private bool CompareIntegerEqual(Property hProperty, Property hMin, Property hMax)
	{
		return hProperty.m_Integer == hMin.m_Integer;
	}

	private bool CompareIntegerNotEqual(Property hProperty, Property hMin, Property hMax)
	{
		return hProperty.m_Integer != hMin.m_Integer;
	}

	private bool CompareIntegerMoreThan(Property hProperty, Property hMin, Property hMax)
	{
		return hProperty.m_Integer > hMin.m_Integer;
	}

	private bool CompareIntegerMoreOrEqual(Property hProperty, Property hMin, Property hMax)
	{
		return hProperty.m_Integer >= hMin.m_Integer;
	}

	private bool CompareIntegerLessThan(Property hProperty, Property hMin, Property hMax)
	{
		return hProperty.m_Integer < hMin.m_Integer;
	}

	private bool CompareIntegerLessOrEqual(Property hProperty, Property hMin, Property hMax)
	{
		return hProperty.m_Integer <= hMin.m_Integer;
	}

	/// <summary>
	/// Uses hMin as the lower bound and hMax as the upper. If hMin is greater than hMax, no value
	/// is within range, and the outside-range check then holds for every value.
	/// </summary>
	private bool CompareIntegerWithinRange(Property hProperty, Property hMin, Property hMax)
	{
		return hProperty.m_Integer >= hMin.m_Integer && hProperty.m_Integer <= hMax.m_Integer;
	}

	private bool CompareIntegerOutsideRange(Property hProperty, Property hMin, Property hMax)
	{
		return hProperty.m_Integer < hMin.m_Integer || hProperty.m_Integer > hMax.m_Integer;
	}

	/// <summary>
	/// Exact float equality with no tolerance, so values that differ only by rounding compare
	/// unequal.
	/// </summary>
	private bool CompareFloatEqual(Property hProperty, Property hMin, Property hMax)
	{
		return hProperty.m_Float == hMin.m_Float;
	}

	private bool CompareFloatNotEqual(Property hProperty, Property hMin, Property hMax)
	{
		return hProperty.m_Float != hMin.m_Float;
	}

	private bool CompareFloatMoreThan(Property hProperty, Property hMin, Property hMax)
	{
		return hProperty.m_Float > hMin.m_Float;
	}

	private bool CompareFloatMoreOrEqual(Property hProperty, Property hMin, Property hMax)
	{
		return hProperty.m_Float >= hMin.m_Float;
	}

	private bool CompareFloatLessThan(Property hProperty, Property hMin, Property hMax)
	{
		return hProperty.m_Float < hMin.m_Float;
	}

	private bool CompareFloatLessOrEqual(Property hProperty, Property hMin, Property hMax)
	{
		return hProperty.m_Float <= hMin.m_Float;
	}

	private bool CompareFloatWithinRange(Property hProperty, Property hMin, Property hMax)
	{
		return hProperty.m_Float >= hMin.m_Float && hProperty.m_Float <= hMax.m_Float;
	}

	private bool CompareFloatOutsideRange(Property hProperty, Property hMin, Property hMax)
	{
		return hProperty.m_Float < hMin.m_Float || hProperty.m_Float > hMax.m_Float;
	}

	/// <summary>
	/// string.Compare without options compares by the current culture; a null string sorts before
	/// any non-null string and equals another null.
	/// </summary>
	private bool CompareStringEqual(Property hProperty, Property hMin, Property hMax)
	{
		return 0 == string.Compare(hProperty.m_String, hMin.m_String);
	}

	private bool CompareStringNotEqual(Property hProperty, Property hMin, Property hMax)
	{
		return 0 != string.Compare(hProperty.m_String, hMin.m_String);
	}

	private bool CompareStringMoreThan(Property hProperty, Property hMin, Property hMax)
	{
		return string.Compare(hProperty.m_String, hMin.m_String) > 0;
	}

	private bool CompareStringMoreOrEqual(Property hProperty, Property hMin, Property hMax)
	{
		return string.Compare(hProperty.m_String, hMin.m_String) >= 0;
	}

	private bool CompareStringLessThan(Property hProperty, Property hMin, Property hMax)
	{
		return string.Compare(hProperty.m_String, hMin.m_String) < 0;
	}

	private bool CompareStringLessOrEqual(Property hProperty, Property hMin, Property hMax)
	{
		return string.Compare(hProperty.m_String, hMin.m_String) <= 0;
	}

	/// <summary>
	/// Includes both bounds: with bounds "b" and "d", both "c" and "d" are within range, but "da"
	/// sorts after "d" and falls outside.
	/// </summary>
	private bool CompareStringWithinRange(Property hProperty, Property hMin, Property hMax)
	{
		return string.Compare(hProperty.m_String, hMin.m_String) >= 0 && string.Compare(hProperty.m_String, hMax.m_String) <= 0;
	}

	private bool CompareStringOutsideRange(Property hProperty, Property hMin, Property hMax)
	{
		return string.Compare(hProperty.m_String, hMin.m_String) < 0 || string.Compare(hProperty.m_String, hMax.m_String) > 0;
	}

	/// <summary>
	/// Uses UnityEngine.Object equality, so a destroyed object compares equal to null.
	/// </summary>
	private bool CompareObjectEqual(Property hProperty, Property hMin, Property hMax)
	{
		return hProperty.m_Object == hMin.m_Object;
	}

	private bool CompareObjectNotEqual(Property hProperty, Property hMin, Property hMax)
	{
		return hProperty.m_Object != hMin.m_Object;
	}

	/// <summary>
	/// Picks the delegate pair by return type first and comparison second. Int, float and string
	/// accept all eight comparisons, while bool, enums and every other type accept only EQUAL and
	/// NOT_EQUAL. A combination outside these assigns nothing.
	/// </summary>
	private void InitializeEntryDelegates(Entry hEntry)
	{
		Comparison eComparison = hEntry.m_eComparison;
		Type returnType = hEntry.m_hMethod.GetReturnType();
		if (returnType == typeof(bool) && eComparison == Comparison.EQUAL)
		{
			hEntry.m_hEvaluationQuery = QueryBooleanMethod;
			hEntry.m_hEvaluationCompare = CompareBooleanEqual;
		}
		else if (returnType == typeof(bool) && eComparison == Comparison.NOT_EQUAL)
		{
			hEntry.m_hEvaluationQuery = QueryBooleanMethod;
			hEntry.m_hEvaluationCompare = CompareBooleanNotEqual;
		}
		else if (returnType == typeof(int) && eComparison == Comparison.EQUAL)
		{
			hEntry.m_hEvaluationQuery = QueryIntegerMethod;
			hEntry.m_hEvaluationCompare = CompareIntegerEqual;
		}
		else if (returnType == typeof(int) && eComparison == Comparison.NOT_EQUAL)
		{
			hEntry.m_hEvaluationQuery = QueryIntegerMethod;
			hEntry.m_hEvaluationCompare = CompareIntegerNotEqual;
		}
		else if (returnType == typeof(int) && eComparison == Comparison.MORE_THAN)
		{
			hEntry.m_hEvaluationQuery = QueryIntegerMethod;
			hEntry.m_hEvaluationCompare = CompareIntegerMoreThan;
		}
		else if (returnType == typeof(int) && eComparison == Comparison.MORE_OR_EQUAL)
		{
			hEntry.m_hEvaluationQuery = QueryIntegerMethod;
			hEntry.m_hEvaluationCompare = CompareIntegerMoreOrEqual;
		}
		else if (returnType == typeof(int) && eComparison == Comparison.LESS_THAN)
		{
			hEntry.m_hEvaluationQuery = QueryIntegerMethod;
			hEntry.m_hEvaluationCompare = CompareIntegerLessThan;
		}
		else if (returnType == typeof(int) && eComparison == Comparison.LESS_OR_EQUAL)
		{
			hEntry.m_hEvaluationQuery = QueryIntegerMethod;
			hEntry.m_hEvaluationCompare = CompareIntegerLessOrEqual;
		}
		else if (returnType == typeof(int) && eComparison == Comparison.WITHIN_RANGE)
		{
			hEntry.m_hEvaluationQuery = QueryIntegerMethod;
			hEntry.m_hEvaluationCompare = CompareIntegerWithinRange;
		}
		else if (returnType == typeof(int) && eComparison == Comparison.OUTSIDE_RANGE)
		{
			hEntry.m_hEvaluationQuery = QueryIntegerMethod;
			hEntry.m_hEvaluationCompare = CompareIntegerOutsideRange;
		}
		else if (returnType == typeof(float) && eComparison == Comparison.EQUAL)
		{
			hEntry.m_hEvaluationQuery = QueryFloatMethod;
			hEntry.m_hEvaluationCompare = CompareFloatEqual;
		}
		else if (returnType == typeof(float) && eComparison == Comparison.NOT_EQUAL)
		{
			hEntry.m_hEvaluationQuery = QueryFloatMethod;
			hEntry.m_hEvaluationCompare = CompareFloatNotEqual;
		}
		else if (returnType == typeof(float) && eComparison == Comparison.MORE_THAN)
		{
			hEntry.m_hEvaluationQuery = QueryFloatMethod;
			hEntry.m_hEvaluationCompare = CompareFloatMoreThan;
		}
		else if (returnType == typeof(float) && eComparison == Comparison.MORE_OR_EQUAL)
		{
			hEntry.m_hEvaluationQuery = QueryFloatMethod;
			hEntry.m_hEvaluationCompare = CompareFloatMoreOrEqual;
		}
		else if (returnType == typeof(float) && eComparison == Comparison.LESS_THAN)
		{
			hEntry.m_hEvaluationQuery = QueryFloatMethod;
			hEntry.m_hEvaluationCompare = CompareFloatLessThan;
		}
		else if (returnType == typeof(float) && eComparison == Comparison.LESS_OR_EQUAL)
		{
			hEntry.m_hEvaluationQuery = QueryFloatMethod;
			hEntry.m_hEvaluationCompare = CompareFloatLessOrEqual;
		}
		else if (returnType == typeof(float) && eComparison == Comparison.WITHIN_RANGE)
		{
			hEntry.m_hEvaluationQuery = QueryFloatMethod;
			hEntry.m_hEvaluationCompare = CompareFloatWithinRange;
		}
		else if (returnType == typeof(float) && eComparison == Comparison.OUTSIDE_RANGE)
		{
			hEntry.m_hEvaluationQuery = QueryFloatMethod;
			hEntry.m_hEvaluationCompare = CompareFloatOutsideRange;
		}
		else if (returnType == typeof(string) && eComparison == Comparison.EQUAL)
		{
			hEntry.m_hEvaluationQuery = QueryStringMethod;
			hEntry.m_hEvaluationCompare = CompareStringEqual;
		}
		else if (returnType == typeof(string) && eComparison == Comparison.NOT_EQUAL)
		{
			hEntry.m_hEvaluationQuery = QueryStringMethod;
			hEntry.m_hEvaluationCompare = CompareStringNotEqual;
		}
		else if (returnType == typeof(string) && eComparison == Comparison.MORE_THAN)
		{
			hEntry.m_hEvaluationQuery = QueryStringMethod;
			hEntry.m_hEvaluationCompare = CompareStringMoreThan;
		}
		else if (returnType == typeof(string) && eComparison == Comparison.MORE_OR_EQUAL)
		{
			hEntry.m_hEvaluationQuery = QueryStringMethod;
			hEntry.m_hEvaluationCompare = CompareStringMoreOrEqual;
		}
		else if (returnType == typeof(string) && eComparison == Comparison.LESS_THAN)
		{
			hEntry.m_hEvaluationQuery = QueryStringMethod;
			hEntry.m_hEvaluationCompare = CompareStringLessThan;
		}
		else if (returnType == typeof(string) && eComparison == Comparison.LESS_OR_EQUAL)
		{
			hEntry.m_hEvaluationQuery = QueryStringMethod;
			hEntry.m_hEvaluationCompare = CompareStringLessOrEqual;
		}
		else if (returnType == typeof(string) && eComparison == Comparison.WITHIN_RANGE)
		{
			hEntry.m_hEvaluationQuery = QueryStringMethod;
			hEntry.m_hEvaluationCompare = CompareStringWithinRange;
		}
		else if (returnType == typeof(string) && eComparison == Comparison.OUTSIDE_RANGE)
		{
			hEntry.m_hEvaluationQuery = QueryStringMethod;
			hEntry.m_hEvaluationCompare = CompareStringOutsideRange;
		}
		else if (returnType.IsEnum && eComparison == Comparison.EQUAL)
		{
			// Enum results go through the integer query, so they are tested against the minimum's
			// m_Integer rather than against a typed enum value.
			hEntry.m_hEvaluationQuery = QueryIntegerMethod;
			hEntry.m_hEvaluationCompare = CompareIntegerEqual;
		}
		else if (returnType.IsEnum && eComparison == Comparison.NOT_EQUAL)
		{
			hEntry.m_hEvaluationQuery = QueryIntegerMethod;
			hEntry.m_hEvaluationCompare = CompareIntegerNotEqual;
		}
		else if (eComparison == Comparison.EQUAL)
		{
			// Every remaining return type falls through to a reference comparison on the object
			// slot.
			hEntry.m_hEvaluationQuery = QueryObjectMethod;
			hEntry.m_hEvaluationCompare = CompareObjectEqual;
		}
		else if (eComparison == Comparison.NOT_EQUAL)
		{
			hEntry.m_hEvaluationQuery = QueryObjectMethod;
			hEntry.m_hEvaluationCompare = CompareObjectNotEqual;
		}
	}

	/// <summary>
	/// Reduces the top of the stack. Apart from a NOT, which needs only its operand, nothing happens
	/// below three items, so a single operand pushed after an operator waits until a later entry
	/// completes it.
	/// </summary>
	private void EvaluateStack(bool bClearPreviousStop = false)
	{
		// With fewer than two items nothing can be reduced, so a lone value or operator is left
		// for later entries.
		if (m_EvaluationStack.Count >= 2)
		{
			EvaluationState eOperand = m_EvaluationStack.Pop();
			EvaluationState eBelow = m_EvaluationStack.Pop();
			// NOT consumes only its operand. The recursion then lets the negated value complete an
			// operator below it, so [A, AND, NOT, B] becomes [A, AND, !B] and then [A AND !B].
			if (eBelow == EvaluationState.NOT)
			{
				m_EvaluationStack.Push((eOperand == EvaluationState.TRUE) ? EvaluationState.FALSE : EvaluationState.TRUE);
				EvaluateStack(bClearPreviousStop);
			}
			else if (m_EvaluationStack.Count == 0)
			{
				// With only these two items on the stack nothing can combine, so both go back, as
				// with [TRUE, OR] waiting for its right-hand side. A STOP at the very bottom is
				// kept this way too, even on CLOSE.
				m_EvaluationStack.Push(eBelow);
				m_EvaluationStack.Push(eOperand);
			}
			else if (eBelow == EvaluationState.STOP)
			{
				// On ordinary folds the STOP is restored. On CLOSE it is dropped and the freed
				// value is folded again with the operator outside the group, so [A, AND, STOP, X]
				// becomes [A AND X].
				if (!bClearPreviousStop)
				{
					m_EvaluationStack.Push(eBelow);
				}
				m_EvaluationStack.Push(eOperand);
				if (bClearPreviousStop)
				{
					EvaluateStack();
				}
			}
			else if (eBelow == EvaluationState.AND)
			{
				// eOperand is the right-hand side and eLeft the left-hand side; the three items
				// become one.
				EvaluationState eLeft = m_EvaluationStack.Pop();
				m_EvaluationStack.Push((eOperand == EvaluationState.TRUE && eLeft == EvaluationState.TRUE) ? EvaluationState.TRUE : EvaluationState.FALSE);
			}
			else if (eBelow == EvaluationState.OR)
			{
				EvaluationState eLeft = m_EvaluationStack.Pop();
				m_EvaluationStack.Push((eOperand == EvaluationState.TRUE || eLeft == EvaluationState.TRUE) ? EvaluationState.TRUE : EvaluationState.FALSE);
			}
			else
			{
				// Reached when one value lies directly beneath another with more items below them,
				// for example the entries OPEN, A, B with no operator between A and B.
				Debug.LogError("Evaluation stack of condition contains unexpected result: " + FyTypes.GetPath(this));
			}
		}
	}
}
