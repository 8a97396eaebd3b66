/*
 * When invoked, tells the nearest PzCutscenePlayer on this object or a parent to skip.
 */
using UnityEngine;

public class SkipCutsceneInParent : MonoBehaviour, IFyInvoke
{
	public void OnInvoke( Component hFrom )
	{
		PzCutscenePlayer iPlayer = GetComponentInParent<PzCutscenePlayer>();
		if( iPlayer != null )
			iPlayer.SkipCutscene();
	}
}
