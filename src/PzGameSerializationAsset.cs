/*
 * Keeps the save data as one JSON object holding a format version, the current level's GUID, a
 * Levels object that each level asset reads and writes, and collectible flags. Load runs once: it
 * sets up every level asset, reads stored data, writes it straight back and starts saving on the
 * save event. Serialize writes the whole object through WriteData; collectible flags change only
 * the in-memory JSON until then.
 */
using System;
using UnityEngine;

//
// Game serialization levels
//

[CreateAssetMenu(fileName = "GameSerializationAsset", menuName = "Game Tools/Pz Framework/Serialization/Game Serialization Asset", order = 1020)]
public class PzGameSerializationAsset : FySerializationAsset, IFyEventListener
{
    [Space]
    [FyExecute("ClearData")]
    public bool m_ClearData = false;

    //
    // _Space: Levels
    //
    [Space]
    public PzLevelDefinitionAsset m_IntroLevel;
    [NonSerialized, Space]
    private PzLevelSerializationAsset m_CurrentLevel = null;

    //
    // _Header: Events
    //
    [Space]
    public FyEventAsset m_SaveEvent;

    //---

    private const string k_VersionKey = "Version";
    /// <summary>
    /// Stored data tagged with a lower version is discarded in Deserialize.
    /// </summary>
    private const int k_Version = 2;
    private const string k_LevelsKey = "Levels";
    private const string k_CurrentLevelKey = "Current Level";
    private const string k_CollectiblesKey = "Collectibles";

    //---

    private FyJSONObject m_Data;

    //---

    [NonSerialized]
    private bool m_IsSetup = false;

    //---

    //
    // _Header: Levels
    //
    [Space, Header("Levels")]
    public FyCollection m_LevelAssets = new FyCollection(typeof(PzLevelSerializationAsset), false);

    //---

    public bool GetEntry(string sEntry, bool bDefaultValue)
    {
        if (m_Data == null)
            return bDefaultValue;

        return m_Data.TryGet(sEntry, bDefaultValue);
    }

    //---

    private void OnValidate()
    {
        if (m_SaveEvent == null)
        {
            m_SaveEvent = FyTypes.FindAssetWithName<FyEventAsset>("SaveEvent");
        }
    }

    //
    // Implements IFyEventListener::OnEvent.
    // 
    public void OnEvent(FyEventAsset hAsset, Component hTriggeredBy)
    {
        Save();
    }

    //---

    //
    // Really load the game serialization asset 
    //
    public void Load()
    {
        // Load is one-shot: later calls return here, so level setup and save event registration
        // happen only once.
        if (m_IsSetup)
        {
            return;
        }

        m_IsSetup = true;

        foreach (PzLevelSerializationAsset levelAsset in m_LevelAssets)
        {
            levelAsset.Setup();
        }

        //---

        Deserialize();
        // Writing back right after reading stamps the current version and current level GUID,
        // which matters when old data was just cleared.
        Serialize();

        //---

        m_SaveEvent.Register(this);
    }

    public void ForceReload()
    {
        if (m_CurrentLevel != null)
        {
            m_CurrentLevel.ResetLevelData();
        }
    }

    //
    // Notify all level of the level starting. This applies all the level data
    // depending on serialized information.
    //
    public void LevelReady()
    {
        if (m_CurrentLevel != null)
        {
            m_CurrentLevel.ApplySceneData();
        }
    }

    //---

    //
    // Save the current level and the associated data.
    //
    public void Save()
    {
        if (m_CurrentLevel != null)
        {
            // A level whose definition reports no progress has its data reset instead of prepared,
            // and either way Serialize then writes it.
            if (m_CurrentLevel.m_LevelDefinition.GetHasProgress())
            {
                m_CurrentLevel.PrepareSave();
            }
            else
            {
                m_CurrentLevel.ResetLevelData();
            }
        }

        Serialize();
    }

    //
    // We reached the end of the actual game!
    //
    public void OnGameFinished()
    {
        m_CurrentLevel.OnLevelCompleted();
        // Serialize only writes the current level, so the completed level is written here before
        // the field is cleared.
        m_CurrentLevel.Serialize(m_Data.Acquire(k_LevelsKey));

        m_CurrentLevel = null;

        Save();
    }

