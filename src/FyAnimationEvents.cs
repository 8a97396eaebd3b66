/*
 * Gives animation events entry points that raise an FyEventAsset or set an FyBooleanAsset true or
 * false. Each one returns early on a null argument.
 */
using UnityEngine;

public class FyAnimationEvents : MonoBehaviour
{
	#region Methods
	public void InvokeEvent(FyEventAsset hEvent)
	{
		if (hEvent == null)
		{
			return;
		}
		hEvent.Invoke(this);
	}

	public void EnableBoolean(FyBooleanAsset hBoolean)
	{
		if (hBoolean == null)
		{
			return;
		}
		hBoolean.Set(true, true, null);
	}

	public void DisableBoolean(FyBooleanAsset hBoolean)
	{
		if (hBoolean == null)
		{
			return;
		}
		hBoolean.Set(false, true, null);
	}
	#endregion
}
