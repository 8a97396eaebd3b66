/*
 * Runs a scan when its event fires: unless the last scan's cooldown is still running, it starts a
 * growing effect on a renderer and tells each scannable registered with it to react after a delay
 * proportional to its distance. While enabled it publishes itself through a component asset and
 * reports cooldown progress, from 0 just after a scan to 1 when ready, to an optional float asset.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PzScanner : MonoBehaviour, IFyEventListener
{
    private const string c_DepthParameterName = "_Depth";
    private const string c_VisibiliyParameterName = "_Visibility";

    public FyEventAsset m_ScanOnEvent;
    public FyComponentAsset m_ScannerComponentAsset;

    public float m_Speed = 10.0f;
    public float m_Cooldown = 5.0f;

    private float m_LastScanned = 0.0f;
    private bool bIsCooldown = false;

    public MeshRenderer m_ScannerEffectRenderer;
    public Vector3 m_StartSize;
    public Vector3 m_EndSize;
    public AnimationCurve m_SizeCurve;

    public float m_StartDepth;
    public float m_EndDepth;
    public AnimationCurve m_DepthCurve;

    public float m_StartVisibility;
    public float m_EndVisibility;
    public AnimationCurve m_VisibilityCurve;

    public FyFloatAsset m_CooldownProgress;
    
    private void OnEnable()
    {
        // Backdating the last scan by one cooldown makes progress read 1 from the first frame;
        // with a 5 second cooldown at time 0 that is (0 + 5) / 5.
        m_LastScanned = -m_Cooldown;
        m_ScannerComponentAsset.SetValue(this);

        m_ScanOnEvent.Register(this);
    }

    private void OnDisable()
    {
        m_ScannerComponentAsset.SetValue(null);

        m_ScanOnEvent.Deregister(this);
    }

    private void Update()
    {
        if (m_CooldownProgress != null)
        {
            float fProgress = Mathf.Clamp01((Time.time - m_LastScanned) / m_Cooldown);
            if(m_CooldownProgress.Get() != fProgress)
            {
                m_CooldownProgress.SetValue(fProgress);
            }
        }

        // The flag only clears once the cooldown has elapsed; DoScan is what sets it.
        bIsCooldown = bIsCooldown && (m_LastScanned + m_Cooldown) > Time.time;
    }

    private void DoScan()
    {
        if(bIsCooldown)
        {
            return;
        }

        m_LastScanned = Time.time;
        bIsCooldown = true;

        StartCoroutine(ScanEffect());

        foreach (IPzScannable scannable in m_Scannables)
        {
            if(!scannable.IsScannable)
            {
                continue;
            }

            // Example: a scannable 30 units away with speed 10 gets a 3 second delay.
            float fDelay = Vector3.Distance(transform.position, scannable.ScannableTransform.position) / m_Speed;
            scannable.OnScanned(fDelay);
        }
    }

    IEnumerator ScanEffect()
    {
        m_ScannerEffectRenderer.enabled = true;

        float fElapsed = 0.0f;
        float fT = 0.0f;
        while (fT < 1.0f)
        {
            // The effect lasts as long as the cooldown, and the last pass runs with t at 1 so the
            // end values are applied before the renderer is hidden.
            fT = Mathf.Clamp01(fElapsed / m_Cooldown);
            m_ScannerEffectRenderer.material.SetFloat(c_DepthParameterName, Mathf.Lerp(m_StartDepth, m_EndDepth, m_DepthCurve.Evaluate(fT)));
            m_ScannerEffectRenderer.material.SetFloat(c_VisibiliyParameterName, Mathf.Lerp(m_StartVisibility, m_EndVisibility, m_VisibilityCurve.Evaluate(fT)));
            m_ScannerEffectRenderer.transform.localScale = Vector3.Lerp(m_StartSize, m_EndSize, m_SizeCurve.Evaluate(fT));
            fElapsed += Time.deltaTime;
            yield return null;
        }

        m_ScannerEffectRenderer.enabled = false;
    }

    /// <summary>
    /// A set, so registering the same scannable twice keeps one entry.
    /// </summary>
    private HashSet<IPzScannable> m_Scannables = new HashSet<IPzScannable>();
    public void Register(IPzScannable scannable)
    {
        m_Scannables.Add(scannable);
    }

    public void Deregister(IPzScannable scannable)
    {
        m_Scannables.Remove(scannable);
    }

    public void OnEvent(FyEventAsset hAsset, Component hTriggeredBy)
    {
        DoScan();
    }
}
