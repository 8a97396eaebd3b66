/*
 * Drives the vignette through one global vector. Blend eases radius and falloff toward a target,
 * and Apply writes them to _VignetteParams while the _VIGNETTE keyword is on.
 */
using UnityEngine;

public class FyVignetteEffect : FyPostProcessEffect<FyVignetteSettings>
{
    const string c_VignetteKeyword = "_VIGNETTE";
    static readonly int c_VignetteParamId = Shader.PropertyToID("_VignetteParams");
    /// <summary>
    /// x = radius, y = falloff. Kept across frames, so a field whose flag is off keeps its last
    /// value.
    /// </summary>
    Vector4 m_Parameter;

    public FyVignetteEffect(FyVignetteSettings settings) : base(settings, c_VignetteKeyword)
    {
        m_Keyword = c_VignetteKeyword;
        if (settings != null)
        {
            m_Settings.m_Radius = settings.m_Radius;
            m_Settings.m_Falloff = settings.m_Falloff;
            m_Settings.m_SetFalloff = settings.m_SetFalloff;
            m_Settings.m_SetRadius = settings.m_SetRadius;
        }
    }

    public override void Blend(FyVignetteSettings fromSettings, FyVignetteSettings toSettings, float fAtTime)
    {
        base.Blend(fromSettings, toSettings, fAtTime);

        if (m_Enabled == false)
            return;

        if (toSettings.m_SetFalloff)
        {
            // Once a target flags a value, the local flag stays on because nothing here clears it,
            // so Apply keeps sending that value.
            m_Settings.m_SetFalloff = true;
            m_Settings.m_Falloff = Mathf.Lerp(fromSettings.m_Falloff, toSettings.m_Falloff, fAtTime);
        }

        if(toSettings.m_SetRadius)
        {
            m_Settings.m_SetRadius = true;
            // Example: radius 0.2 to 1 at 0.5 gives 0.6.
            m_Settings.m_Radius = Mathf.Lerp(fromSettings.m_Radius, toSettings.m_Radius, fAtTime);
        }
    }

    public override void Apply()
    {
        if (m_Enabled == false)
            return;

        if (m_Settings.m_SetRadius)
        {
            m_Parameter.x = m_Settings.m_Radius;
        }
        if (m_Settings.m_SetFalloff)
        {
            m_Parameter.y = m_Settings.m_Falloff;
        }

        Shader.SetGlobalVector(c_VignetteParamId, m_Parameter);
    }
}
