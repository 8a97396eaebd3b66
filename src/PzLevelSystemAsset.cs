using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using Object = UnityEngine.Object;

[CreateAssetMenu(fileName = "NewLevelSystem", menuName = "Fantastic, yes/System Assets/Level System", order = 1020)]
public class PzLevelSystemAsset : ScriptableObject, IFyEventListener
{
    // ------------------------------------------------------------------------------------
    // DATA
    // ------------------------------------------------------------------------------------
    #region Data
    
    public FyStringAsset m_Difficulty;
    public FyEventAsset m_InvokeOnLoadingStarted;
    public FyEventAsset m_InvokeOnLoadingEnded;
    public FyEventAsset m_OnLoadingScreenFadedIn;
    public FyEventAsset m_OnLoadingScreenFadedOut;

    public FyScriptableObjectAsset m_CurrentLevelDefinition;
    public FyBooleanAsset m_UsingLoadingScreen;
    public PzLevelDefinitionAsset m_StartupLevel;

    public PzGameSerializationAsset m_GameSerializationAsset;

    /// <summary>
    /// Counters are not serialized, so they start at zero each session.
    /// </summary>
    [NonSerialized]
    int m_nScenesLoading;
    [NonSerialized]
    int m_nScenesUnloading;
    /// <summary>
    /// This field is serialized, unlike the counters around it, so its value can persist on the
    /// asset.
    /// </summary>
    bool m_bUpdatesRequired;

    [NonSerialized]
    bool m_WaitingForLoadingFade;

    [NonSerialized]
    PzLevelController m_LevelController;

    #endregion

    // ------------------------------------------------------------------------------------
    // MEMBERS
    // ------------------------------------------------------------------------------------
    #region Members
    HashSet<PzLevelDefinitionAsset> m_aDefinitions = new HashSet<PzLevelDefinitionAsset>();

    /// <summary>
    /// Scenes keyed by name, with a reference count from every loaded definition that includes
    /// them.
    /// </summary>
    Dictionary<string, SceneData> m_aSceneData = new Dictionary<string, SceneData>();
    List<string> m_aSceneDataToRemove = new List<string>();

    #endregion

    enum SceneState
    {
        PENDING,
        LOADING,
        LOADED,
        UNLOADING
    }
    class SceneData
    {
        public SceneState m_eState;
        public AsyncOperation m_hOperation;
        public int m_nReferences;
        /// <summary>
        /// Marks the main scene, which becomes active once loaded and gets a lower load priority.
        /// </summary>
        public bool bLoadLast;
    }

    [NonSerialized]
    private bool m_HasTriggeredLoadingEvent = true;

    public bool UsingLoadingScreen
    {
        // Reads as false when no asset is assigned.
        get { return m_UsingLoadingScreen != null && m_UsingLoadingScreen.GetValue(); }
        set { if (m_UsingLoadingScreen != null) m_UsingLoadingScreen.SetValue(value); }
    }

    public bool IsUnloading { get { return m_nScenesUnloading > 0; } }
    

    // ------------------------------------------------------------------------------------
    // INITIALISATION
    // ------------------------------------------------------------------------------------
    #region Initialisation

    private void OnValidate()
    {
        if (m_GameSerializationAsset == null)
        {
            m_GameSerializationAsset = FyTypes.FindFirstAsset<PzGameSerializationAsset>();
        }
    }

    #endregion

    // ------------------------------------------------------------------------------------
    // REGISTRATION
    // ------------------------------------------------------------------------------------
    #region Registration
    private void OnEnable()
    {
        if (m_Difficulty != null)
        {
            m_Difficulty.Register(OnDifficultyChanged);
        }


        if (m_OnLoadingScreenFadedIn != null)
        {
            m_OnLoadingScreenFadedIn.Register(this);
        }

        if (m_OnLoadingScreenFadedOut != null)
        {
            m_OnLoadingScreenFadedOut.Register(this);
        }
    }

    private void OnDisable()
    {
        if (m_OnLoadingScreenFadedIn != null)
        {
            m_OnLoadingScreenFadedIn.Deregister(this);
        }

        if (m_OnLoadingScreenFadedOut != null)
        {
            m_OnLoadingScreenFadedOut.Deregister(this);
        }

        if (m_Difficulty != null)
        {
            m_Difficulty.Deregister(OnDifficultyChanged);
        }
    }

    private void OnDifficultyChanged(object iNewValue, object iOldValue, Object hChangedBy)
    {
        EnvironmentChanged();
    }

    #endregion

