/*
 * Describes an FMOD event as an asset, with read-only event properties, request notes for sound
 * design and parameter definitions, and plays or stops that event on a GameObject. Play finds the
 * target's FyAudioPlayer or creates one, sets it up from this asset and plays at the target. Stop
 * only reaches a player that already exists. Players created here are remembered per GameObject in
 * a dictionary held by this asset and shared by every caller.
 */
using System.Collections.Generic;
using System;
using UnityEngine;

[CreateAssetMenu(menuName = "Example Studio/Art/Audio Asset", order = 1020)]
public class FyAudioAsset : ScriptableObject
{
    //----------------------------------------------------------------------------------------------------
    [FMODUnity.EventRef]
    public string m_Event;

    //----------------------------------------------------------------------------------------------------
    [FyReadOnly]
    public bool m_Is3D;

    [FyReadOnly]
    public bool m_IsOneshot;

    [FyReadOnly]
    public float m_MinDistance = 0;


    [FyReadOnly]
    public float m_MaxDistance = 0;

    //----------------------------------------------------------------------------------------------------
    [FyToggle("Yes", "No")]
    [Tooltip("Enable this to request an FMOD event reference from the Audio Design team!")]
    public bool m_IsRequest = false;

    [TextArea]
    public string m_RequestDescription = "";

    [NonSerialized]
    public bool m_SubmissionReady = false;
    //----------------------------------------------------------------------------------------------------
    public FyAudioParameter[] m_Parameters = new FyAudioParameter[0];

    Dictionary<GameObject, FyAudioPlayer> m_RuntimePlayers = new Dictionary<GameObject, FyAudioPlayer>();

    public void Play(FyGameObjectAsset target)
    {
        if (target.GetValue() != null)
        {
            Play(target.GetValue());
        }
    }

    public void Stop(FyGameObjectAsset target)
    {
        if (target.GetValue() != null)
        {
            Stop(target.GetValue());
        }
    }

    public void Play(GameObject target)
    {
        var fyAudioPlayer = GetPlayer(target);
        if (fyAudioPlayer == null)
        {
            fyAudioPlayer = CreateNewPlayer(target);
        }
        // Setup runs on every Play, so a player last set up by another asset is reconfigured from
        // this one.
        fyAudioPlayer.Setup(this);
        fyAudioPlayer.PlayAt(target);
    }

    public void Stop(GameObject target)
    {
        var fyAudioPlayer = GetPlayer(target);
        if (fyAudioPlayer != null)
        {
            fyAudioPlayer.Stop();
        }
    }

    private FyAudioPlayer CreateNewPlayer(GameObject target)
    {
        var p = FyAudioPlayer.CreateNew(target, this);
        m_RuntimePlayers.Add(target, p);
        return p;
    }

    private FyAudioPlayer GetPlayer(GameObject target)
    {
        FyAudioPlayer p = null;
        p = target.GetComponent<FyAudioPlayer>();
        // The component decides whether a player exists. The dictionary entry replaces it only
        // when both are present, and a target without the component returns null.
        if (p != null && m_RuntimePlayers.ContainsKey(target))
        {
            p = m_RuntimePlayers[target];
        }

        return p;
    }
}
