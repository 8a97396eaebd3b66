/*
 * Drives colour correction through global shader state. Blend eases the blend weight toward a
 * target settings object and, when needed, rebuilds that target's 3D lookup texture and binds it
 * as _ColorLutA. Apply pushes the weight as _ColorLutBlend. The base class switches the
 * _COLORCORRECT keyword from each target's m_Enabled before anything else runs.
 */
using UnityEngine;

public class FyColorCorrectEffect : FyPostProcessEffect<FyColorCorrectSettings>
{
    const string c_ColorCorrectKeyword = "_COLORCORRECT";
    static readonly int c_BlendParam = Shader.PropertyToID("_ColorLutBlend");
    static readonly int c_TextureA = Shader.PropertyToID("_ColorLutA");

    /// <summary>
    /// Last 2D texture bound; it starts null, so a target with no texture and no SetTexture request
    /// causes no rebuild.
    /// </summary>
    Texture2D m_CurrentTexture;
    public FyColorCorrectEffect(FyColorCorrectSettings settings) : base(settings, c_ColorCorrectKeyword)
    {
        if (settings != null)
        {
            m_Settings.m_SetBlend = settings.m_SetBlend;
            m_Settings.m_Blend = settings.m_Blend;
            m_Settings.m_SetTexture = settings.m_SetTexture;
            m_Settings.m_Texture = settings.m_Texture;
        }
    }

    /// <summary>
    /// One-shot request to rebuild the LUT on the next enabled Blend, which clears it.
    /// </summary>
    public bool SetTexture { get; set; }

    public void Generate3DTexture()
    {
        m_Settings.GenerateTexture();
    }

    public override void Blend(FyColorCorrectSettings fromSettings, FyColorCorrectSettings toSettings, float fAtTime)
    {
        base.Blend(fromSettings, toSettings, fAtTime);
        if (m_Enabled == false)
            return;

        if (toSettings.m_SetBlend)
        {
            m_Settings.m_Blend = Mathf.Lerp(fromSettings.m_Blend, toSettings.m_Blend, fAtTime);
        }
        // The 3D texture is rebuilt and bound only when flagged or when the target texture
        // reference changes, not on every blend.
        if (SetTexture || object.ReferenceEquals(m_CurrentTexture, toSettings.m_Texture) == false)
        {
            m_CurrentTexture = toSettings.m_Texture;
            toSettings.GenerateTexture();
            Shader.SetGlobalTexture(c_TextureA, toSettings.ColorCorrectTexture);
            SetTexture = false;
        }
    }

    public override void Apply()
    {
        if (m_Enabled == false)
            return;

        if (m_Settings.m_SetBlend)
        {
            Shader.SetGlobalFloat(c_BlendParam, m_Settings.m_Blend);
        }
    }
}
