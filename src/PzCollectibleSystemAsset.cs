/*
 * Coordinates collectible media playback. The scene's fullscreen video player registers itself
 * here on enable, and RegisterAudioPlayer supplies the audio player. Each play request first stops
 * any current media, then usually marks the collectible as collected in the serialization asset.
 * OnCollectibleShown listeners receive the collectible, its segment's name, its index in that
 * segment and the media length in seconds. For video, that report waits in a coroutine on the
 * video player until the player reports a finite duration. While the asset is enabled, any event
 * in the stop collection stops all media.
 */
using System;
using FMOD.Studio;
using FMODUnity;
using UnityEngine;
using Random = UnityEngine.Random;

[CreateAssetMenu(menuName = "Fantastic, yes/Pz Framework/Collectibles/Collectible System Asset")]
public class PzCollectibleSystemAsset : ScriptableObject, IFyEventListener
{
    /// <summary>
    /// Groups collectibles under a segment name. The array index is the position reported to
    /// OnCollectibleShown, and GetCollectedCount selects a segment by its index in m_Segments.
    /// </summary>
    [Serializable]
    public class CollectiblesSegment
    {
        public FyStringKeyValueAsset m_SegmentName;
        public Collectible[] m_Collectibles = new Collectible[0];
    }

    /// <summary>
    /// Arguments are the collectible, its segment name, its index within that segment and the media
    /// length in seconds. It is raised only when the collectible is found in some segment.
    /// </summary>
    public event Action<Collectible, FyStringKeyValueAsset, int, float> OnCollectibleShown;

    /// <summary>
    /// Filled at runtime by RegisterVideoPlayer and RegisterAudioPlayer. Both must be set before
    /// any play or stop call, since they are used without null checks.
    /// </summary>
    [SerializeField, FyReadOnly] private PzFullscreenVideoPlayer m_VideoPlayer;
    [SerializeField, FyReadOnly] private PzAudioCollectiblePlayer m_AudioPlayer;

    [SerializeField] private CollectiblesSegment[] m_Segments = new CollectiblesSegment[0];
    [SerializeField] private PzGameSerializationAsset m_SerializationAsset;

    [Tooltip("Collection of events that will cause any currently playing media to stop.")]
    [SerializeField] private FyCollection m_StopEvents = new FyCollection(typeof(FyEventAsset));

    [Tooltip("Event raised whenever media is stopped.")]
    [SerializeField] private FyEventAsset m_OnStopMediaEvent;

    /// <summary>
    /// Raised after StopAllMedia whenever PlayVideo or PlayAudio starts new media.
    /// </summary>
    [Tooltip("Event raised whenever media is stopped.")]
    [SerializeField] private FyEventAsset m_OnStartMediaEvent;

    /// <summary>
    /// Invoked only when a collectible goes from not collected to collected.
    /// </summary>
    [SerializeField] private FyEventAsset m_OnNewCollectible;

    /// <summary>
    /// Set true when audio is played through the UI path, and reset to false by every StopAudio.
    /// </summary>
    [SerializeField] FyBooleanAsset m_InspectingAudioUI;

    public CollectiblesSegment[] Segments => m_Segments;

    public PzFullscreenVideoPlayer FullScreenVideoPlayer => m_VideoPlayer;
    public PzAudioCollectiblePlayer AudioCollectiblePlayer => m_AudioPlayer;

    /// <summary>
    /// Remembered so that DelayedInvoke, which finishes frames later, reports the video that was
    /// requested.
    /// </summary>
    VideoCollectible m_CurrentVideoCollectible;

    void OnEnable() {
        // Registering here and deregistering the same collection in OnDisable keeps each event's
        // listener list balanced.
        foreach (FyEventAsset stopEvent in m_StopEvents) {
            stopEvent.Register(this);
        }
    }

	private void OnDisable()
	{
        foreach (FyEventAsset stopEvent in m_StopEvents) {
            stopEvent.Deregister(this);
        }

 	}
    
	public void RegisterVideoPlayer(PzFullscreenVideoPlayer videoPlayer)
    {
        m_VideoPlayer = videoPlayer;
    }

    public void RegisterAudioPlayer(PzAudioCollectiblePlayer audioPlayer)
    {
        m_AudioPlayer = audioPlayer;
    }


    public void StopAllMedia()
    {
        StopVideo();
        StopAudio();

        if (m_OnStopMediaEvent != null)
            m_OnStopMediaEvent.Invoke();
    }


    /// <summary>
    /// OnTransitionEnded runs the transition callback stored by the player's Play, which is
    /// DelayedInvokeShow when PlayVideo waited. It also clears the waiting flag so
    /// WaitForTransitionCR starts playback; a DelayedInvoke coroutine is started here as well.
    /// </summary>
    public void PlayVideoPostTransition() {
		m_VideoPlayer.OnTransitionEnded();
		m_VideoPlayer.StartCoroutine(DelayedInvoke());
	}

