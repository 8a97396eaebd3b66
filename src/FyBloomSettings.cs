/*
 * Holds serializable bloom values, each paired with a toggle that FyBloomEffect checks before
 * blending or publishing it, with inspector input limited to 0..10.
 */
using UnityEngine;

[System.Serializable]
public sealed class FyBloomSettings : FyPostProcessSetting
{
	//Min threshold
	[FyToggle]
	public bool m_SetMinThreshold = true;

	[Range(0f, 10f)]
	public float m_MinThreshold = 0.3f;

	//Max threshold
	[FyToggle]
	public bool m_SetMaxThreshold = true;

	[Range(0f, 10f)]
	public float m_MaxThreshold = 3.0f;

	//Strength
	[FyToggle]
	public bool m_SetStrength = true;

	[Range(0f, 10f)]
	public float m_Strength = 1.0f;

}
