/*
 * Captures the whole screen as a PNG into a static byte array that other code reads. The caller
 * must run the coroutine, and a new capture replaces any earlier one with a warning.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Collections;

namespace SRDebugger.Internal
{
    public class BugReportScreenshotUtil 
    {
        public static byte[] ScreenshotData;

        public static IEnumerator ScreenshotCaptureCo()
        {
            if (ScreenshotData != null)
            {
                Debug.LogWarning("[SRDebugger] Warning, overriding existing screenshot data.");
            }

            // Waiting until the end of the frame means ReadPixels reads the finished rendered
            // frame.
            yield return new WaitForEndOfFrame();

            var tex = new Texture2D(Screen.width, Screen.height, TextureFormat.RGB24, false);
            tex.ReadPixels(new Rect(0, 0, Screen.width, Screen.height), 0, 0);
            tex.Apply();

            ScreenshotData = tex.EncodeToPNG();

            UnityEngine.Object.Destroy(tex);
        }
    }
}
