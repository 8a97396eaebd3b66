/*
 * Drives post-processing effects from a ScriptableObject. OnEnable calls Setup, which builds the
 * fog, bloom and color-correct effects from a profile and the chromatic, fade, blur and vignette
 * effects from their default settings. The profile effects move toward a target profile through
 * PostProcessSlave, whose coroutine calls ApplyFromProfile each frame with a rising t and ends
 * with SetProfile. That coroutine runs on the MonoBehaviour passed in by UpdateCameraValues, so
 * that call must come after Setup, which replaces the slave, and before BlendToProfile or
 * RevertToSnapshot. The other four effects are set directly through the Update and Reset methods.
 */
using System.Collections;
using UnityEngine;
[CreateAssetMenu(fileName = "Post-Processing-System", menuName = "Fantastic, yes/System Assets/Post-Processing System", order = 1020)]
public class FyPostProcessSystemAsset : ScriptableObject
{
    Shader m_Shader;
    FyPostProcessProfileAsset m_CurrentProfile;
    FyPostProcessProfileAsset m_SnapshotProfile;

    // --- Post-Processing Effects
    FyFogEffect m_Fog;
    FyBloomEffect m_Bloom;
    FyColorCorrectEffect m_ColorCorrect;
    /// <summary>
    /// The color-correct settings object last passed as a target, compared by reference to detect a
    /// switch to different settings.
    /// </summary>
    FyColorCorrectSettings m_LatestColorCorrectSetting;
    FyChromaticEffect m_Chromatic;
    [SerializeField] FyChromaticSettings m_DefaultChromaticSettings;
    FyVignetteEffect m_Vignette;
    [SerializeField] FyVignetteSettings m_DefaultVignetteSettings;
    FyBlurEffect m_Blur;
    [SerializeField] FyBlurSettings m_DefaultBlurSettings;
    FyFadeEffect m_Fade;
    [SerializeField] FyFadeSettings m_DefaultFadeSettings;

    [SerializeField, HideInInspector] Material m_Material;

    /// <summary>
    /// Recreated by every Setup, and the new slave has no host MonoBehaviour.
    /// </summary>
    PostProcessSlave m_Slave;
    public FyPostProcessProfileAsset m_DefaultProfile;

    #region CLASSES

    class PostProcessSlave
    {
        FyPostProcessSystemAsset m_PostProcessSystem;
        Coroutine m_Coroutine;

        public PostProcessSlave(FyPostProcessSystemAsset system)
        {
            m_PostProcessSystem = system;
        }

        public MonoBehaviour SlaveBehaviour { get; set; }

        public bool IsBlending
        {
            get
            {
                return m_Coroutine != null;
            }
        }

        public void StartTransition(FyPostProcessProfileAsset target, float fDuration)
        {
            // Throws NullReferenceException if no host has been set through UpdateCameraValues.
            // Unity runs the coroutine up to its first yield before this returns, so the first
            // step is applied immediately.
            m_Coroutine = SlaveBehaviour.StartCoroutine(Interpolate(target, fDuration));
        }

        /// <summary>
        /// Runs one step per frame; t reaches 1 only once elapsed time covers fDuration, so a zero
        /// duration gives t = 1 on the first step.
        /// </summary>
        IEnumerator Interpolate(FyPostProcessProfileAsset target, float fDuration)
        {
            float t = 0f;
            float fElapsed = 0f;
            while (t < 1f)
            {
                t = fDuration > 0f ? Mathf.Clamp01(fElapsed / fDuration) : 1f;
                // Blends from m_CurrentProfile, which stays unchanged until the end, so t is
                // measured from the profile that was current when the transition began. With
                // fDuration 2 at 30 fps, t rises by about 1/60 per frame.
                m_PostProcessSystem.ApplyFromProfile(target, t);
                fElapsed += Time.deltaTime;
                yield return null;
            }
            // Cleared before SetProfile so that SetProfile sees no running blend and does not stop
            // this coroutine from inside itself.
            m_Coroutine = null;
            m_PostProcessSystem.SetProfile(target);
        }

