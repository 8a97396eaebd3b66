/*
 * Carries no data and only marks a field. Without AttributeUsage it may be placed on any target.
 */
using UnityEngine;

public class FyFlagsAttribute : PropertyAttribute
{
	public FyFlagsAttribute()
	{
	}
}
