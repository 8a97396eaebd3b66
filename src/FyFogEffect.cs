/*
 * Drives fog through global shader values. Blend eases min, max, exponent and colour toward a
 * target, each only when the target flags it. Apply packs the numbers into _FogParams and sends
 * the colour as _FogColor while the _FOG keyword is on.
 */
using UnityEngine;

public class FyFogEffect : FyPostProcessEffect<FyFogSettings>
{
    const string c_FogKeyword = "_FOG";
    static readonly int c_FogParamId = Shader.PropertyToID("_FogParams");
    static readonly int c_FogColorId = Shader.PropertyToID("_FogColor");

    /// <summary>
    /// Packed as x = min, y = max, z = exponent; w is never written and stays 0. The vector is kept
    /// across frames, so a field whose flag is off keeps its last value.
    /// </summary>
    Vector4 m_Parameters;

    public FyFogEffect(FyFogSettings settings) : base(settings, c_FogKeyword)
    {
        if (settings != null)
        {
            // Max and its flag are not copied, so they start at the FyFogSettings defaults of 100
            // and on.
            m_Settings.m_Color = settings.m_Color;
            m_Settings.m_Exponent = settings.m_Exponent;
            m_Settings.m_Min = settings.m_Min;
            m_Settings.m_SetColor = settings.m_SetColor;
            m_Settings.m_SetExponent = settings.m_SetExponent;
            m_Settings.m_SetMin = settings.m_SetMin;
        }
    }

    public override void Blend(FyFogSettings fromSettings, FyFogSettings toSettings, float fAtTime)
    {
        base.Blend(fromSettings, toSettings, fAtTime);
        if (m_Enabled == false)
            return;

        if (toSettings.m_SetMin)
        {
            // Example: min 5 to 15 at fAtTime 0.25 gives 7.5.
            m_Settings.m_Min = Mathf.Lerp(fromSettings.m_Min, toSettings.m_Min, fAtTime);
        }
        if (toSettings.m_SetMax)
        {
            m_Settings.m_Max = Mathf.Lerp(fromSettings.m_Max, toSettings.m_Max, fAtTime);
        }
        if (toSettings.m_SetExponent)
        {
            m_Settings.m_Exponent = Mathf.Lerp(fromSettings.m_Exponent, toSettings.m_Exponent, fAtTime);
        }
        if (toSettings.m_SetColor)
        {
            m_Settings.m_Color = Color.Lerp(fromSettings.m_Color, toSettings.m_Color, fAtTime);
        }
    }

    public override void Apply()
    {
        if (m_Enabled == false)
            return;

        if (m_Settings.m_SetMin)
        {
            m_Parameters.x = m_Settings.m_Min;
        }
        if (m_Settings.m_SetMax)
        {
            m_Parameters.y = m_Settings.m_Max;
        }
        if (m_Settings.m_SetExponent)
        {
            m_Parameters.z = m_Settings.m_Exponent;
        }
        if (m_Settings.m_SetColor)
        {
            Shader.SetGlobalColor(c_FogColorId, m_Settings.m_Color);
        }

        m_Parameters.y = m_Settings.m_Max;
        Shader.SetGlobalVector(c_FogParamId, m_Parameters);
    }
}
