using UnityEngine;

/// <summary>
/// Used to handle with the player pressing an interaction point in the camera view directly.
/// </summary>
public class PzWaypointInteraction : FyInteractionPress, IPzScannable
{
    [FyRequired]
    public PzWaypoint m_Waypoint;

    public FyComponentAsset m_ScannerComponentAsset;
    public FyComponentAsset m_ScannerObjectPoolAsset;

    private bool m_IsPotentialTarget = false;

    void Start()
    {
        // Starts disabled; the waypoint's ActivateInteractions turns it on when the player
        // arrives.
        enabled = false;
    }

    protected override void Reset()
    {
        base.Reset();
        m_Waypoint = GetComponent<PzWaypoint>();
        if (m_Waypoint == null)
        {
            m_Waypoint = GetComponentInParent<PzWaypoint>();
        }

        // Resets to multiple-input behaviour to match what OnEnable sets.
        m_InputBehavior = FyInputController.InputBehavior.MULTIPLE;
    }

    protected override void OnEnable()
    {
        // Set before base.OnEnable so the base class sees the multiple-input behaviour when it
        // enables.
        m_InputBehavior = FyInputController.InputBehavior.MULTIPLE; // Support multiple inputs for these items

        base.OnEnable();
        // Set after base.OnEnable, so these values are the ones in effect: two presses within 0.8
        // s.
        m_PressSpanTime = 0.8f; // A little tolerance, this is a double-click so in theory a single tap should bypass
        m_PressCount = 2;
        // Only enabled interactions report themselves as scannable.
        m_IsPotentialTarget = true;

        // Tell the scanner about this scannable point, now and whenever a scanner is set later!
        if (m_ScannerComponentAsset != null)
        {
            m_ScannerComponentAsset.Register(OnScannerChanged);
            OnScannerChanged(m_ScannerComponentAsset.Get(), null, this);
        }
    }

    private void OnScannerChanged(object iNewValue, object iOldValue, Object hChangedBy)
    {
        if (iNewValue != null)
        {
            // Assumes the asset holds a PzScanner; any other component would leave hScanner null.
            var hScanner = iNewValue as PzScanner;
            hScanner.Register(this);
        }
    }

    protected override void OnDisable()
    {
        base.OnDisable();
        m_IsPotentialTarget = false;

        if (m_ScannerComponentAsset != null)
        {
            m_ScannerComponentAsset.Deregister(OnScannerChanged);
        }
        if (m_ScannerComponentAsset != null && m_ScannerComponentAsset.Get() != null)
        {
            var hScanner = m_ScannerComponentAsset.Get() as PzScanner;
            hScanner.Deregister(this);
        }
    }

    public void TriggerWaypointInteraction()
    {
        m_Complete.Invoke(this);
    }

    private System.Collections.IEnumerator DoScan(float fDelay)
    {
        // Waits fDelay seconds before handing this point to the scanner pool; disabling the object
        // stops the coroutine, so the pool is never called.
        yield return new WaitForSeconds(fDelay);
        if (m_ScannerObjectPoolAsset != null)
        {
            var hScannerPool = m_ScannerObjectPoolAsset.Get() as PzWaypointScannerPool;
            if (hScannerPool != null)
            {
                hScannerPool.OnScanned(this);
            }
        }
    }

    #region IPzScannable
    public void OnScanned(float fDelay)
    {
        // Replaced flow, instead rely on a series of coroutines based on grab the scanner component and object pool.
        StartCoroutine(DoScan(fDelay));
    }

    public bool IsScannable { get { return m_IsPotentialTarget; } }
    public Transform ScannableTransform { get { return transform; } }
    #endregion // IPzScannable
}
