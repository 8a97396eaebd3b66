// Stand-in for Unity's AudioSource (UnityEngine) and the UnityEngine.Audio namespace: no sound; the game's
// audio goes through FMOD, so these give the types the scripts name and keep the volume set on a source.
namespace UnityEngine
{
	public class AudioSource : Behaviour
	{
		float m_Volume = 1f;
		public float volume { get { return m_Volume; } set { m_Volume = Mathf.Clamp01(value); } }
	}
}

namespace UnityEngine.Audio
{
	public class AudioMixerGroup : Object { }
}
