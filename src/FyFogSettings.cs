/*
 * Fog inputs with inspector ranges: min, max, exponent and an HDR colour. Each is paired with a
 * flag that lets blending and applying skip that value.
 */
using System;
using UnityEngine;

[Serializable]
public sealed class FyFogSettings : FyPostProcessSetting
{
    [FyToggle()]
    public bool m_SetMin = true;

    [Range(0.1f, 1000f)]
    public float m_Min = 5f;

    [FyToggle()]
    public bool m_SetMax = true;

    [Range(0.1f, 5000f)]
    public float m_Max = 100f;

    [FyToggle()]
    public bool m_SetExponent = true;

    [Range(0.01f, 5f)]
    public float m_Exponent = 0.8f;

    [FyToggle()]
    public bool m_SetColor = true;

    [ColorUsage(true, true)]
    public Color m_Color = Color.white;

    public FyFogSettings()
    {

    }
}
