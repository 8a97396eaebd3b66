/*
 * Holds timed subtitle entries and returns the one visible at a given time.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "NewSubtitles", menuName = "Example Studio/Localization/Subtitles", order = 1020)]
public class FySubtitlesAsset : ScriptableObject
{
    [System.Serializable]
    public class Entry
    {
        public double                   m_TimeShow;
        public double                   m_TimeHide;
        public string                   m_Key;
        public FyStringKeyValueAsset    m_KeyValueAsset;

        public Entry(double fTimeShow, double fTimeHide, string sKey)
        {
            m_TimeShow = fTimeShow; m_TimeHide = fTimeHide; m_Key = sKey;
        }
    }

    public FySubtitlesAsset.Entry[] m_Entries;

    /// <summary>
    /// Linear scan that returns the first entry whose show and hide times strictly surround dTime.
    /// An entry is therefore not returned at exactly its show or hide time, and null comes back
    /// when nothing matches.
    /// </summary>
    public FySubtitlesAsset.Entry GetEntryAtTime(double dTime)
    {
        for(int i = 0; i < m_Entries.Length; ++i)
        {
            if(m_Entries[i].m_TimeShow < dTime && m_Entries[i].m_TimeHide > dTime)
                return m_Entries[i];
        }

        return null;
    }
}
