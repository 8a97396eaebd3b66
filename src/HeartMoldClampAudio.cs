/*
 * Each frame, maps a shared clamp-velocity value onto a shared 0..1 audio-speed value and starts
 * or stops the sibling audio player, so sound plays only while the velocity is positive. Once the
 * shared progress value reaches 1, the velocity is forced to zero and the audio is stopped on
 * every frame. The audio player component is fetched on first use.
 */
using UnityEngine;

/// <summary>
/// Plays audio from a given clamp, using its velocity to control pitch and volume
/// </summary>
public class HeartMoldClampAudio : MonoBehaviour
{
  [SerializeField]
  private FyFloatAsset m_ClampVelocity;
  [SerializeField]
  private FyFloatAsset m_ClampProgress;
  [SerializeField]
  private FyFloatAsset m_AudioSpeed;
  [SerializeField]
  private float m_MinVelocity;
  [SerializeField]
  private float m_MaxVelocity;

  private FyAudioPlayer m_AudioPlayer;

  private FyAudioPlayer AudioPlayer
  {
    get
    {
      if (m_AudioPlayer == null)
      {
        m_AudioPlayer = GetComponent<FyAudioPlayer>();
      }
      return m_AudioPlayer;
    }
  }

  void OnDisable()
  {
    if(AudioPlayer != null)
    {
      AudioPlayer.Stop();
    }
  }

  void Update()
  {
    // A progress of 1 or more counts as finished, so any leftover velocity is cleared and no
    // further speed mapping takes place.
    if (m_ClampProgress.Get() >= 1)
    {
      m_ClampVelocity.Set(0, true, this);
      if(AudioPlayer != null)
      {
        AudioPlayer.Stop();
      }
      return;
    }

    float velocity = m_ClampVelocity.Get();
    float oldSpeed = m_AudioSpeed.Get();
    if (velocity > 0.0f)
    {
      if (AudioPlayer != null && !AudioPlayer.IsPlaying)
      {
        AudioPlayer.Play();
      }
      // Linear remap, clamped to 0..1; for example, with Min 0.5 and Max 2.5, a velocity of 1.5
      // gives (1.5 - 0.5) / 2 = 0.5, values below Min give 0 and values above Max give 1.
      float speed = Mathf.Clamp01((velocity - m_MinVelocity) / (m_MaxVelocity - m_MinVelocity));
      m_AudioSpeed.Set(speed);
    }
    else
    {
      if (AudioPlayer != null && AudioPlayer.IsPlaying)
      {
        AudioPlayer.Stop();
      }

      // Writes only when the speed is not already zero, so an idle clamp does not set the asset
      // again every frame.
      if(oldSpeed != 0.0f)
      {
        m_AudioSpeed.Set(0.0f);
      }
    }
  }
}
