/*
 * Vignette inputs: a radius and a falloff with inspector ranges, each with a flag that lets
 * blending and applying skip it.
 */
using System;
using UnityEngine;

[Serializable]
public sealed class FyVignetteSettings : FyPostProcessSetting
{
    [FyToggle()]
    public bool m_SetRadius = true;

    [Range(0f, 10f)]
    public float m_Radius = 0.2f;

    [FyToggle()]
    public bool m_SetFalloff = true;

    [Range(0f, 5f)]
    public float m_Falloff = 5f;

    public FyVignetteSettings() { }
}
