/*
 * Lets a scene object drive the post-processing system from inspector values. While m_Updating is
 * on, each Update copies every section whose m_Modify flag is set into settings objects. Fog,
 * bloom and colour correction go into a runtime profile that is handed to the system asset at the
 * end. Fade, blur, chromatic and vignette are sent at once through their own update calls.
 * Override flags become the settings' m_Set flags, and the On/Off toggles become their m_Enabled.
 */
using System;
using UnityEngine;
using Cinemachine;
[ExecuteInEditMode]
public class FyPostProcessModifier : MonoBehaviour
{
    /// <summary>
    /// Found by Reset. It must be assigned before updating starts, since UpdateEffects calls into
    /// it every frame.
    /// </summary>
    public FyPostProcessSystemAsset m_SystemAsset;
    /// <summary>
    /// Runtime-only profile built in Awake. It is private and unserialized, so it is rebuilt each
    /// time the component wakes.
    /// </summary>
    FyPostProcessProfileAsset m_Profile;

    //System Enabled
    [FyToggle("Active", "Inactive")]
    public bool m_Updating = false;

    //Fog Settings
    #region Fog Settings
    [Header("Fog Settings")]
    [FyToggle("Yes","No")]
    public bool m_ModifyFog;

    /// <summary>
    /// Each override flag is copied into the matching m_Set flag, which decides whether blending
    /// and applying touch that value.
    /// </summary>
    [FyToggle()]
    public bool m_OverrideFogMin;

    [FyToggle()]
    public bool m_OverrideFogMax;

    [FyToggle()]
    public bool m_OverrideFogExponent;

    [FyToggle()]
    public bool m_OverrideFogColor;
    #endregion

    //Bloom Settings
    #region Bloom Settings
    [Header("Bloom Settings")]
    [FyToggle("Yes","No")]
    public bool m_ModifyBloom;

    [FyToggle()]
    public bool m_OverrideBloomMinThreshold;

    [FyToggle()]
    public bool m_OverrideBloomMaxThreshold;

    [FyToggle()]
    public bool m_OverrideBloomStrength;
    #endregion

    //Fade Settings
    #region Fade Settings
    [Header("Fade Settings")]
    [FyToggle("Yes","No")]
    public bool m_ModifyFade;

    [FyToggle()]
    public bool m_OverrideFadeStrength;

    /// <summary>
    /// Fade strength lives here, while the fade colour sits with the defaults below.
    /// </summary>
    [Range(0f, 1f)]
    public float m_FadeStrength;

    [FyToggle()]
    public bool m_OverrideFadeColor;
    #endregion

    //Blur Settings
    #region Gaussian Blur Settings
    [Header("Blur Settings")]
    [FyToggle("Yes","No")]
    public bool m_ModifyBlur;

    [FyToggle()]
    public bool m_OverrideBlurAmount;
    #endregion

    //Chromatic Settings
    #region Chromatic Settings

    [Header("Chromatic Settings")]
    [FyToggle("Yes","No")]
    public bool m_ModifyChromatic;

    [FyToggle()]
    public bool m_OverrideRedshift;

    [Range(0f, 20f)]
    public float m_RedShift;

    [FyToggle()]
    public bool m_OverrideBlueshift;

    [Range(0f, 20f)]
    public float m_Blueshift;
    #endregion

    //Vignette Settings Extra
    #region Vignette Settings
    [Header("Vignette Settings")]
    [FyToggle("Yes","No")]
    public bool m_ModifyVignette;

    [FyToggle()]
    public bool m_OverrideVignetteRadius;

    [FyToggle()]
    public bool m_OverrideVignetteFalloff;
    #endregion

    [Header("Vignette Settings")]
    [FyToggle("Yes", "No")]
    public bool m_ModifyColorCorrection;

    [FyToggle()]
    public bool m_OverrideColorCorrectTexture;

    /// <summary>
    /// Copied into the profile in Awake and on each update that modifies colour correction.
    /// </summary>
    public Texture2D m_ColorCorrectTexture;