    /// <summary>
    /// Coroutines run on the video player because a ScriptableObject has no StartCoroutine.
    /// </summary>
    void DelayedInvokeShow() {
        m_VideoPlayer.StartCoroutine(DelayedInvoke());
    }
    /// <summary>
    /// Waits one frame at a time while Duration is NaN or infinite, so listeners get a usable
    /// length.
    /// </summary>
    System.Collections.IEnumerator DelayedInvoke() {
        while(float.IsNaN(m_VideoPlayer.Duration) || float.IsInfinity(m_VideoPlayer.Duration)) {
            yield return null;
        }

        InvokeCollectibleShown(m_CurrentVideoCollectible, m_VideoPlayer.Duration);
    }

    public void PlayVideo(VideoCollectible videoCollectible, bool waitForTransition = true, Action<VideoCollectible> onEndedCallback = null)
    {
        // A request for a collectible that is already playing, or still waiting for its
        // transition, is ignored rather than restarted.
        if (m_VideoPlayer.IsPlayingVideoCollectible(videoCollectible))
            return;

        m_CurrentVideoCollectible = videoCollectible;

  
        // Stopping the previous video runs its ended callback through OnVideoEnd, and also resets
        // the audio inspection flag.
        StopAllMedia();

        if (m_OnStartMediaEvent != null)
            m_OnStartMediaEvent.Invoke();

        // The video counts as collected as soon as it is requested, even before a transition
        // finishes.
        UnlockCollectible(videoCollectible);

        // With a transition, DelayedInvokeShow is handed over as the transition callback, so the
        // shown report begins only when OnTransitionEnded runs. Without one, playback and the
        // report coroutine both start now.
        if (waitForTransition) {
            m_VideoPlayer.Play(videoCollectible, waitForTransition, onEndedCallback, DelayedInvokeShow);
        }
		else {
            m_VideoPlayer.Play(videoCollectible, waitForTransition, onEndedCallback);
            DelayedInvokeShow();
        }
    }

    public void StopVideo()
    {
        m_VideoPlayer.Stop();
    }

    /// <summary>
    /// bUI marks playback from the UI. The same-collectible guard applies only outside the UI, so
    /// UI requests always restart the audio.
    /// </summary>
    public void PlayAudio(AudioCollectible audioCollectible, Transform location, bool bUI = false, Action<AudioCollectible> onEndedCallback = null)
    {
        if (m_AudioPlayer.IsPlayingAudioCollectible(audioCollectible) && !bUI)
            return;

        StopAllMedia();

        if (m_OnStartMediaEvent != null)
            m_OnStartMediaEvent.Invoke();

        m_AudioPlayer.Play(audioCollectible, location, onEndedCallback);
        // UI playback reports the clip as shown and sets the inspecting flag instead of unlocking
        // it; world playback only unlocks.
        if (bUI) {
            EventDescription fmodEventDescription = RuntimeManager.GetEventDescription(audioCollectible.AudioEvent);
            int duration = 0;
            // FMOD reports the event length in milliseconds, so 2500 becomes 2.5 seconds below.
            fmodEventDescription.getLength(out duration);              
            InvokeCollectibleShown(audioCollectible, duration / 1000f);
            m_InspectingAudioUI.SetValue(true);
        }else
            UnlockCollectible(audioCollectible);
    }

	public void StopAudio()
    {
        m_AudioPlayer.Stop();
        m_InspectingAudioUI.SetValue(false);
    }

    /// <summary>
    /// Called by any registered stop event; the arguments are not used.
    /// </summary>
    public void OnEvent(FyEventAsset hAsset, Component hTriggeredBy)
	{
        StopAllMedia();
	}

    /// <summary>
    /// Checking before setting makes the new-collectible event fire once per collectible, while
    /// SetCollected runs every time.
    /// </summary>
    public void UnlockCollectible(Collectible collectible) {
        if (!m_SerializationAsset.IsCollected(collectible)) {
            m_OnNewCollectible.Invoke();
        }
        m_SerializationAsset.SetCollected(collectible);
    }

    /// <summary>
    /// level indexes m_Segments, so a value outside the array throws. The result counts the
    /// collected entries of that one segment.
    /// </summary>
    public int GetCollectedCount(int level) {
        int count = 0;
        foreach (Collectible c in Segments[level].m_Collectibles) {
            if (m_SerializationAsset.IsCollected(c)) {
                count++;
            }
        }
        return count;
    }
    /// <summary>
    /// Searches the segments in order and matches by reference, reporting the first match only. For
    /// example, the third entry of the second segment reports index 2 with that segment's name. It
    /// returns at once when nobody is subscribed.
    /// </summary>
    void InvokeCollectibleShown(Collectible collectible, float fDuration) {
        if (OnCollectibleShown == null)
            return;
        foreach(CollectiblesSegment segment in Segments) {
            for (int i = 0; i < segment.m_Collectibles.Length; i++) {
                if (segment.m_Collectibles[i] == collectible) {
                    OnCollectibleShown(collectible, segment.m_SegmentName, i, fDuration);
                    return;
                }
            }
        }
    }
}
