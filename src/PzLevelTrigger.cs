/*
 * Scene component that asks the level system to load or unload one definition, first setting
 * whether a loading screen is used; an invoke always loads.
 */
using UnityEngine;

public class PzLevelTrigger : MonoBehaviour, IFyInvoke
{

	public PzLevelSystemAsset m_LevelSystem;

	public PzLevelDefinitionAsset m_Definition;
    public bool m_UnloadOthers;
    public bool m_UseLoadingScreen;

    private void Reset()
    {
        m_LevelSystem = FyTypes.FindFirstAsset<PzLevelSystemAsset>();
    }

    public void TriggerLevelLoad()
    {
        m_LevelSystem.UsingLoadingScreen = m_UseLoadingScreen;
        // m_UnloadOthers chooses between replacing all loaded definitions and adding this one
        // alongside them.
        m_LevelSystem.LoadDefinition(m_Definition, m_UnloadOthers);
    }

    public void TriggerLevelUnload()
    {
        m_LevelSystem.UsingLoadingScreen = m_UseLoadingScreen;
        m_LevelSystem.UnloadDefinition(m_Definition);
    }

    public void OnInvoke(Component hFrom)
    {
        TriggerLevelLoad();
    }
}
