/*
 * Plays one audio event asset through a wrapped event instance, started by enabling, by event
 * assets it listens to, or by direct calls. OnEnable hands the serialized asset to Setup. Setup
 * sizes the parameter feeds, registers with the play and stop event assets, replaces any previous
 * instance and subscribes to the follow-object source. OnDisable stops and releases the instance
 * and drops those registrations. While an instance exists, Update pushes parameters during
 * playback and, for 3D assets, the follow object's or this object's transform. The playback
 * methods do nothing until Setup has created an instance.
 */
using System;
using UnityEngine;

public class FyAudioPlayer : MonoBehaviour, IFyEventListener, IFyInvoke
{
    [Header(ks_kPlaybackSettings)]
    [FyRequired("An audio event asset is required!")]
    public FyAudioAsset m_AudioAsset;
    [FyToggle]
    public bool m_PlayOnEnable;
    public FyCollection m_PlayOnEvent = new FyCollection(typeof(FyEventAsset), false);
    public FyCollection m_StopOnEvent = new FyCollection(typeof(FyEventAsset), false);
    public FMOD.Studio.STOP_MODE m_StopMode;
    [Header(ks_kSpatiality)]
    [FyToggle]
    public bool m_OverrideAttenuation;
    public Vector2 m_AttenuationValues = Vector2.zero;
    public FyGameObject m_FollowObject;

    public FyAudioParameterFeed[] m_Parameters = new FyAudioParameterFeed[0];

    private FyAudioEventInstance m_AudioInstance;
    /// <summary>
    /// Set when the application quits, so OnDisable skips its teardown during shutdown.
    /// </summary>
    private bool m_IsQuitting = false;

    public bool IsPlaying
    {
        // Reads the instance without a null check, so use it only after Setup has created one;
        // Update checks for null before reaching it.
        get { return m_AudioInstance.IsPlaying; }
    }

    void OnEnable()
    {
        Setup(m_AudioAsset);
    }

    void OnApplicationQuit()
    {
        m_IsQuitting = true;
    }

    void OnDisable()
    {
        if (m_IsQuitting)
        {
            return;
        }

        Stop();
        if (m_AudioInstance != null)
        {
            m_AudioInstance.Release();
        }
        RegisterPlaybackEvents(false);

        // Uses the same condition as Setup, so only a follow object taken from an asset, not a
        // direct value, was subscribed and needs removing.
        if (!m_FollowObject.m_UseValue && m_FollowObject.m_Asset != null)
        {
            m_FollowObject.m_Asset.Deregister(OnFollowObjectChanged);
        }
    }

    void OnValidate()
    {
    }

    void Update()
    {
        if (m_AudioInstance == null)
        {
            return;
        }

        if (IsPlaying)
        {
            UpdateParameters();
        }

        // m_AudioAsset is non-null here because Setup creates the instance only after its own null
        // check on the asset.
        if (m_AudioAsset.m_Is3D)
        {
            Update3DAttributes();
        }
    }

    private const string ks_kPlaybackSettings = "Playback Settings";
    private const string ks_kSpatiality = "Spatiality";

    public void Setup(FyAudioAsset asset)
    {
        if (asset == null)
        {
            return;
        }

        m_AudioAsset = asset;
        SetupParameters();
        // Calling Setup again registers the same listener again; FyEventAsset keeps listeners in a
        // set or a keyed queue, so callbacks are not duplicated.
        RegisterPlaybackEvents(true);

        // Outside play mode only the parameter feeds and event registrations are prepared, and no
        // instance is created.
        if (Application.isPlaying)
        {
            // A repeated Setup stops and releases the previous instance before replacing it, so
            // the component owns at most one instance at a time.
            if (m_AudioInstance != null)
            {
                Stop();
                m_AudioInstance.Release();
            }
            m_AudioInstance = new FyAudioEventInstance(this);

            if (!m_FollowObject.m_UseValue && m_FollowObject.m_Asset != null)
            {
                m_FollowObject.m_Asset.Register(OnFollowObjectChanged);
            }

            if (m_PlayOnEnable)
            {
                Play();
            }
        }
    }

    public void Play()
    {
        if (m_AudioInstance == null)
        {
            return;
        }

        m_AudioInstance.Play();
    }

    public void PlayAt(GameObject go)
    {
        if (m_AudioInstance == null)
        {
            return;
        }
        
        AttachToGameObject(go);
        Play();
    }

