/*
 * Fade inputs: a strength in 0..1 and a colour, each with a flag saying whether blending and
 * applying should touch it.
 */
using System;
using UnityEngine;

[Serializable]
public sealed class FyFadeSettings : FyPostProcessSetting
{
    [FyToggle()]
    public bool m_SetFadeStrength = true;

    [FyToggle()]
    public bool m_SetFadeColor = true;

    [Range(0f, 1f)]
    public float m_Strength = 0;
    public Color m_Color = Color.black;

    public FyFadeSettings() { }
}
