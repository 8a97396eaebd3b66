/*
 * Describes a level as a Unity asset: display text, a selection image, its own scenes with
 * per-scene environment flags, and nested definitions. Completion and progress flags are stored in
 * boolean assets. Editing the asset keeps at most one scene marked as main.
 */
using System;
using UnityEngine;
using Object = UnityEngine.Object;

[CreateAssetMenu(fileName = "NewLevelDefinition", menuName = "Fantastic, yes/Level Management/Level Definition", order = 1020)]
public class PzLevelDefinitionAsset : ScriptableObject
{
    /// <summary>
    /// Values are grouped in tens per category; scene flags are built over this enum, and the level
    /// system checks them one value at a time.
    /// </summary>
    public enum Environment
    {
        // Input
        INPUT1 = 0,
        INPUTX = 1,

        // Release
        DEVELOPMENT = 10,
        RELEASE = 11,

        // Difficulty
        EASY = 20,
        NORMAL = 21,
        HARD = 22
    }
    
    [Serializable]
    public class SceneDefinition
    {
        public string m_Scene;
        [FyToggle("Yes", "No")]
        [Tooltip("Toggle this if this is the scene that has baked lightmaps. Can only be active for one scene in the definition")]
        public bool m_IsMainScene;
        public FyFlags m_Environment = new FyFlags(typeof(Environment), true);
    }

    public FyStringKeyValueAsset m_DisplayName;
    public FyStringKeyValueAsset m_Description;
    public Sprite m_LevelSelectImage;

    [SerializeField] FyBooleanAsset m_CurrentlyHasProgress;
    [SerializeField] FyBooleanAsset m_HasBeenCompleted;

    public SceneDefinition[] m_Scenes;
    public FyCollection m_NestedDefinitions = new FyCollection(typeof(PzLevelDefinitionAsset), false);

    public void SetCompleted()
    {
        m_HasBeenCompleted.Set(true, true, this);
    }

    public bool GetCompleted()
    {
        return m_HasBeenCompleted.Get();
    }

    public void SetHasProgress(bool bHasProgress)
    {
        m_CurrentlyHasProgress.Set(bHasProgress, true, this);
    }

    public bool GetHasProgress()
    {
        return m_CurrentlyHasProgress.Get();
    }

    private void OnValidate()
    {
        // We only want 1 main scene (This determines which scene has lightmaps set)

        bool bFoundMain = false;

        // Keeps the first main scene in array order and clears the flag on every later one; e.g.
        // with scenes A, B and C where B and C are marked, only B stays main.
        foreach (var sceneDefinition in m_Scenes)
        {
            if (sceneDefinition.m_IsMainScene)
            {
                if (bFoundMain)
                {
                    sceneDefinition.m_IsMainScene = false;
                }
                else
                {
                    bFoundMain = true;
                }
            }
        }
    }
}
