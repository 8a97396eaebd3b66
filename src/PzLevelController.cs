/*
 * Scene component that drives the level system asset. It sets the frame rate and keeps the screen
 * awake in Awake, starts the game and fires the ready event in Start, and forwards Update every
 * frame. Reloads run as a coroutine that unloads one definition, waits for unloading to finish,
 * then loads another.
 */
using System.Collections;
using UnityEngine;
using Object = UnityEngine.Object;

public class PzLevelController : MonoBehaviour
{
    [FyRequired]
    public PzLevelSystemAsset m_System;
    [FyRequired]
    public FyEventAsset m_GameReadyEvent;
    public int m_Fps = 60;

    private WaitForEndOfFrame m_Wait = new WaitForEndOfFrame();

    /// <summary>
    /// Fills in the ready event by asset name only when it is unset, so one chosen by hand is kept.
    /// </summary>
    private void OnValidate()
    {
        if (m_GameReadyEvent == null)
        {
            m_GameReadyEvent = FyTypes.FindAssetWithName<FyEventAsset>("GameReadyEvent");
        }
    }

    private void Reset()
    {
        m_System = FyTypes.FindFirstAsset<PzLevelSystemAsset>();
    }

    private void Awake()
    {
        Application.targetFrameRate = m_Fps;
        Screen.sleepTimeout = SleepTimeout.NeverSleep;
    }
    
    private void Start()
    {
        m_System.StartGame(this);
        m_GameReadyEvent.Invoke(this);
    }

    public void OnStartSelected()
    {
        m_System.OnStartSelected();
    }

    private void Update()
    {
        m_System.Update();
    }

    public void Reload(PzLevelDefinitionAsset currentDefinition, PzLevelDefinitionAsset newDefinition)
    {
        StartCoroutine(ReloadAfterUnload(currentDefinition, newDefinition));
    }

    IEnumerator ReloadAfterUnload(PzLevelDefinitionAsset currentDefinition, PzLevelDefinitionAsset newDefinition)
    {
        m_System.UnloadDefinition(currentDefinition);

        // Waits first for the next Update, which starts any unloads, and then for them to finish.
        yield return null;
        while (m_System.IsUnloading) { yield return m_Wait; }
        
        // Passing false keeps any other loaded definitions; the old one was already released
        // above.
        m_System.LoadDefinition(newDefinition, bUnloadOthers: false);
        m_System.m_GameSerializationAsset.ForceReload();
    }
}
