/*
 * Wraps one FMOD Studio event instance for an event path, configured either from an FyAudioPlayer
 * or from a bare path and transform. Create builds the instance and applies the stored attach
 * target, attenuation override, 3D position and, for a player, its parameter feeds. Play tears
 * down the previous instance and calls Create again, so settings kept in fields carry over to each
 * restart while ones set only on the instance do not. UpdateParameters then moves each parameter
 * toward its fed value on every call.
 */
using UnityEngine;
using FMODUnity;
using FMOD.Studio;
using FMOD;

public class FyAudioEventInstance
{
    EventInstance m_EventInstance;

    string m_Event;

    bool m_OverrideAttenuation;
    float m_AttenuationMin;
    float m_AttenuationMax;

    ATTRIBUTES_3D m_Attributes;

    Transform m_Transform;

    FyAudioParameterInstance[] m_ParameterInstances;

    FyAudioPlayer m_Player;

    public bool IsPlaying
    {
        get
        {
            // Only the PLAYING state counts; starting, stopping and sustaining instances report
            // false.
            return GetPlaybackState() == PLAYBACK_STATE.PLAYING;
        }
    }

    public FyAudioEventInstance(FyAudioPlayer player)
    {
        m_Event = player.m_AudioAsset.m_Event;

        m_Player = player;
        // Follows the player's follow object when it yields one, otherwise the player's own
        // transform.
        m_Transform = m_Player.m_FollowObject.Get() ? m_Player.m_FollowObject.Get().transform : m_Player.transform;
        m_OverrideAttenuation = player.m_OverrideAttenuation;

        m_AttenuationMin = player.m_AttenuationValues.x;
        m_AttenuationMax = player.m_AttenuationValues.y;
    }

    public FyAudioEventInstance(string sEvent, Transform transform)
    {
        m_Event = sEvent;
        m_Transform = transform;
    }

    public void GetChannelGroup(out FMOD.ChannelGroup group)
    {
        m_EventInstance.getChannelGroup(out group);
    }

    public void Create()
    {
        m_EventInstance = RuntimeManager.CreateInstance(m_Event);

        if (m_Transform != null)
        {
            AttachToGameObject(m_Transform.gameObject);
        }

        if (m_OverrideAttenuation)
        {
            SetAttenuation(m_AttenuationMin, m_AttenuationMax);
        }

        if (m_Transform != null)
        {
            Update3DAttributes(m_Transform);
        }
       
        // An instance built from a bare path has no parameter feeds, so m_ParameterInstances stays
        // null for it.
        if (m_Player == null)
        {
            return;
        }

        m_ParameterInstances = new FyAudioParameterInstance[m_Player.m_Parameters.Length];
        for (int i = 0; i < m_ParameterInstances.Length; ++i)
        {
            m_ParameterInstances[i] = new FyAudioParameterInstance(m_Player.m_Parameters[i].m_Parameter, m_Player.m_Parameters[i].m_ValueAsset);
        }
    }

    public void Release()
    {
        m_EventInstance.release();
    }

    public void Play()
    {
        bool oneshot;
        RuntimeManager.GetEventDescription(m_Event).isOneshot(out oneshot);
        // A non-one-shot event is faded out first; a one-shot is only released, and FMOD frees it
        // once it stops.
        if (!oneshot)
        {
            Stop(STOP_MODE.ALLOWFADEOUT);
        }

        Release();
        m_EventInstance.clearHandle();
        Create();

        m_EventInstance.start();
    }

    public void Replay()
    {
        // Unlike Play, restarts the existing instance from the start of its timeline without
        // recreating it.
        m_EventInstance.setTimelinePosition(0);
        m_EventInstance.start();
    }

    public void Stop(STOP_MODE stopMode = STOP_MODE.ALLOWFADEOUT)
    {
        m_EventInstance.stop(stopMode);
    }

    public void Pause()
    {
        m_EventInstance.setPaused(true);
    }

    public void Resume()
    {
        m_EventInstance.setPaused(false);
    }

    public void UpdateParameters()
    {
        float currentValue = new float();
        // Needs an instance built from a player and created, since only then are the parameter
        // instances filled. Each struct is updated in place through its array element: the event's
        // current value is the starting point, and the damped result is written back.
        for (int i = 0; i < m_ParameterInstances.Length; ++i)
        {
            m_EventInstance.getParameterValue(m_ParameterInstances[i].Name, out currentValue, out currentValue);
            m_ParameterInstances[i].UpdateValue(currentValue);
            m_EventInstance.setParameterValue(m_ParameterInstances[i].Name, m_ParameterInstances[i].Value);
        }
    }

    public void Update3DAttributes(Transform transform)
    {
        m_Transform = transform;
        m_Attributes = RuntimeUtils.To3DAttributes(transform);
        // Keeps the position from the transform but sends zero up and forward vectors.
        m_Attributes.up = RuntimeUtils.ToFMODVector(Vector3.zero);
        m_Attributes.forward = RuntimeUtils.ToFMODVector(Vector3.zero);
        m_EventInstance.set3DAttributes(m_Attributes);
    }

    public void AttachToGameObject(GameObject go)
    {
        m_Transform = go.transform;
        RuntimeManager.AttachInstanceToGameObject(m_EventInstance, go.transform, null);
    }

    public void DetachFromGameObject()
    {
        RuntimeManager.DetachInstanceFromGameObject(m_EventInstance);
    }

    public void OverrideAttenuation(float fMin, float fMax)
    {
        // Stored as well as applied, so the Create run by each Play reapplies the override to the
        // new instance.
        m_OverrideAttenuation = true;
        SetAttenuation(fMin, fMax);

        m_AttenuationMin = fMin;
        m_AttenuationMax = fMax;
    }

    public void SetAttenuation(float fMin, float fMax)
    {
        m_EventInstance.setProperty(EVENT_PROPERTY.MINIMUM_DISTANCE, fMin);
        m_EventInstance.setProperty(EVENT_PROPERTY.MAXIMUM_DISTANCE, fMax);
    }

    PLAYBACK_STATE GetPlaybackState()
    {
        PLAYBACK_STATE pbs;
        m_EventInstance.getPlaybackState(out pbs);
        return pbs;
    }
}
