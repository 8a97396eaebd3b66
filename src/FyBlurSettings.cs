/*
 * Holds a serializable blur amount (0..1) plus its toggle.
 */
using UnityEngine;

[System.Serializable]
public sealed class FyBlurSettings : FyPostProcessSetting
{
	[FyToggle]
	public bool m_SetBlurAmount = true;

	[Range(0f, 1f)]
	public float m_BlurAmount = 1.0f;
}
