/*
 * Field-only attribute giving the labels for a boolean's on and off states. It defaults to
 * "Enabled" and "Disabled" when none are given.
 */
using System;
using UnityEngine;

[AttributeUsage(AttributeTargets.Field)]
public class FyToggleAttribute : PropertyAttribute
{
	#region Variables
	public readonly string	m_sOnText;
	public readonly string	m_sOffText;
	#endregion

	#region Constructors
	public FyToggleAttribute()
	{
		m_sOnText = "Enabled";
		m_sOffText = "Disabled";
	}

	public FyToggleAttribute(string sOnText, string sOffText)
	{
		m_sOnText = sOnText;
		m_sOffText = sOffText;
	}
	#endregion
}
