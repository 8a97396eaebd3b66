/*
 * Tags a field with a method name, kept exactly as given for whatever property drawer reads this
 * attribute.
 */
using System;
using UnityEngine;

[AttributeUsage(AttributeTargets.Field)]
public class FyExecuteAttribute : PropertyAttribute
{
	#region Variables
	public readonly string	m_MethodToRun;
	#endregion

	#region Constructors
	public FyExecuteAttribute(string sMethodToRun)
	{
		m_MethodToRun = sMethodToRun;
	}
	#endregion
}
