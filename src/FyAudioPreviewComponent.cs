/*
 * Static relay for previewing FMOD events by path. Callers ask to start or stop a preview, and
 * every registered handler receives the path with true to play or false to stop. With no handlers
 * registered, requests do nothing.
 */
using UnityEngine;

public static class FyAudioPreviewComponent
{
    public delegate void OnPreviewRequested(string sEventPath, bool bPlay);

    static OnPreviewRequested OnPreviewRequest = null;

    public static void RequestPreview(string sEventPath)
    {
        if (OnPreviewRequest != null)
        {
            OnPreviewRequest.Invoke(sEventPath, true);
        }
    }

    public static void RequestStop(string sEventPath)
    {
        if (OnPreviewRequest != null)
        {
            OnPreviewRequest.Invoke(sEventPath, false);
        }
    }

    public static void Register(OnPreviewRequested request)
    {
        OnPreviewRequest += request;
    }

    public static void Unregister(OnPreviewRequested request)
    {
        OnPreviewRequest -= request;
    }
}
