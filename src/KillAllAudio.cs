/*
 * When called or invoked, stops every event on the FMOD master bus and lets them fade out.
 */
using FMODUnity;
using FMOD.Studio;
using UnityEngine;

public class KillAllAudio : MonoBehaviour, IFyInvoke
{
	public void Kill()
	{
		RuntimeManager.GetBus( "Bus:/" ).stopAllEvents( STOP_MODE.ALLOWFADEOUT );
	}

	public void OnInvoke( Component hFrom )
	{
		Kill();
	}
}