        public void CancelCoroutine()
        {
            if (SlaveBehaviour != null)
            {
                SlaveBehaviour.StopCoroutine(m_Coroutine);
            }
            m_Coroutine = null;
        }
    }
    #endregion
    #region PROPERTIES
    public FyPostProcessProfileAsset CurrentProfile
    {
        get
        {
            return m_CurrentProfile;
        }
    }

    /// <summary>
    /// This is lazy instantiated because when recompiling, the material is destroyed, and this script would be left with a missing ref of material
    /// </summary>
    public Material Material
    {
        get
        {
            if (m_Material == null)
            {
                m_Shader = Shader.Find("Hidden/PostProcess");
                m_Material = new Material(m_Shader);
            }
            return m_Material;
        }
    }
    #endregion

    void OnEnable()
    {
        Setup(m_DefaultProfile);
    }

    /// <summary>
    /// Blends fog, bloom and color correct from the current profile toward target at t, from 0 to
    /// 1, and applies each one; with t of 1 and target equal to the current profile, this reapplies
    /// that profile.
    /// </summary>
    public void ApplyFromProfile(FyPostProcessProfileAsset target, float t)
    {
        m_Fog.Blend(m_CurrentProfile.m_FogSettings, target.m_FogSettings, t);
        m_Fog.Apply();

        m_Bloom.Blend(m_CurrentProfile.m_BloomSettings, target.m_BloomSettings, t);
        m_Bloom.Apply();

        // SetTexture is raised only when the target's color-correct settings are a different
        // object from the previous target's, so one transition raises it once, not every frame.
        if (!ReferenceEquals(target.m_ColorCorrectSettings, m_LatestColorCorrectSetting))
        {
            m_LatestColorCorrectSetting = target.m_ColorCorrectSettings;
            m_ColorCorrect.SetTexture = true;
        }
        m_ColorCorrect.Blend(m_CurrentProfile.m_ColorCorrectSettings, target.m_ColorCorrectSettings, t);
        m_ColorCorrect.Apply();
    }

    public void SetProfile(FyPostProcessProfileAsset target)
    {
        // Cancelling first keeps a running transition from overwriting the new profile on its next
        // frame.
        if (m_Slave.IsBlending)
        {
            m_Slave.CancelCoroutine();
        }
        m_CurrentProfile = target;
        ApplyFromProfile(target, 1f);
    }

    public void UpdateCameraValues(Camera camera, FyPostProcessor processor)
    {
        // The camera's far clip distance follows the fog settings' m_Max value.
        camera.farClipPlane = m_Fog.Settings.m_Max;
        m_Slave.SlaveBehaviour = processor;
    }

    public void Setup(FyPostProcessProfileAsset profile)
    {
        // Created before SetProfile runs below, because SetProfile reads IsBlending; the host has
        // to be set again through UpdateCameraValues.
        m_Slave = new PostProcessSlave(this);

        if(profile == null)
        {
            profile = m_DefaultProfile;
        }

        // The bool test uses Unity's object check, which also treats a destroyed asset as missing;
        // with no profile at all, the effects start from new settings objects.
        m_Fog = new FyFogEffect(profile ? profile.m_FogSettings : new FyFogSettings());
        m_Bloom = new FyBloomEffect(profile ? profile.m_BloomSettings : new FyBloomSettings());
        m_ColorCorrect = new FyColorCorrectEffect(profile ? profile.m_ColorCorrectSettings : new FyColorCorrectSettings());
        m_ColorCorrect.Generate3DTexture();

        m_Chromatic = new FyChromaticEffect(m_DefaultChromaticSettings);
        ResetChromatic();

        m_Fade = new FyFadeEffect(m_DefaultFadeSettings);
        ResetFade();

        m_Blur = new FyBlurEffect(m_DefaultBlurSettings);
        ResetBlur();

        m_Vignette = new FyVignetteEffect(m_DefaultVignetteSettings);
        ResetVignette();

        // The effects must exist before SetProfile applies them; with no profile, a newly created
        // profile instance becomes current.
        if (profile != null)
        {
            SetProfile(profile);
        }
        else
        {
            SetProfile(CreateInstance<FyPostProcessProfileAsset>());
        }
    }

