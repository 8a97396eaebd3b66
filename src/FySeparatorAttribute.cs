/*
 * Field-only marker carrying separator text. The text is empty when none is given and otherwise
 * stored exactly as passed.
 */
using System;
using UnityEngine;

[AttributeUsage(AttributeTargets.Field)]
public class FySeparatorAttribute : PropertyAttribute
{
	#region Variables
	public readonly string	m_Text;
	#endregion

	#region Constructors
	public FySeparatorAttribute()
	{
		m_Text = string.Empty;
	}

	public FySeparatorAttribute(string sText)
	{
		m_Text = sText;
	}
	#endregion
}
