/*
 * Asset whose only data is the integer m_Rank.
 */
using System;
using UnityEngine;

[CreateAssetMenu(fileName = "NewEnum", menuName = "Weldalia/Enum", order = 1120)]
public class FyEnumAsset : ScriptableObject
{
    public int m_Rank;
}
