/*
 * Timeline behaviour that starts an FMOD event on the track's bound GameObject, either through an
 * audio asset or through a direct event reference. The first processed frame only captures the
 * binding, so playback starts on a later frame, once per behaviour play. Pausing stops the sound
 * only when m_StopOnEndReached is set and the application is playing.
 */
using System;
using UnityEngine;
using UnityEngine.Playables;

[Serializable]
public class FyAudioPlayableBehaviour : PlayableBehaviour
{
    [Header("Options")]
    [FyToggle]
    public bool m_StopOnEndReached;

    [Header("Event Reference")]
    [FyToggle]
    public bool m_UseAudioAsset = true;

    [FMODUnity.EventRef]
    public string m_EventReference;

    public FyAudioAsset m_AudioAsset;

    private GameObject m_Target;
    private FyAudioPlayer m_Player;
    private bool m_HasPlayed = false;
    private FyAudioEventInstance m_EventInstance;

    public override void ProcessFrame(Playable playable, FrameData data, object playerData)
    {
        if (m_Target == null)
        {
            // playerData is the track's bound GameObject; until it is set, every frame returns
            // here without playing.
            m_Target = playerData as GameObject;
            return;
        }

        // Also plays again whenever the frame id is 0.
        if (!m_HasPlayed || data.frameId == 0)
        {
            PlayAudio();
            m_HasPlayed = true;
        }
    }

    public override void OnBehaviourPlay(Playable playable, FrameData data)
    {
        // Clears the flag so the next processed frame starts the sound again.
        m_HasPlayed = false;
    }

    public override void OnBehaviourPause(Playable playable, FrameData data)
    {
        if (m_StopOnEndReached || !Application.isPlaying)
        {
            StopAudio();     
        }
    }

    private void PlayAudio()
    {
        if (!m_UseAudioAsset)
        {
            if (string.IsNullOrEmpty(m_EventReference))
            {
                return;
            }

            // A direct event reference plays through its own event instance instead of an audio
            // asset; it is kept, as its Play releases the previous event before starting a new one.
            if (m_EventInstance == null)
            {
                m_EventInstance = new FyAudioEventInstance(m_EventReference, m_Target.transform);
            }
            m_EventInstance.Play();



            return;
        }

        if (m_AudioAsset == null)
        {
            return;
        }

        if (m_Target)
        {
            m_AudioAsset.Play(m_Target);

            // Kept so StopAudio can reach the player that the asset used.
            m_Player = m_Target.GetComponent<FyAudioPlayer>();
        }
    }

    private void StopAudio()
    {
        if (Application.isPlaying)
        {
            if (!m_UseAudioAsset)
            {
                if (m_EventInstance != null)
                {
                    m_EventInstance.Stop(FMOD.Studio.STOP_MODE.ALLOWFADEOUT);
                }
                
                return;
            }

            if (m_Player)
            {
                m_Player.Stop();
            }
        }
    }
}
