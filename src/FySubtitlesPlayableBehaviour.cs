using UnityEngine;
using UnityEngine.Playables;

/// <summary>
/// One clip's subtitle state. A clip either shows one fixed key once or follows timed entries from
/// a parsed subtitle asset as playback advances.
/// </summary>
[System.Serializable]
public class FySubtitlesPlayableBehaviour : PlayableBehaviour
{
    [FyToggle]
    public bool                     m_UseSRT;
    public FyStringKeyValueAsset    m_SubtitleKey;
    public FySubtitlesAsset         m_ParsedSRTSubtitle;

    private Transform               m_Origin;
    private bool                    m_HasShown;
    private float                   m_PlaybackTime;
    //SRT
    private FySubtitlesAsset.Entry  m_CurrentSubEntry;
    
    public override void ProcessFrame(Playable playable, FrameData data, object playerData)
    {
        // Time counts from this clip's own play start, because OnBehaviourPlay resets it to zero.
        m_PlaybackTime += data.deltaTime;
        // The track binds a Transform, which is passed on so the subtitle can be placed at that
        // origin.
        m_Origin = playerData as Transform;
        // The single subtitle is set only once per play; only a clip using the parsed asset
        // follows the timed path.
        if (!m_UseSRT && !m_HasShown)
        {
            SetSingleSubtitle();
            m_HasShown = true;
        }
        else if (m_UseSRT)
        {
            UpdateSRTTrack();
        }
    }

    public override void OnBehaviourPlay(Playable playable, FrameData data)
    {
        // When only one source is assigned, it overrides the inspector toggle. When both or
        // neither are assigned, the toggle stands.
        if (m_SubtitleKey == null && m_ParsedSRTSubtitle != null)
        {
            m_UseSRT = true;
        }
        else if (m_ParsedSRTSubtitle == null && m_SubtitleKey != null)
        {
            m_UseSRT = false;
        }
        
        m_PlaybackTime = 0;
        m_HasShown = false;
    }

    public override void OnBehaviourPause(Playable playable, FrameData data)
    {
        // Pausing or leaving the clip always removes whatever subtitle is showing, so the cached
        // entry is forgotten too and is set again when playback comes back to it.
        ClearSubtitle();
        m_CurrentSubEntry = null;
    }

    void SetSingleSubtitle()
    {
        if (SubtitleManager.Instance != null)
            SubtitleManager.Instance.SetSubtitleAt(m_SubtitleKey, m_Origin);
    }
    void UpdateSRTTrack()
    {
        if (m_ParsedSRTSubtitle != null && SubtitleManager.Instance != null)
        {
            // The manager is only called when the entry changes by reference, so it is not reset
            // on every frame.
            var previousEntry = m_CurrentSubEntry;
            m_CurrentSubEntry = m_ParsedSRTSubtitle.GetEntryAtTime(m_PlaybackTime);

            // Subtitle has changed
            if (!ReferenceEquals(m_CurrentSubEntry, previousEntry))
            {
                // If it's a valid subtitle
                if (m_CurrentSubEntry != null)
                    SubtitleManager.Instance.SetSubtitleAt(m_CurrentSubEntry.m_KeyValueAsset, m_Origin);
                else
                    SubtitleManager.Instance.SetSubtitle(null); // gap in subtitles: remove current
            }
        }
    }
    
    void ClearSubtitle()
    {
        if (SubtitleManager.Instance != null)
            SubtitleManager.Instance.SetSubtitle(null);
    }
}