    // ------------------------------------------------------------------------------------
    // LOADING FUNCTIONS
    // 
    // These functions are called by FyData events, and will catch events from Enabling/Disabling trigger objects
    // in the scene and specific gameobjects"listening" for new levels to load.
    // ------------------------------------------------------------------------------------
    #region Functions

    public void StartGame(PzLevelController levelController)
    {
        m_LevelController = levelController;

        m_GameSerializationAsset.Load();
    }

    public void OnStartSelected()
    {
        var mostRecentLevel = m_GameSerializationAsset.GetMostRecentLevel();

        // Make sure we have a valid level to start on...
        if (mostRecentLevel != null)
        {
            LoadDefinition(mostRecentLevel);
        }
        else if (m_StartupLevel != null)
        {
            LoadDefinition(m_StartupLevel);
        }
    }

    /// <summary>
    /// Loads a level definition and everything associated with it...
    /// </summary>
    /// <param name="hDefinition"></param>
    public void LoadDefinition(PzLevelDefinitionAsset hDefinition, bool bUnloadOthers = true)
    {
        // Update the SO data
        m_CurrentLevelDefinition.SetValue(hDefinition);
        m_GameSerializationAsset.SetCurrentLevel(hDefinition);

        if (bUnloadOthers)
        {
            // A fresh enumerator each pass, since UnloadDefinition removes from the set being
            // iterated.
            while (m_aDefinitions.Count > 0)
            {
                var enumerator = m_aDefinitions.GetEnumerator();
                enumerator.MoveNext();
                UnloadDefinition(enumerator.Current);                
            }
        }

        // A definition adds one reference per scene, so one that is already loaded adds none.
        if (!m_aDefinitions.Contains(hDefinition))
        {
            TrackNestedSceneData(hDefinition);
            m_aDefinitions.Add(hDefinition);
        }

        Resources.UnloadUnusedAssets();
        GC.Collect();
    }

    public void DereferenceNestedSceneData(PzLevelDefinitionAsset levelDefinition, List<PzLevelDefinitionAsset> alreadyChecked = null)
    {
        if (alreadyChecked == null)
            alreadyChecked = new List<PzLevelDefinitionAsset>();

        if (alreadyChecked.Contains(levelDefinition))
            return;

        alreadyChecked.Add(levelDefinition);

        // Removal here lets UnloadDefinition's own Remove call do nothing harmful.
        m_aDefinitions.Remove(levelDefinition);

        foreach (var sceneDefinition in levelDefinition.m_Scenes)
        {
            DereferenceSceneData(sceneDefinition);
        }

        foreach (PzLevelDefinitionAsset nestedDefinition in levelDefinition.m_NestedDefinitions)
        {
            DereferenceNestedSceneData(nestedDefinition, alreadyChecked);
        }
    }

    public void ResetGame()
    {
        m_aDefinitions.Clear();
        m_aSceneData.Clear();
        m_aSceneDataToRemove.Clear();
        m_nScenesLoading = m_nScenesUnloading = 0;

        // Tracking is cleared before scene 0 is loaded alone, since that replaces every open
        // scene, including those still loading or unloading.
        SceneManager.LoadScene(0);
    }

    public void ForceReload(PzLevelDefinitionAsset hDefinition)
    {
        m_LevelController.Reload(m_CurrentLevelDefinition.Get() as PzLevelDefinitionAsset, hDefinition);
    }

    /// <summary>
    /// Unloads a level definition (perhaps one that is no longer being used)
    /// </summary>
    /// <param name="hDefinition"></param>
    public void UnloadDefinition(PzLevelDefinitionAsset hDefinition)
    {
        // 1) The level may not be loaded...
        if (!m_aDefinitions.Contains(hDefinition))
        {
            return;
        }
        
        DereferenceNestedSceneData(hDefinition);
        m_aDefinitions.Remove(hDefinition);

        // Actual scene unloads happen on later Update calls.
        m_bUpdatesRequired = true;
    }

    public void DereferenceSceneData(PzLevelDefinitionAsset.SceneDefinition sceneDefinition)
    {
        if (!m_aSceneData.ContainsKey(sceneDefinition.m_Scene))
        {
            return;
        }

        // The count can go below zero when releases outnumber adds; only exactly zero triggers an
        // unload.
        m_aSceneData[sceneDefinition.m_Scene].m_nReferences -= 1;
    }

