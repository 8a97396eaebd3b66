/*
 * Data-free marker. Without AttributeUsage it may be placed on any target.
 */
using UnityEngine;

public class FyReadOnlyAttribute : PropertyAttribute
{
	#region Constructors
	public FyReadOnlyAttribute()
	{
	}
	#endregion
}
