/*
 * Drives the full-screen fade through global shader values. Blend eases strength and colour toward
 * a target, each only when the target's own flag is set. Apply pushes them as _FadeAmount and
 * _FadeColor while the _FADE keyword is on.
 */
using UnityEngine;

public class FyFadeEffect : FyPostProcessEffect<FyFadeSettings>
{
    const string c_FadeKeyword = "_FADE";
    static readonly int c_FadeAmount = Shader.PropertyToID("_FadeAmount");
    static readonly int c_FadeColor = Shader.PropertyToID("_FadeColor");

    public FyFadeEffect(FyFadeSettings settings) : base(settings, c_FadeKeyword)
    {
        // Only the strength and its flag are copied; the colour and its flag keep the
        // FyFadeSettings defaults (black, on).
        if (settings != null)
        {
            m_Settings.m_Strength = settings.m_Strength;
            m_Settings.m_SetFadeStrength = settings.m_SetFadeStrength;
        }
    }

    public override void Blend(FyFadeSettings fromSettings, FyFadeSettings toSettings, float fAtTime)
    {
        base.Blend(fromSettings, toSettings, fAtTime);
        if (m_Enabled == false)
            return;

        if (toSettings.m_SetFadeStrength)
        {
            // Mathf.Lerp clamps fAtTime to 0..1, so 0.2 to 1 at 0.5 gives 0.6.
            m_Settings.m_Strength = Mathf.Lerp(fromSettings.m_Strength, toSettings.m_Strength, fAtTime);
        }
        if (toSettings.m_SetFadeColor)
        {
            m_Settings.m_Color = Color.Lerp(fromSettings.m_Color, toSettings.m_Color, fAtTime);
        }
    }

    public override void Apply()
    {
        if (m_Enabled == false)
            return;

        // The strength and the colour are each sent when their own flag is set.
        if (m_Settings.m_SetFadeStrength)
        {
            Shader.SetGlobalFloat(c_FadeAmount, m_Settings.m_Strength);
        }
        if (m_Settings.m_SetFadeColor)
        {
            Shader.SetGlobalColor(c_FadeColor, m_Settings.m_Color);
        }
    }
}