    /// <summary>
    /// Blends from the defaults with t of 1; ResetChromatic passes the defaults as both ends. The
    /// fade, blur and vignette methods below follow the same pattern.
    /// </summary>
    public void UpdateChromatic(FyChromaticSettings chromaticSettings)
    {
        m_Chromatic.Blend(m_DefaultChromaticSettings, chromaticSettings, 1f);
        m_Chromatic.Apply();
    }

    public void ResetChromatic()
    {
        UpdateChromatic(m_DefaultChromaticSettings);
    }

    public void UpdateFade(FyFadeSettings fadeSettings)
    {
        m_Fade.Blend(m_DefaultFadeSettings, fadeSettings, 1f);
        m_Fade.Apply();
    }

    public void ResetFade()
    {
        UpdateFade(m_DefaultFadeSettings);
    }

    public void UpdateBlur(FyBlurSettings blurSettings)
    {
        m_Blur.Blend(m_DefaultBlurSettings, blurSettings, 1f);
        m_Blur.Apply();
    }

    public void ResetBlur()
    {
        UpdateBlur(m_DefaultBlurSettings);
    }

    public void UpdateVignette(FyVignetteSettings vignetteSettings)
    {
        m_Vignette.Blend(m_DefaultVignetteSettings, vignetteSettings, 1f);
        m_Vignette.Apply();
    }

    public void ResetVignette()
    {
        UpdateVignette(m_DefaultVignetteSettings);
    }

    public void TakeSnapshot()
    {
        // Stores a reference, not a copy, so later edits to that same profile object also change
        // what RevertToSnapshot blends to.
        m_SnapshotProfile = m_CurrentProfile;
    }

    public void RevertToSnapshot(float fTime)
    {
        BlendToProfile(m_SnapshotProfile, fTime);
    }

    public void BlendToProfile(FyPostProcessProfileAsset target, float fDuration)
    {
        // Interrupting a transition first freezes its mid-blend values through PersistChanges, so
        // the new transition starts from the values reached so far instead of jumping back to the
        // old current profile.
        if (m_Slave.IsBlending)
        {
            m_Slave.CancelCoroutine();
            PersistChanges();
        }
        m_Slave.StartTransition(target, fDuration);
    }

    public void ForceRefreshColorCorrect()
    {
        // Raises SetTexture and blends the current color-correct settings with themselves at t of
        // 1, without calling Apply.
        m_ColorCorrect.SetTexture = true;
        m_ColorCorrect.Blend(m_CurrentProfile.m_ColorCorrectSettings, m_CurrentProfile.m_ColorCorrectSettings, 1f);
    }

    /// <summary>
    /// Copies the effects' live settings through Clone, including any partial blend, into a new
    /// profile instance, makes it current and reapplies it at t of 1.
    /// </summary>
    public void PersistChanges()
    {
        FyPostProcessProfileAsset persistProfile = CreateInstance<FyPostProcessProfileAsset>();
        persistProfile.m_BloomSettings = (FyBloomSettings)m_Bloom.Settings.Clone();
        persistProfile.m_FogSettings = (FyFogSettings)m_Fog.Settings.Clone();
        persistProfile.m_ColorCorrectSettings = (FyColorCorrectSettings)m_ColorCorrect.Settings.Clone();
        m_CurrentProfile = persistProfile;

        ApplyFromProfile(persistProfile, 1f);
    }
}
