/*
 * Stores localized strings under a 64-bit key built from a category hash and an id hash, with a
 * dictionary from key to array index built lazily on the first lookup. Any change that moves
 * entries, adds them or alters their keys clears m_bMapInitialized, so the next GetEntry rebuilds
 * the map. CountParameters and ParseParameter work on ${...} placeholders inside the stored text.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "NewStringTable", menuName = "Example Studio/Localization/String Table", order = 1020)]
public class FyStringTableAsset : ScriptableObject
{
    [System.Serializable]
    public class Entry
    {
        public ulong   m_Key;
        public string  m_Value;
        /// <summary>
        /// Number of ${...} placeholders in m_Value, filled in by SetEntry through CountParameters.
        /// </summary>
        public int     m_Parameters;
    }

    public string[] m_Categories;
    public string[] m_Ids;
    public Entry[]  m_Entries;

    private bool                      m_bMapInitialized = false;
    /// <summary>
    /// Maps a key to its index in m_Entries; valid only while m_bMapInitialized is true.
    /// </summary>
    private Dictionary<ulong, int>    m_aMap = new Dictionary<ulong, int>();

    /// <summary>
    /// Cleared on load so the map is rebuilt from the serialized entries.
    /// </summary>
    private void OnEnable()
    {
        m_bMapInitialized = false;
    }

    public void Remap()
    {
        m_bMapInitialized = false;
    }
    public int GetEntry(string sCategory, string sId)
    {
        int nEntry;
        // Key layout: the category hash in the upper 32 bits plus the id hash, taken unsigned so
        // a negative one leaves the upper bits alone, matching SetEntry.
        ulong nKey = ((ulong)(uint)sCategory.GetHashCode() << 32) + (uint)sId.GetHashCode();

        BuildMap();
        // Returns the entry's index, or -1 when no entry has the key.
        return m_aMap.TryGetValue(nKey, out nEntry) ? nEntry : -1;
    }
    public void RemoveEntry(string sCategory, string sId)
    {
        int nEntry = GetEntry(sCategory, sId);
        if(nEntry < 0)
            return;

        // Removing an entry shifts the later ones down, which makes the cached indices stale, so
        // the map is marked for rebuild.
        FyTypes.ArrayRemoveAt(ref m_Entries, nEntry);
        m_bMapInitialized = false;
    }
    public void SetEntry(string sCategory, string sId, string sValue)
    {
        int nEntry = GetEntry(sCategory, sId);
        if(nEntry < 0)
        {
            // The old length is taken as the index of the appended entry. The map is marked stale
            // because it does not yet hold this entry.
            nEntry = (m_Entries == null) ? 0 : m_Entries.Length;
            FyTypes.ArrayAppend(ref m_Entries, new FyStringTableAsset.Entry(), false);
            m_bMapInitialized = false;
        }

        m_Entries[nEntry].m_Key = ((ulong)(uint)sCategory.GetHashCode() << 32) + (uint)sId.GetHashCode();
        m_Entries[nEntry].m_Value = sValue;
        m_Entries[nEntry].m_Parameters = CountParameters(sValue);
    }
    /// <summary>
    /// Selects entries whose key, masked with nMask, equals nOldKey. A zero nNewKey deletes them;
    /// otherwise the masked bits are replaced. With mask 0xFFFFFFFF00000000, old 0x0000000500000000
    /// and new 0x0000000900000000, key 0x0000000500000007 becomes 0x0000000900000007. A zero
    /// nOldKey changes nothing.
    /// </summary>
    public void ModifyEntryKeys(ulong nOldKey, ulong nNewKey, ulong nMask)
    {
        if(nOldKey == 0ul)
            return;

        if(nNewKey == 0ul)
        {
            List<FyStringTableAsset.Entry> newEntryList = new List<FyStringTableAsset.Entry>(m_Entries.Length);
            foreach(FyStringTableAsset.Entry e in m_Entries)
            {
                if((e.m_Key & nMask) == nOldKey)
                    continue;

                newEntryList.Add(e);
            }
            m_Entries = newEntryList.ToArray();
        }
        else
        {
            foreach(FyStringTableAsset.Entry e in m_Entries)
            {
                if((e.m_Key & nMask) != nOldKey)
                    continue;

                // Entry is a class, so assigning through the loop variable changes the stored
                // entry.
                e.m_Key = (e.m_Key & ~nMask) | nNewKey;
            }
        }

        m_bMapInitialized = false;
    }
    /// <summary>
    /// Counts each closed ${...}, nested ones included, so "${a${b}}" gives 2. A "}" with no open
    /// placeholder is skipped. A "${" with no "}" after it, or a placeholder still open at the end,
    /// logs an error, and the count so far is returned.
    /// </summary>
    public static int CountParameters(string sText)
    {
        int nParameters = 0;

        int nIndex = 0;
        int nNest = 0;
        while(nIndex < sText.Length)
        {
            int nIndexStart   = sText.IndexOf("${", nIndex);
            int nIndexEnd     = sText.IndexOf("}", nIndex);
            if(nIndexStart < 0 && nIndexEnd < 0)
                break;

            if(nIndexStart >= 0 && nIndexEnd < 0)
            {
                Debug.LogError("Invalid parameter formatting!");
                break;
            }

            // An opening marker found before the next closer deepens the nesting and the scan
            // resumes after it; otherwise the closer ends one open placeholder.
            if(nIndexStart >= 0 && nIndexEnd >= 0 && nIndexStart < nIndexEnd)
            {
                ++nNest;    nIndex = nIndexStart + 2;
            }
            else if(nIndexEnd >= 0 && nNest > 0)
            {
                --nNest;    ++nParameters;  nIndex = nIndexEnd + 1;
            }
            else
            {
                nIndex = nIndexEnd + 1;
            }
        }

        if(nNest > 0)
            Debug.LogError("Invalid parameter formatting!");

        return nParameters;
    }
    /// <summary>
    /// Splits the text around the innermost placeholder of the first closed one. For "Hi ${a${b}}!"
    /// it gives sLeft "Hi ${a", sParameter "b" and sRight "}!". With no placeholder it logs an
    /// error and leaves the ref strings unchanged.
    /// </summary>
    public static void ParseParameter(string sText, ref string sLeft, ref string sParameter, ref string sRight)
    {
        int nStart = sText.IndexOf("${");
        int nEnd = sText.IndexOf('}', nStart + 2);
        if(nStart < 0 || nEnd < 0)
        {
            Debug.LogError("No parameter found!");  return;
        }

        // Moves nStart to the last "${" that still lies before nEnd, so the innermost parameter is
        // the one taken.
        int nNextStart = sText.IndexOf("${", nStart + 2, nEnd - nStart - 2);
        while(nNextStart >= 0)
        {
            nStart      = nNextStart;
            nNextStart  = sText.IndexOf("${", nStart + 2, nEnd - nStart - 2);
        }

        sLeft       = sText.Substring(0, nStart);
        sParameter  = sText.Substring(nStart + 2, nEnd - nStart - 2);
        sRight      = sText.Substring(nEnd + 1, sText.Length - nEnd - 1);
    }

    private void BuildMap()
    {
        if(m_bMapInitialized == true)
            return;

        m_bMapInitialized = true;
        m_aMap.Clear();
        if(m_Entries == null)
            return;

        for(int i = 0; i < m_Entries.Length; ++i)
        {
            // Dictionary.Add throws on a repeated key, so no two entries may share a key.
            m_aMap.Add(m_Entries[i].m_Key, i);
        }

        return;
    }
}
