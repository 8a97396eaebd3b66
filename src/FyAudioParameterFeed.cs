/*
 * Pairs an audio parameter with the float asset supplying its value; only the asset is serialized.
 */
using UnityEngine;
using System;

[Serializable]
public class FyAudioParameterFeed
{
	[NonSerialized]
	public FyAudioParameter m_Parameter;
	public FyFloatAsset m_ValueAsset;
}
