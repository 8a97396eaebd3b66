/*
 * Plays one audio collectible at a time as an FMOD event at a given transform, shows its timed
 * subtitles and reports the end through an optional callback. Play resets the subtitle clock and
 * starts the event. Update detects the end as a fall of IsPlaying and steps through the subtitle
 * entries by elapsed time. Stop and the natural end both go through OnAudioEnded.
 */
using UnityEngine;
using FMODUnity;
using System;

public class PzAudioCollectiblePlayer : MonoBehaviour
{
    private static PzAudioCollectiblePlayer s_CurrentPlayer;

    [SerializeField]
    private PzCollectibleSystemAsset m_CollectibleSystemAsset;

    private FyAudioEventInstance m_EventInstance;
    private Transform m_AudioLocation;

    private FySubtitlesAsset m_SubtitlesAsset;
    private AudioCollectible m_AudioCollectible;
    private float m_CurrentTime;
    private int m_CurrentSubtitleIndex;
    private bool m_ShouldRefresh;

    Action<AudioCollectible> m_OnEndedCallback;

    private bool m_WasPlaying;

    private void OnValidate()
    {
        // Each time the component is validated in the editor, the field is overwritten with
        // FyTypes.FindFirstAsset's result.
        m_CollectibleSystemAsset = FyTypes.FindFirstAsset<PzCollectibleSystemAsset>();
    }

    private void OnEnable()
    {
        m_CollectibleSystemAsset.RegisterAudioPlayer(this);
    }

    private void OnDisable()
    {
        Stop();
    }

    private void Update()
    {
        // Check if audio on current player has ended
        if (m_EventInstance != null)
        {
            // The end counts only as playing last frame but not now, so an event that never
            // reports playing does not end here.
            if (!m_EventInstance.IsPlaying && m_WasPlaying)
            {
                OnAudioEnded();
            }

            // OnAudioEnded nulls the instance, hence the second check.
            if (m_EventInstance != null)
            {
                m_WasPlaying = m_EventInstance.IsPlaying;
            }
            else
            {
                m_WasPlaying = false;
            }
        }

        // Handle subtitles
        if (m_SubtitlesAsset == null || m_SubtitlesAsset.m_Entries.Length == 0)
        {
            return;
        }

        FySubtitlesAsset.Entry[] subtitles = m_SubtitlesAsset.m_Entries;

        if (m_CurrentSubtitleIndex >= subtitles.Length)
        {
            m_CurrentSubtitleIndex = 0;
        }

        // An entry shows once while the clock is inside its window; for example, with show 1.0 and
        // hide 3.0 it appears on the first frame at 1.0 or later.
        if (m_ShouldRefresh && m_CurrentTime >= subtitles[m_CurrentSubtitleIndex].m_TimeShow && m_CurrentTime < subtitles[m_CurrentSubtitleIndex].m_TimeHide)
        {
            if (SubtitleManager.Instance != null)
            {
                SubtitleManager.Instance.SetSubtitleAt(subtitles[m_CurrentSubtitleIndex].m_KeyValueAsset, m_AudioLocation);
            }

            m_ShouldRefresh = false;
        }
        else if (m_CurrentTime >= subtitles[m_CurrentSubtitleIndex].m_TimeHide)
        {
            if (SubtitleManager.Instance != null)
            {
                SubtitleManager.Instance.SetSubtitle(null);
            }

            // After the hide time the subtitle is cleared and the next entry is armed, so a window
            // passed within a single frame is never shown.
            m_ShouldRefresh = true;
            m_CurrentSubtitleIndex++;
        }
        // The clock advances after the checks, so the first frame tests time 0.
        m_CurrentTime += Time.deltaTime;
    }

    public void Play(AudioCollectible audioCollectible, Transform location, Action<AudioCollectible> onEndedCallback = null)
    {
        m_AudioCollectible = audioCollectible;

		if (onEndedCallback != null)
		{
            m_OnEndedCallback = onEndedCallback;
		}

        // Reset subtitle info
        m_CurrentTime = 0.0f;
        m_CurrentSubtitleIndex = 0;
        m_ShouldRefresh = true;
        m_WasPlaying = false;

        // Start AudioEvent
        m_EventInstance = new FyAudioEventInstance(audioCollectible.AudioEvent, location);
        m_EventInstance.Play();

        // Set subtitles
        m_SubtitlesAsset = audioCollectible.SubtitlesAsset;
        m_AudioLocation = location;
        s_CurrentPlayer = this;
    }

    public void Stop()
    {
        if (m_EventInstance != null)
        {
            m_EventInstance.Stop();
        }
        OnAudioEnded();
    }

    private void OnAudioEnded()
    {
        // The callback is cleared before use, so it runs at most once per Play and a Play it makes
        // keeps its own.
        Action<AudioCollectible> onEnded = m_OnEndedCallback;
        m_OnEndedCallback = null;

        m_EventInstance = null;
        m_SubtitlesAsset = null;

        // Remove subtitle
        if (SubtitleManager.Instance != null)
        {
            SubtitleManager.Instance.SetSubtitle(null);
        }

        // Call callback
        if (onEnded != null && m_AudioCollectible != null)
        {
            // Runs after the state is cleared, so a callback that calls Play starts from a reset
            // player.
            onEnded(m_AudioCollectible);
        }
    }

    /// <summary>
    /// True only while this player's event is playing and it holds this same collectible reference.
    /// </summary>
    public bool IsPlayingAudioCollectible(AudioCollectible audioCollectible)
    {
        // Is playing the same collectible
        return m_EventInstance != null && m_EventInstance.IsPlaying && m_AudioCollectible == audioCollectible;
    }
}
