/*
 * Builds a level-select menu at Start. It makes one button prefab instance per build-list
 * definition, labels it with the display name key or else the asset name, and maps its
 * FyInteractionPress to that definition. When the registered event fires, the triggering button is
 * looked up and its level is loaded with the loading screen turned on.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class DebugSceneSelector : MonoBehaviour, IFyEventListener
{
    public PzBuildListDefinitionAsset m_BuildList;
    public PzLevelSystemAsset m_LevelSystem;
    public FyEventAsset m_LevelButtonPressedEvent;
    public GameObject m_LevelButtonPrefab;
    public Transform m_LayoutParent;

    private Dictionary<FyInteractionPress, PzLevelDefinitionAsset> m_ButtonsLookup = new Dictionary<FyInteractionPress, PzLevelDefinitionAsset>();

    public void Start()
    {
        m_LevelButtonPressedEvent.Register(this);
        GenerateLevelSelect();
    }

    private void OnDestroy()
    {
        m_LevelButtonPressedEvent.Deregister(this);
    }

    private void GenerateLevelSelect()
    {

        foreach(var definition in m_BuildList.LevelDefinitions)
        {
            GameObject buttonGo = Instantiate(m_LevelButtonPrefab, m_LayoutParent);
            
            buttonGo.GetComponentInChildren<Text>().text = (definition.m_DisplayName != null) ? definition.m_DisplayName.Key : definition.name;
            m_ButtonsLookup.Add(buttonGo.GetComponentInChildren<FyInteractionPress>(), definition);            
        }
    }

    public void OnEvent(FyEventAsset hAsset, Component hTriggeredBy)
    {
        FyInteractionPress button = hTriggeredBy as FyInteractionPress;
        m_LevelSystem.UsingLoadingScreen = true;
        // The trigger must be one of the generated press components; any other component makes
        // this lookup throw.
        m_LevelSystem.LoadDefinition(m_ButtonsLookup[button], true);

    }
}
