/*
 * Marks an object as scannable, exposing its transform and a scan callback that receives a delay.
 */
using UnityEngine;

public interface IPzScannable
{
    bool IsScannable { get; }

    Transform ScannableTransform { get; }

    void OnScanned(float fDelay);
}