    public void Update()
    {
        if (!m_bUpdatesRequired)
        {
            return;
        }

        // Unload
        bool bUnloading = false;
        foreach (var pair in m_aSceneData)
        {
            var sceneName = pair.Key;
            var sceneData = pair.Value;

            // Unloads start for loaded scenes with no references left.
            if (sceneData.m_eState == SceneState.LOADED && sceneData.m_nReferences == 0)
            {
                sceneData.m_hOperation = SceneManager.UnloadSceneAsync(sceneName);
                sceneData.m_hOperation.priority = 2;
                // Uses the same rule as loading: no activation while the loading screen is still
                // fading in.
                sceneData.m_hOperation.allowSceneActivation = !UsingLoadingScreen || !m_WaitingForLoadingFade;
                sceneData.m_eState = SceneState.UNLOADING;
                m_nScenesUnloading += 1;
            }
            else if (sceneData.m_eState == SceneState.UNLOADING && sceneData.m_hOperation.isDone)
            {
                // Add to the removal list...
                m_aSceneDataToRemove.Add(sceneName);

                m_nScenesUnloading -= 1;

                Resources.UnloadUnusedAssets();
                GC.Collect();
            }

            // Any scene still unloading blocks new loads this frame, so old and new scenes never
            // overlap.
            if (sceneData.m_eState == SceneState.UNLOADING)
            {
                bUnloading = true;
            }
        }

        // Remove
        if (m_aSceneDataToRemove.Count > 0)
        {
            // Removed after the loop, because the dictionary cannot change during enumeration.
            foreach (var sceneName in m_aSceneDataToRemove)
            {
                m_aSceneData.Remove(sceneName);
            }

            m_aSceneDataToRemove.Clear();
        }

        // Wait while unloading
        if (bUnloading)
        {
            return;
        }

        // Load
        bool bUninitializedScenes = false;
        foreach (var pair in m_aSceneData)
        {
            // 1) New scene data
            var sceneData = pair.Value;

            if (sceneData.m_eState == SceneState.PENDING && sceneData.m_nReferences > 0)
            {
                if (m_nScenesUnloading == 0)
                {
                    // Start loading...
                    sceneData.m_hOperation = SceneManager.LoadSceneAsync(pair.Key, LoadSceneMode.Additive);

                    // Ensure we create our scene, else remove it.
                    if (sceneData.m_hOperation == null)
                    {
                        m_aSceneDataToRemove.Add(pair.Key);
                        continue;
                    }

                    // The main scene gets the lower priority value and so is ordered after the
                    // others.
                    sceneData.m_hOperation.priority = sceneData.bLoadLast ? 1 : 2;
                    // Activation is held back and released in the LOADING branch on later frames.
                    sceneData.m_hOperation.allowSceneActivation = false;
                    sceneData.m_eState = SceneState.LOADING;
                    m_nScenesLoading += 1;
                }
                else
                {
                    bUninitializedScenes = true;
                }
            }

            else if (sceneData.m_eState == SceneState.LOADING)
            {
                // Start scene if not waiting for loadingscreen fade...
                sceneData.m_hOperation.allowSceneActivation = !UsingLoadingScreen || !m_WaitingForLoadingFade;

                if (sceneData.m_hOperation.isDone)
                {
                    if (sceneData.bLoadLast)
                    {
                        // Making the main scene active gives it control of lighting settings.
                        SceneManager.SetActiveScene(SceneManager.GetSceneByName(pair.Key));
                    }

                    sceneData.m_hOperation = null;
                    sceneData.m_eState = SceneState.LOADED;
                    m_nScenesLoading -= 1;
                }
            }
            else if (sceneData.m_eState == SceneState.PENDING && sceneData.m_nReferences == 0)
            {
                // 2) Un-referenced scenedata
                m_aSceneDataToRemove.Add(pair.Key);
            }
        }

        // Free
        if (m_aSceneDataToRemove.Count > 0)
        {
            foreach (var sceneName in m_aSceneDataToRemove)
            {
                m_aSceneData.Remove(sceneName);
            }

            m_aSceneDataToRemove.Clear();
        }

        // Enable triggers, handle callbacks...
        if (m_nScenesLoading == 0 && m_nScenesUnloading == 0 && !bUninitializedScenes)
        {
            // All scene data has entered the LOADED or UNLOADED state
            // Safe to un-flag m_bUpdatesRequired and fire events...
            m_HasTriggeredLoadingEvent = false;
            m_bUpdatesRequired = false;

            m_InvokeOnLoadingEnded.Invoke(null);
        }
        else
        {
            // When entering a load state, always fire a loading started event...
            if (!m_HasTriggeredLoadingEvent)
            {
                m_HasTriggeredLoadingEvent = true;
                m_WaitingForLoadingFade = true;
                m_InvokeOnLoadingStarted.Invoke(null);
            }
        }
    }

