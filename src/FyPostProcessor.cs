/*
 * Renders the camera into a temporary texture and composites it through the system asset's
 * material. OnPreRender sets the system up once with the default profile and redirects the camera.
 * OnPostRender restores the target, updates camera values and builds a downsampled blur bound as
 * _BlurTex. It then blits to the screen with pass 2, first running pass 3 into a temporary when
 * global sharpening is on.
 */
using System;
using UnityEngine;

[ExecuteInEditMode, RequireComponent(typeof(Camera)), ImageEffectAllowedInSceneView]
public class FyPostProcessor : MonoBehaviour
{
    public enum Downsample
    {
        /// <summary>
        /// Values are divisors of the camera size used for the blur buffers.
        /// </summary>
        HALF = 2,
        QUARTER = 4,
        EIGHTH = 8
    }

    public FyPostProcessSystemAsset m_PostProcessingSystem;
    public Camera m_Camera;
    public FyPostProcessProfileAsset m_DefaultProfile;

    public Downsample m_Downsample = Downsample.QUARTER;
    RenderTexture m_Source;

    [Range(1, 4)]
    public int m_BlurPasses = 4;

    [Range(0.125f, 2f)]
    public float m_BlurSpread = 1f;

    [Range(0.01f, 1f)]
    public float m_SharpenOffset = 0.1f;

    /// <summary>
    /// Not serialized, so each loaded instance runs Setup once, on its first pre-render.
    /// </summary>
    [NonSerialized]
    bool m_IsSetup;

    int m_BlurTexId = Shader.PropertyToID("_BlurTex");
    int m_BlurOffsetId = Shader.PropertyToID("_BlurOffset");
    int m_SharpenOffsetId = Shader.PropertyToID("_SharpenOffset");

    void Reset()
    {
        m_Camera = GetComponent<Camera>();
        m_PostProcessingSystem = FyTypes.FindFirstAsset<FyPostProcessSystemAsset>();
    }

    void Start()
    {
        m_PostProcessingSystem.ResetFade();
        m_PostProcessingSystem.ResetBlur();
        m_PostProcessingSystem.ResetChromatic();
        m_PostProcessingSystem.ResetVignette();
    }

    void BlurImage(RenderTexture source)
    {
        RenderTexture buffer = null;
        RenderTexture buffer2 = null;
        float scaleFactor = 1.0f / (int)m_Downsample;

        // Example: 1920×1080 at QUARTER gives 480×270 buffers.
        var rtW = (int)(m_Camera.pixelWidth * scaleFactor);
        var rtH = (int)(m_Camera.pixelHeight * scaleFactor);

        m_PostProcessingSystem.Material.SetFloat(m_BlurOffsetId, 4.0f);
        buffer = RenderTexture.GetTemporary(rtW, rtH, 0, source.format);
        Graphics.Blit(source, buffer, m_PostProcessingSystem.Material, 0);

        // Offsets use integer division: 4 passes with spread 1 give 1, 1, 2, 4. Each pass reads
        // the previous buffer and releases it after the blit.
        for (int i = m_BlurPasses; i > 0; i--)
        {
            m_PostProcessingSystem.Material.SetFloat(m_BlurOffsetId, (m_BlurPasses / i) * m_BlurSpread);
            buffer2 = RenderTexture.GetTemporary(rtW, rtH, 0, source.format);
            Graphics.Blit(buffer, buffer2, m_PostProcessingSystem.Material, 1);
            RenderTexture.ReleaseTemporary(buffer);
            buffer = buffer2;
        }

        Shader.SetGlobalTexture(m_BlurTexId, buffer);
        RenderTexture.ReleaseTemporary(buffer);
    }

    void OnPreRender()
    {
        if (!m_IsSetup)
        {
            m_PostProcessingSystem.Setup(m_DefaultProfile);
            m_IsSetup = true;
        }

        // A disabled camera skips allocation, and OnPostRender checks the same flag, so each
        // temporary is released once.
        if (!m_Camera.enabled)
            return;

        // Full camera size with a 24-bit depth buffer.
        m_Source = RenderTexture.GetTemporary(m_Camera.pixelWidth, m_Camera.pixelHeight, 24);
        m_Camera.targetTexture = m_Source;
    }

    void OnPostRender()
    {
        if (!m_Camera.enabled)
            return;

        // Restored before blitting, so a null destination reaches the screen.
        m_Camera.targetTexture = null;

        m_PostProcessingSystem.UpdateCameraValues(m_Camera, this);
        BlurImage(m_Source);

        // The global runtime switch, not a per-camera field, decides sharpening.
        if(FyPostProcessGlobalRuntimeSettings.CurrentSettings.SharpeningEnabled)
        {
            RenderTexture sharpened = RenderTexture.GetTemporary(m_Source.width, m_Source.height);
            m_PostProcessingSystem.Material.SetFloat(m_SharpenOffsetId, m_SharpenOffset);
            Graphics.Blit(m_Source, sharpened, m_PostProcessingSystem.Material, 3);
            Graphics.Blit(sharpened, null, m_PostProcessingSystem.Material, 2);
            RenderTexture.ReleaseTemporary(sharpened);
            RenderTexture.ReleaseTemporary(m_Source);
        }
        else
        {
            Graphics.Blit(m_Source, null, m_PostProcessingSystem.Material, 2);
            RenderTexture.ReleaseTemporary(m_Source);
        }


    }

    void LateUpdate()
    {

    }
}