    public void SetCurrentLevel(PzLevelDefinitionAsset levelDefinition)
    {
        if (m_CurrentLevel != null)
        {
            // The level being left is notified and reloads its progress before another level takes
            // its place.
            m_CurrentLevel.OnLeavingLevel();
            m_CurrentLevel.LoadProgress();
            m_CurrentLevel = null;
        }

        //---

        foreach (PzLevelSerializationAsset levelAsset in m_LevelAssets)
        {
            // Levels are matched by reference to their definition; with no match m_CurrentLevel
            // stays null and nothing below runs.
            if (levelDefinition == levelAsset.m_LevelDefinition)
            {
                m_CurrentLevel = levelAsset;
                break;
            }
        }

        //---

        if (m_CurrentLevel != null)
        {
            m_CurrentLevel.ResetLevelData();
            m_CurrentLevel.Deserialize(m_Data.Acquire(k_LevelsKey));

            // The definition is marked as having progress, so the next Save prepares this level's
            // data rather than resetting it.
            m_CurrentLevel.m_LevelDefinition.SetHasProgress(true);

            // For proper saving on next level deactivation.
            Serialize();
        }
    }

    public PzLevelDefinitionAsset GetMostRecentLevel()
    {
        if (!HasSaveData || m_CurrentLevel == null)
        {
            return m_IntroLevel;
        }

        return m_CurrentLevel.m_LevelDefinition;
    }

    //
    // Serialize all relevant data to m_Data.
    //
    private void Serialize()
    {
        m_Data[k_VersionKey] = k_Version;
        m_Data[k_CurrentLevelKey] = (m_CurrentLevel != null) ? m_CurrentLevel.GUID : string.Empty;

        FyJSONObject hLevels = m_Data.Acquire(k_LevelsKey);
        if (m_CurrentLevel != null)
        {
            m_CurrentLevel.Serialize(hLevels);
        }

        WriteData(m_Data);
    }

    //
    // Deserialize game serialization asset data from m_Data.
    //
    private void Deserialize()
    {
        m_Data = ReadData();
        if (!HasSaveData)
        {
            return;
        }

        // Example: stored Version 1 is below 2, so ClearData empties m_Data and no level is read;
        // Load's following Serialize then writes Version 2. Data without a Version key is read as
        // is.
        if (m_Data.ContainsKey(k_VersionKey) && (int)m_Data[k_VersionKey] < k_Version)
        {
            ClearData();
            return;
        }

        // Read current and last level information
        FyJSONObject currentLevelGuid = m_Data[k_CurrentLevelKey];
        FyJSONObject levels = m_Data.Acquire(k_LevelsKey);

        foreach (PzLevelSerializationAsset levelAsset in m_LevelAssets)
        {
            // Every level asset reads its own data from Levels; the one whose GUID equals the
            // stored current-level string becomes m_CurrentLevel.
            if (levelAsset.GUID == (string)currentLevelGuid)
            {
                m_CurrentLevel = levelAsset;
            }

            levelAsset.Deserialize(levels);
        }
    }

    //
    // From FySerializationAsset
    //
    public new void ClearData()
    {
        // Declared with new, so a call through a FySerializationAsset reference runs only the base
        // method and leaves m_Data as it was.
        base.ClearData();

        // Clear any active data.
        m_Data = FyJSONObject.CreateObject();
    }

    //---

    public void SetCollected(Collectible collectible)
    {
        if (m_Data == null)
        {
            return;
        }

        FyJSONObject collectibles = m_Data.Acquire(k_CollectiblesKey);
        // Flags are keyed by collectible ID and reach storage only on the next Serialize, such as
        // on Save.
        collectibles[collectible.ID] = true;
    }

    public bool IsCollected(Collectible collectible)
    {
        if (m_Data == null)
        {
            return false;
        }

        FyJSONObject collectibles = m_Data.Acquire(k_CollectiblesKey);
        return collectibles.TryGet(collectible.ID, false);
    }
}
