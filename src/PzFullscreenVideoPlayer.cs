/*
 * Drives the fullscreen collectible viewer. It registers itself with the collectible system on
 * enable, then plays a video together with its audio event, showing the canvas and hiding the HUD.
 * When a transition is pending, Play only records the request, and a coroutine waits until
 * OnTransitionEnded clears the waiting flag before replaying without a wait. Stop and OnVideoEnd
 * restore the HUD, hide the canvas and fire the stored ended callback once for the collectible
 * that was playing.
 */
using System;
using System.Collections;
using FMOD.Studio;
using FMODUnity;
using UnityEngine;
using UnityEngine.UI;

public class PzFullscreenVideoPlayer : MonoBehaviour
{
    [SerializeField] private PzCollectibleSystemAsset m_CollectibleSystemAsset;
    [SerializeField] private FyVideoPlayer m_VideoPlayer;
    [SerializeField] private Canvas m_ViewerCanvas;
    [SerializeField] private FyBooleanAsset m_HudVisibilityAsset;
    [SerializeField] private StudioEventEmitter m_StudioEventEmitter;
    [SerializeField] AndroidRegisterBackButton m_AndroidRegisterBackButton;

    FyAudioEventInstance m_EventInstance;

    VideoCollectible m_videoCollectible;

    Action<VideoCollectible> m_OnEndedCallback;
    bool m_IsWaitingForTransition = false;

    IEnumerator m_WaitForTransitionCoroutine;
    Action m_OnTransitionCallback;

    public float Duration => m_VideoPlayer.Duration;
    
    void Reset()
    {
        m_CollectibleSystemAsset = FyTypes.FindFirstAsset<PzCollectibleSystemAsset>();

    }

    void OnEnable()
    {
        m_CollectibleSystemAsset.RegisterVideoPlayer(this);
    }

    private void OnDisable()
    {
        Stop();
    }

	public void Play(VideoCollectible videoCollectible, bool waitForTransition = false, Action<VideoCollectible> onEndedCallback = null, Action onTransitionCallback = null)
    {
        m_videoCollectible = videoCollectible;
        // A null callback leaves the previous one in place rather than clearing it.
        if (onEndedCallback != null)
            m_OnEndedCallback = onEndedCallback;

        m_IsWaitingForTransition = waitForTransition;
        // Replaced on every call; the replay from WaitForTransitionCR passes none, so it clears
        // the callback.
        m_OnTransitionCallback = onTransitionCallback;

        if (m_IsWaitingForTransition)
        {
            // Only one wait runs at a time, and a newer transition request cancels the older wait.
            if (m_WaitForTransitionCoroutine != null)
                StopCoroutine(m_WaitForTransitionCoroutine);

            m_WaitForTransitionCoroutine = WaitForTransitionCR(videoCollectible, onEndedCallback);
            StartCoroutine(m_WaitForTransitionCoroutine);
        }
        else
        {
            m_HudVisibilityAsset.SetValue(false);
            m_EventInstance = new FyAudioEventInstance(videoCollectible.AudioEvent, transform);

            m_StudioEventEmitter.Play();
            m_ViewerCanvas.enabled = true;

            m_VideoPlayer.SetAssets(videoCollectible.VideoPath, videoCollectible.SubtitlesAsset);
            m_VideoPlayer.Prepare();
            m_VideoPlayer.Play();
            m_EventInstance.Play();

            if (m_AndroidRegisterBackButton != null)
            {
                m_AndroidRegisterBackButton.Register();
            }
        }
	}

	/// <summary>
	/// Runs the callback before clearing the flag; the waiting coroutine notices the change no
	/// earlier than its next frame.
	/// </summary>
	public void OnTransitionEnded()
	{
		if (m_OnTransitionCallback != null)
            m_OnTransitionCallback();

        m_IsWaitingForTransition = false;
	}

	IEnumerator WaitForTransitionCR(VideoCollectible videoCollectible, Action<VideoCollectible> onEndedCallback = null)
    {
        while (m_IsWaitingForTransition)
            yield return null;

        if (videoCollectible != null)
        {
            // Replays with no wait, which takes the direct branch and starts video and audio.
            Play(videoCollectible, false, onEndedCallback);
        }
    }

    public void Stop()
    {
        // When the inner player is inactive, nothing runs here, including the ended callback and
        // the back-button deregistration.
        if (!m_VideoPlayer.isActiveAndEnabled)
            return;
        
        m_VideoPlayer.Stop();
        if (m_EventInstance != null)
            m_EventInstance.Stop();
        
        OnVideoEnd();

        if (SubtitleManager.Instance != null)
            SubtitleManager.Instance.SetSubtitle(null);

        if (m_AndroidRegisterBackButton != null)
        {
            m_AndroidRegisterBackButton.Deregister();
        }
    }

    /// <summary>
    /// Clears the callback and collectible before calling it, so each callback runs at most once per
    /// video.
    /// </summary>
    public void OnVideoEnd()
    {
        m_StudioEventEmitter.Stop();
        m_ViewerCanvas.enabled = false;
        m_HudVisibilityAsset.SetValue(true);

        // Copying to locals first means a callback that starts a new video sets fresh fields, and
        // this method does not clear them afterwards.
        Action<VideoCollectible> onEnded = m_OnEndedCallback;
        VideoCollectible endedCollectible = m_videoCollectible;
        m_OnEndedCallback = null;
        m_videoCollectible = null;

        if (onEnded != null)
            if (endedCollectible != null)
                onEnded(endedCollectible);
    }

    public bool IsPlayingVideoCollectible(VideoCollectible videoCollectible)
    {
        // Also true while waiting for the transition, so a pending video counts as playing for the
        // collectible system's guard.
        return m_videoCollectible == videoCollectible && ((m_VideoPlayer.IsPlaying) || m_IsWaitingForTransition);
    }


}
