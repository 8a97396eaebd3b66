/*
 * Holds a default scene name and an ordered list of level definitions as a Unity asset; GetLevel
 * indexes that list directly, so an index outside it throws.
 */
using UnityEngine;
using System.Collections.Generic;
using Object = UnityEngine.Object;

[CreateAssetMenu(fileName = "BuildList-Definition", menuName = "Fantastic, yes/Level Management/Build List Definition", order = 1020)]
public class PzBuildListDefinitionAsset : ScriptableObject
{

    [SerializeField] string m_DefaultScene;
    [SerializeField] List<PzLevelDefinitionAsset> m_LevelDefinitions;

    public PzLevelDefinitionAsset GetLevel(int iLevel)
    {
        return m_LevelDefinitions[iLevel];
    }

    public string DefaultScene { get { return m_DefaultScene; } }

    public List<PzLevelDefinitionAsset> LevelDefinitions { get { return m_LevelDefinitions; } }
}