    public void Stop()
    {
        if (m_AudioInstance == null)
        {
            return;
        }

        m_AudioInstance.Stop(m_StopMode);
    }

    public void Pause()
    {
        if (m_AudioInstance == null)
        {
            return;
        }

        m_AudioInstance.Pause();
    }

    public void Resume()
    {
        if (m_AudioInstance == null)
        {
            return;
        }

        m_AudioInstance.Resume();
    }

    private void RegisterPlaybackEvents(bool bRegister)
    {
        if (bRegister)
        {
            foreach (FyEventAsset hEvent in m_PlayOnEvent)
            {
                hEvent.Register(this);
            }
            foreach (FyEventAsset hEvent in m_StopOnEvent)
            {
                hEvent.Register(this);
            }
        }
        else
        {
            foreach (FyEventAsset hEvent in m_PlayOnEvent)
            {
                hEvent.Deregister(this);
            }
            foreach (FyEventAsset hEvent in m_StopOnEvent)
            {
                hEvent.Deregister(this);
            }
        }
    }

    private void UpdateParameters()
    {
        m_AudioInstance.UpdateParameters();
    }

    private void Update3DAttributes()
    {
        Transform hTransform = transform;
        // The follow object takes priority when it resolves to a GameObject; otherwise the sound
        // tracks this component's own transform.
        if (m_FollowObject.Get() != null)
        {
            hTransform = m_FollowObject.Get().transform;
        }
        m_AudioInstance.Update3DAttributes(hTransform);
    }

    public void AttachToGameObject(GameObject go)
    {
        if (m_AudioInstance == null)
        {
            return;
        }
        m_AudioInstance.AttachToGameObject(go);
    }

    public void DetachFromGameObject()
    {
        if (m_AudioInstance == null)
        {
            return;
        }

        m_AudioInstance.DetachFromGameObject();
    }

    /// <summary>
    /// Callback for changes to the follow object's asset; the new value is cast to GameObject, so
    /// any other type throws InvalidCastException.
    /// </summary>
    private void OnFollowObjectChanged(object newObject, object oldObject, UnityEngine.Object changedBy)
    {
        AttachToGameObject((GameObject)newObject);
    }

    //
    // IFyEventListener:
    //
    public void OnEvent(FyEventAsset hAsset, Component hTriggeredBy)
    {
        if (!Application.isPlaying)
        {
            return;
        }

        // An asset listed in both collections only plays, because the play check runs first.
        if (m_PlayOnEvent.Contains(hAsset))
        {
            Play();
        }
        else if(m_StopOnEvent.Contains(hAsset))
        {
            Stop();
        }
    }

    //
    // Properties:
    //
    public void SetupParameters()
    {
        // With no asset the feeds become an empty array.
        if (m_AudioAsset == null)
        {
            m_Parameters = new FyAudioParameterFeed[0];
            return;
        }

        // Array.Resize keeps existing feeds up to the new length, and slots past the old length
        // start as null; for example, 2 feeds and 3 asset parameters keep indices 0 and 1 and
        // create index 2 below.
        if (m_Parameters.Length != m_AudioAsset.m_Parameters.Length)
        {
            Array.Resize(ref m_Parameters, m_AudioAsset.m_Parameters.Length);
        }

        for (int ii = 0; ii < m_Parameters.Length; ++ii)
        {
            if (m_Parameters[ii] == null)
            {
                m_Parameters[ii] = new FyAudioParameterFeed();
            }

            // Each feed is bound to the asset parameter at the same index, so feed order follows
            // the asset's parameter order.
            m_Parameters[ii].m_Parameter = m_AudioAsset.m_Parameters[ii];
        }
    }

    public void GetChannelGroup(out FMOD.ChannelGroup group)
    {
        // There is no null check, so this throws if Setup has not created an instance.
        m_AudioInstance.GetChannelGroup(out group);
    }

    public static FyAudioPlayer CreateNew(GameObject target, FyAudioAsset asset)
    {
        // The asset is assigned; on an active object OnEnable already ran during AddComponent, so
        // Setup runs here, otherwise it runs later when Unity calls OnEnable.
        FyAudioPlayer hPlayer = target.AddComponent<FyAudioPlayer>();
        hPlayer.m_AudioAsset = asset;
        if (hPlayer.isActiveAndEnabled)
        {
            hPlayer.Setup(asset);
        }

        return hPlayer;
    }

    // IFyInvoke method
    public void OnInvoke(Component hFrom)
    {
        // Invoking the component only starts playback and never stops it.
        Play();
    }
}