    #region Default Settings
    /// <summary>
    /// Values below are copied only for sections whose m_Modify flag is on. The inspector ranges
    /// here differ from those on the settings classes: fog min tops out at 200 here but at 1000
    /// there.
    /// </summary>
    [Space]
    [FyToggle("On", "Off")]
    public bool m_FogEnabled = true;
    [Range(0.1f, 200f)]
    public float m_FogMin = 1;
    [Range(0.1f, 1000f)]
    public float m_FogMax = 200;
    [Range(0.01f, 5f)]
    public float m_FogExponent = 1;
    [ColorUsage(true, true)]
    public Color m_FogColor = Color.white;

    [Space]
    [FyToggle("On", "Off")]
    public bool m_BloomEnabled = true;

    [Range(0f, 10)]
    public float m_MinThreshold = 0.3f;

    [Range(0f, 10f)]
    public float m_BloomMaxThreshold = 3;

    [Range(0f, 10)]
    public float m_BloomStrength = 1;

    [Space]
    [FyToggle("On", "Off")]
    public bool m_FadeEnabled = true;
    public Color m_FadeColor = Color.black;

    [Space]
    [FyToggle("On", "Off")]
    public bool m_BlurEnabled = true;
    [Range(0f, 15f)]
    public float m_BlurAmount = 2;
    /// <summary>
    /// Chromatic shifts use m_RedShift and m_Blueshift from the section above.
    /// </summary>
    [Space]
    [FyToggle("On", "Off")]
    public bool m_ChromaticEnabled = true;

    [Space]
    [FyToggle("On", "Off")]
    public bool m_VignetteEnabled = true;

    [Range(0f, 5f)]
    public float m_VignetteRadius = 0.2f;

    [Range(0.01f, 5f)]
    public float m_VignetteFalloff = 5;

    [Space]
    [FyToggle("On", "Off")]
    public bool m_ColorCorrectEnabled = true;
    #endregion

    /// <summary>
    /// Reused each frame and passed to the system asset's update calls rather than stored in the
    /// profile.
    /// </summary>
    FyVignetteSettings m_VignetteSettings = new FyVignetteSettings();
    FyBlurSettings m_BlurSettings = new FyBlurSettings();
    FyFadeSettings m_FadeSettings = new FyFadeSettings();
    FyChromaticSettings m_ChromaticSettings = new FyChromaticSettings();

    /// <summary>
    /// Editor reset picks the first system asset found.
    /// </summary>
    void Reset()
    {
        m_SystemAsset = FyTypes.FindFirstAsset<FyPostProcessSystemAsset>();
    }

    void Awake()
    {
        // CreateInstance runs the profile's OnEnable, which already builds a default LUT from its
        // empty texture slot.
        m_Profile = ScriptableObject.CreateInstance<FyPostProcessProfileAsset>();

        if(m_ModifyColorCorrection)
        {
            m_Profile.m_ColorCorrectSettings.m_Texture = m_ColorCorrectTexture;

            // Rebuilt so the 3D texture matches the assigned strip; a null or wrongly shaped strip
            // yields the default LUT.
            m_Profile.m_ColorCorrectSettings.GenerateTexture();
        }

    }


    // Update is called once per frame
    void Update()
    {
        // With ExecuteInEditMode this also runs in the editor, so the flag gates changes there
        // too.
        if (!m_Updating)
            return;

        UpdateEffects();
    }

    /// <summary>
    /// Order matters only at the end: profile sections just change m_Profile, so SetProfile must
    /// follow them. The other sections reach the system asset immediately.
    /// </summary>
    void UpdateEffects()
    {
        if (m_ModifyFog)
        {
            ApplyFogValues();
        }
        if (m_ModifyBloom)
        {
            ApplyBloomValues();
        }
        if (m_ModifyVignette)
        {
            ApplyVignetteValues();
        }

        if (m_ModifyChromatic)
        {
           ApplyChromaticValues();
        }

        if(m_ModifyFade)
        {
            ApplyFadeValues();
        }

        if(m_ModifyBlur)
        {
            ApplyBlurValues();
        }

        if(m_ModifyColorCorrection)
        {
            ApplyColorCorrectionValues();
        }

        // Called every update with the same profile instance, even when no profile section
        // changed.
        m_SystemAsset.SetProfile(m_Profile);
    }

