using UnityEngine;

/// <summary>
/// Scene component that shows the current subtitle line through the game's FySubtitle. Players of
/// video, audio and cutscenes reach it through Instance; a null line clears the text. SetSubtitleAt
/// keeps the line over a world object through UIWorldPosition, when one is wired.
/// </summary>
public class SubtitleManager : MonoBehaviour
{
    public static SubtitleManager Instance { get; private set; }

    public FySubtitle m_Subtitle;
    public UIWorldPosition m_WorldPosition;

    private void Awake()
    {
        Instance = this;
    }

    private void OnDestroy()
    {
        if (Instance == this)
            Instance = null;
    }

    public void SetSubtitle(FyStringKeyValueAsset subtitle)
    {
        SetSubtitleAt(subtitle, null);
    }

    public void SetSubtitleAt(FyStringKeyValueAsset subtitle, Transform origin)
    {
        if (m_WorldPosition != null)
        {
            m_WorldPosition.enabled = origin != null;
            if (origin != null)
                m_WorldPosition.m_ObjectInWorldSpace = origin.gameObject;
        }
        m_Subtitle.SetSubtitle(subtitle);
    }
}