    /// <summary>
    /// This function should return true if the environmental flags dont match the current environment
    /// i.e. loading happens on PC but not IOS...
    /// 
    /// Uses fast bitfield comparrisons for performance gains.
    /// </summary>
    /// <param name="hFlags"></param>
    bool EnvironmentNotSuitable(FyFlags hFlags)
    {
        // A scene is skipped when it lacks the flag for the current input mode; multi-touch
        // selects INPUTX.
        if (hFlags.AllOff((int)PzLevelDefinitionAsset.Environment.INPUT1) && !Input.multiTouchEnabled)
        {
            return true;
        }

        if (hFlags.AllOff((int)PzLevelDefinitionAsset.Environment.INPUTX) && Input.multiTouchEnabled)
        {
            return true;
        }

        // The difficulty string is compared without case, so "easy" matches EASY.
        if (hFlags.AllOff((int) PzLevelDefinitionAsset.Environment.EASY) &&
            string.Compare(m_Difficulty.Get(), "Easy", true) == 0)
        {
            return true;
        }

        if (hFlags.AllOff((int) PzLevelDefinitionAsset.Environment.NORMAL) &&
            string.Compare(m_Difficulty.Get(), "Normal", true) == 0)
        {
            return true;
        }

        if (hFlags.AllOff((int) PzLevelDefinitionAsset.Environment.HARD) &&
            string.Compare(m_Difficulty.Get(), "Hard", true) == 0)
        {
            return true;
        }

        // Scenes without the RELEASE flag are never loaded.
        if (hFlags.AllOff((int) PzLevelDefinitionAsset.Environment.RELEASE))
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// If the environment has changed, want to decrement all master references, then re-establish the called definitions...
    /// </summary>
    void EnvironmentChanged()
    {
        // Clears every scene's references, then adds them back from the loaded definitions under
        // the new environment, so scenes that no longer fit drop to zero.
        foreach (var sceneData in m_aSceneData.Values)
        {
            sceneData.m_nReferences = 0;
        }

        foreach (var hDefinition in m_aDefinitions)
        {
            TrackNestedSceneData(hDefinition);
        }

        m_bUpdatesRequired = true;
    }

    /// <summary>
    /// This function handles entering SceneData into the master 
    /// scene data list m_aSceneData...
    /// </summary>
    /// <param name="definition"></param>
    void TrackSceneDataReference(PzLevelDefinitionAsset.SceneDefinition definition)
    {
        if (EnvironmentNotSuitable(definition.m_Environment))
        {
            return;
        }

        // A shared scene gains one reference for each definition that includes it.
        if (m_aSceneData.ContainsKey(definition.m_Scene))
        {
            m_aSceneData[definition.m_Scene].m_nReferences += 1;
        }
        else
        {
            SceneData hSceneData = new SceneData();
            hSceneData.m_eState = SceneState.PENDING;
            hSceneData.m_nReferences = 1;
            hSceneData.bLoadLast = definition.m_IsMainScene;

            m_aSceneData.Add(definition.m_Scene, hSceneData);

            m_bUpdatesRequired = true;
        }
    }

    /// <summary>
    /// This function recurses through level definitions 
    /// until it gets to the "bottom" and can track individual scenes
    /// </summary>
    /// <param name="definitionAsset"></param>
    void TrackNestedSceneData(PzLevelDefinitionAsset definitionAsset, List<PzLevelDefinitionAsset> alreadyChecked = null)
    {
        if (alreadyChecked == null)
            alreadyChecked = new List<PzLevelDefinitionAsset>();

        if (alreadyChecked.Contains(definitionAsset))
            return;

        alreadyChecked.Add(definitionAsset);

        // Nested definitions are tracked before this definition's own scenes.
        foreach (PzLevelDefinitionAsset nestedDefinition in definitionAsset.m_NestedDefinitions)
        {
            TrackNestedSceneData(nestedDefinition, alreadyChecked);
        }

        foreach (var sceneDefinition in definitionAsset.m_Scenes)
        {
            TrackSceneDataReference(sceneDefinition);
        }
    }

    #endregion


    public void OnEvent(FyEventAsset hAsset, Component hTriggeredBy)
    {
        // Either fade event ends the wait, and scene activation is released on the next Update.
        m_WaitingForLoadingFade = false;
    }
}