    void ApplyFogValues()
    {
        // Values are copied even when their override flag is off; the flag alone decides whether
        // they are used.
        m_Profile.m_FogSettings.m_Enabled = m_FogEnabled;
        m_Profile.m_FogSettings.m_SetMin = m_OverrideFogMin;
        m_Profile.m_FogSettings.m_Min = m_FogMin;
        m_Profile.m_FogSettings.m_SetMax = m_OverrideFogMax;
        m_Profile.m_FogSettings.m_Max = m_FogMax;
        m_Profile.m_FogSettings.m_SetColor = m_OverrideFogColor;
        m_Profile.m_FogSettings.m_Color = m_FogColor;
        m_Profile.m_FogSettings.m_SetExponent = m_OverrideFogExponent;
        m_Profile.m_FogSettings.m_Exponent = m_FogExponent;
    }

    void ApplyBloomValues()
    {
        m_Profile.m_BloomSettings.m_Enabled = m_BloomEnabled;
        m_Profile.m_BloomSettings.m_SetMinThreshold = m_OverrideBloomMinThreshold;
        m_Profile.m_BloomSettings.m_MinThreshold = m_MinThreshold;
        m_Profile.m_BloomSettings.m_SetMaxThreshold = m_OverrideBloomMaxThreshold;
        m_Profile.m_BloomSettings.m_MaxThreshold = m_BloomMaxThreshold;
        m_Profile.m_BloomSettings.m_SetStrength = m_OverrideBloomStrength;
        m_Profile.m_BloomSettings.m_Strength = m_BloomStrength;
    }

    void ApplyBlurValues()
    {
        m_BlurSettings.m_Enabled = m_BlurEnabled;
        m_BlurSettings.m_SetBlurAmount = m_OverrideBlurAmount;
        m_BlurSettings.m_BlurAmount = m_BlurAmount;

        // Blur, fade, vignette and chromatic follow the same pattern: fill the reused object, then
        // hand it to the system asset.
        m_SystemAsset.UpdateBlur(m_BlurSettings);
    }

    void ApplyFadeValues()
    {
        m_FadeSettings.m_Enabled = m_FadeEnabled;
        m_FadeSettings.m_Strength = m_FadeStrength;
        m_FadeSettings.m_Color = m_FadeColor;
        m_FadeSettings.m_SetFadeColor = m_OverrideFadeColor;
        m_FadeSettings.m_SetFadeStrength = m_OverrideFadeStrength;

        m_SystemAsset.UpdateFade(m_FadeSettings);
    }

    void ApplyVignetteValues()
    {
        m_VignetteSettings.m_Enabled = m_VignetteEnabled;
        m_VignetteSettings.m_SetFalloff = m_OverrideVignetteFalloff;
        m_VignetteSettings.m_Falloff = m_VignetteFalloff;
        m_VignetteSettings.m_SetRadius = m_OverrideVignetteRadius;
        m_VignetteSettings.m_Radius = m_VignetteRadius;

        m_SystemAsset.UpdateVignette(m_VignetteSettings);
    }

    void ApplyChromaticValues()
    {
        m_ChromaticSettings.m_Enabled = m_ChromaticEnabled;
        m_ChromaticSettings.m_SetRedShift = m_OverrideRedshift;
        m_ChromaticSettings.m_RedShift = m_RedShift;
        m_ChromaticSettings.m_SetBlueShift = m_OverrideBlueshift;
        m_ChromaticSettings.m_BlueShift = m_Blueshift;

        m_SystemAsset.UpdateChromatic(m_ChromaticSettings);
    }

    /// <summary>
    /// Only the texture and its flag are set here; unlike Awake, no 3D texture is generated.
    /// </summary>
    void ApplyColorCorrectionValues()
    {
        m_Profile.m_ColorCorrectSettings.m_SetTexture = m_OverrideColorCorrectTexture;
        m_Profile.m_ColorCorrectSettings.m_Texture = m_ColorCorrectTexture;
    }
}
