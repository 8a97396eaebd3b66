/*
 * Keeps one on/off bit per value of an enum, packed 32 to an int: flag n is bit n & 31 of word n
 * >> 5. The constructor sizes the array from the enum's largest value, can start every bit on, and
 * then flips the listed flags. Only m_aFlags is serialized, so m_hType is not restored after
 * loading. The query methods read bits directly from the array.
 */
using UnityEngine;
using UnityEngine.Events;
using System;
using System.Linq;

//==================================================================================================================================================================================================
[Serializable]
public class FyFlags
{
    [SerializeField] private    int[]   m_aFlags;
    [NonSerialized]  public     Type    m_hType;

    public                      FyFlags(Type hType, bool bStartEnabled = false, params int[] aToggleFlags)
                                {
                                    m_hType         = hType;
                                    // Cast<int> expects an int-backed enum, and the indexing needs
                                    // non-negative values. Example: a largest value of 40 gives
                                    // (40 >> 5) + 1 = 2 words.
                                    int nMaxValue   = Enum.GetValues(m_hType).Cast<int>().Max();
                                    m_aFlags        = new int[(nMaxValue >> 5) + 1];
                                    if (bStartEnabled)
                                    {
                                        // -1 sets all 32 bits of each word, including bits above
                                        // the largest enum value.
                                        for (int i = 0; i < m_aFlags.Length; i++)
                                            m_aFlags[i] = -1;
                                    }
                                    // Listed flags are flipped with XOR, so they turn on from an
                                    // off start and off from an on start, and a flag listed twice
                                    // cancels out. Example: flag 37 flips bit 5 of word 1.
                                    foreach (int nFlag in aToggleFlags)
                                        m_aFlags[nFlag >> 5] ^= ((1) << (nFlag & 31));
                                }
    //==========================================================================================================================================================================================
    public          bool        IsOn(int nFlag)                                 { return (m_aFlags[nFlag >> 5] & ((1) << (nFlag & 31))) != 0; }
    public          bool        IsOff(int nFlag)                                { return !IsOn(nFlag); }
    /// <summary>
    /// AllOn and AllOff return false for an empty list rather than true. All four methods stop at
    /// the first flag that decides the answer.
    /// </summary>
    public          bool        AllOn(params int[] aFlags)                      { foreach (int nFlag in aFlags) if ((m_aFlags[nFlag >> 5] & ((1) << (nFlag & 31))) == 0) return false; return aFlags.Length > 0; }
    public          bool        AllOff(params int[] aFlags)                     { foreach (int nFlag in aFlags) if ((m_aFlags[nFlag >> 5] & ((1) << (nFlag & 31))) != 0) return false; return aFlags.Length > 0; }
    public          bool        AnyOn(params int[] aFlags)                      { foreach (int nFlag in aFlags) if ((m_aFlags[nFlag >> 5] & ((1) << (nFlag & 31))) != 0) return true; return false; }
    public          bool        AnyOff(params int[] aFlags)                     { foreach (int nFlag in aFlags) if ((m_aFlags[nFlag >> 5] & ((1) << (nFlag & 31))) == 0) return true; return false; }

    //==========================================================================================================================================================================================
    // Inspector help
    public static   float       s_fWidthAdjustment = 0;
}
