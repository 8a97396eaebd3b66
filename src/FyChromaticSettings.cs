/*
 * Holds serializable red and blue shift values in -15..15, each with a toggle checked before use.
 */
using UnityEngine;

[System.Serializable]
public sealed class FyChromaticSettings : FyPostProcessSetting
{
	[Range(-15f, 15f)]
	public float m_RedShift = 0f;

	[Range(-15f, 15f)]
	public float m_BlueShift = 0f;

	[FyToggle]
	public bool m_SetRedShift = true;

	[FyToggle]
	public bool m_SetBlueShift = true;

}
