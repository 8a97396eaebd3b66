/*
 * Draws the master mix's frequency spectrum with one or more LineRenderers, either as a line along
 * X or as a closed ring. When the runtime loads, the static provider adds an FFT DSP to the master
 * channel group. When the spectrum is read, the provider refreshes its copy at most once per
 * update interval. Each frame the component samples every m_FrequencyStep-th bin of spectrum
 * channel 0 into base positions, then writes one scaled copy per renderer.
 */
using System;
using System.Runtime.InteropServices;
using UnityEngine;

public class FMODVisualizer : MonoBehaviour
{
    public enum UpdateMode
    {
        LINEAR = 0,
        CIRCULAR
    }


    [SerializeField]
    private UpdateMode m_UpdateMode = UpdateMode.LINEAR;

    [SerializeField]
    private int m_Downscale = 64;
    [SerializeField]
    private float m_Amplitude = 1.0f;
    [SerializeField]
    private float m_Radius = 1.0f;
    [SerializeField]
    private int m_FrequencyStep = 16;
    [SerializeField]
    private float m_Threshold = 0.8f;
    [SerializeField]
    private int m_TargetChannel = 0;

    [SerializeField]
    private LineRenderer[] m_LineRenderer = null;
    [SerializeField]
    private float[] m_Scaling = null;

    [SerializeField]
    AnimationCurve m_SpectrumScaling;

    private Vector3[] m_Positions = null;
    private Vector3[] m_BasePositions = null;

    void Start()
    {
        InitializePositions();
    }

    void Update()
    {
        UpdatePositions();
    }

    private void InitializePositions()
    {
        // The point count is 2048 / m_Downscale, so the default 64 gives 32 points and, with the
        // default step of 16, reads bins up to 31 * 16 = 496; m_Downscale must be non-zero.
        m_Positions = new Vector3[2048 / m_Downscale];
        m_BasePositions = new Vector3[2048 / m_Downscale];
        for (int i = 0; i < m_BasePositions.Length; ++i)
        {
            // Linear mode uses the index as the X coordinate and rewrites only Y each frame.
            m_BasePositions[i].x = i;
        }

        foreach (var renderer in m_LineRenderer)
        {
            if (m_UpdateMode == UpdateMode.CIRCULAR)
            {
                // Circular mode closes the line so the last point joins the first.
                renderer.loop = true;
            }
        }
    }

    private void UpdatePositions()
    {
        // The spectrum stays null until the provider's first refresh, so nothing is drawn before
        // then.
        if (FMODVisualizerProvider.Spectrum == null)
        {
            return;
        }

        if (m_UpdateMode == UpdateMode.LINEAR)
        {
            for (int i = 0; i < m_BasePositions.Length; ++i)
            {
                m_BasePositions[i].y = FMODVisualizerProvider.Spectrum[0][i * m_FrequencyStep] * m_Amplitude;
            }
        }
        else
        {
            for (int i = 0; i < m_BasePositions.Length; ++i)
            {
                float originalScale = m_SpectrumScaling.Evaluate((float)i / m_BasePositions.Length);
                // The curve weights each bin by its position around the ring, m_Radius offsets the
                // result, and m_Threshold caps the radius.
                float radius = Mathf.Min(m_Threshold, originalScale * FMODVisualizerProvider.Spectrum[0][i * m_FrequencyStep] * m_Amplitude + m_Radius);
                // Points are spread evenly around a full circle: with 32 points, i = 8 gives 90
                // degrees, so x = radius and y = 0.
                float theta = (((float)i / m_BasePositions.Length) * 360.0f) * Mathf.Deg2Rad;
                m_BasePositions[i].x = radius * Mathf.Sin(theta);
                m_BasePositions[i].y = radius * Mathf.Cos(theta);
            }
        }

        for (int i = 0; i < m_LineRenderer.Length; ++i)
        {
            for (int j = 0; j < m_Positions.Length; ++j)
            {
                // m_Scaling needs at least one entry per renderer; each renderer gets the same
                // shape multiplied by its own scale.
                m_Positions[j] = m_BasePositions[j] * m_Scaling[i];
            }
            m_LineRenderer[i].positionCount = m_BasePositions.Length;
            m_LineRenderer[i].SetPositions(m_Positions);
        }
    }
}

public static class FMODVisualizerProvider
{
    [RuntimeInitializeOnLoadMethod]
    static void Initialize()
    {
        s_LastUpdated = 0.0f;
        s_IsInitialized = true;

        FMODUnity.RuntimeManager.LowlevelSystem.createDSPByType(FMOD.DSP_TYPE.FFT, out s_Fft);
        s_Fft.setParameterInt((int)FMOD.DSP_FFT.WINDOWTYPE, (int)FMOD.DSP_FFT_WINDOW.BLACKMANHARRIS);
        s_Fft.setParameterInt((int)FMOD.DSP_FFT.WINDOWSIZE, 2048);
        FMOD.ChannelGroup group;
        FMODUnity.RuntimeManager.LowlevelSystem.getMasterChannelGroup(out group);
        // Because the FFT is placed on the master channel group, the spectrum reflects everything
        // routed through that group.
        group.addDSP(FMOD.CHANNELCONTROL_DSP_INDEX.HEAD, s_Fft);
    }

    static float s_LastUpdated = 0;

    const float c_UpdateInterval = 0.033f;

    public static float[][] Spectrum
    {
        get {
            UpdateData();
            return s_Spectrum;
        }
    }

    static FMOD.DSP_PARAMETER_FFT s_FftData;
    static float[][] s_Spectrum;

    static FMOD.DSP s_Fft;

    static void UpdateData()
    {
        // Limits refreshes to one per 0.033 seconds of game time, and calls in between return the
        // previous spectrum; a first read while Time.time is below 0.033 returns null.
        if (s_LastUpdated + c_UpdateInterval > Time.time)
        {
            return;
        }
        s_LastUpdated = Time.time;

        IntPtr data;
        uint length;
        s_Fft.getParameterData((int)FMOD.DSP_FFT.SPECTRUMDATA, out data, out length);
        // The FFT parameter data is an unmanaged block, so it is marshalled into the managed
        // struct before its spectrum array is taken.
        s_FftData = (FMOD.DSP_PARAMETER_FFT)Marshal.PtrToStructure(data, typeof(FMOD.DSP_PARAMETER_FFT));
        s_Spectrum = s_FftData.spectrum;
    }

    static bool s_IsInitialized = false;
}
