/*
 * Sets the FMOD master bus volume from m_VolumeAsset once, at start.
 */
using FMODUnity;
using UnityEngine;

public class InitializeVolume : MonoBehaviour
{
	public FyFloatAsset m_VolumeAsset;

	private void Start()
	{
		RuntimeManager.GetBus( "Bus:/" ).setVolume( m_VolumeAsset.Get() );
	}
}
