using System.Collections;
using System.Collections.Generic;
using UnityEngine;

//
// Level loader - restart level or load new level asynchronously.
//

public class PzLevelLoader : MonoBehaviour, IFyEventListener
{
    public PzGameSerializationAsset m_GameSerializationAsset;
    public FyEventAsset m_LoadingEndedEvent;
    public FyEventAsset m_LevelReadyEvent;

    //---

    private void OnValidate()
    {
        // These editor fallbacks find assets by type or name, so renaming those assets stops the
        // auto-fill.
        if (m_GameSerializationAsset == null)
        {
            m_GameSerializationAsset = FyTypes.FindFirstAsset<PzGameSerializationAsset>();
        }

        if (m_LoadingEndedEvent == null)
        {
            m_LoadingEndedEvent = FyTypes.FindAssetWithName<FyEventAsset>("LoadingEnded");
        }

        if (m_LevelReadyEvent == null)
        {
            m_LevelReadyEvent = FyTypes.FindAssetWithName<FyEventAsset>("LevelReadyEvent");
        }
    }

    private void OnEnable()
    {
        // Level start is driven only by the loading-ended event.
        m_LoadingEndedEvent.Register(this);
    }

    private void OnDisable()
    {
        m_LoadingEndedEvent.Deregister(this);
    }

    //
    // Trigger start level.
    // 
    public void StartLevel()
    {
        StartCoroutine(LevelReady());
    }

    //
    // Level ready coroutine to allow to wait one frame before resetting flags
    // and informing all components that a level is ready.
    // 
    private IEnumerator LevelReady()
    {
        // Waiting to the end of the frame lets objects enabled during the load frame register
        // first.
        yield return new WaitForEndOfFrame();

        // Scene data is applied before the ready event, so its listeners see the restored state.
        m_GameSerializationAsset.LevelReady();
        m_LevelReadyEvent.Invoke(this);
    }

    //
    // Implements IFyEventListener::OnEvent.
    // 
    public void OnEvent(FyEventAsset hAsset, Component hTriggeredBy)
    {
        StartLevel();
    }
}
