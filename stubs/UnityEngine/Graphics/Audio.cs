// Stand-in for Unity's AudioSource (UnityEngine) and the UnityEngine.Audio namespace: no sound; the game's
// audio goes through FMOD, so these only give the types the scripts name.
namespace UnityEngine
{
	public class AudioSource : Behaviour { }
}

namespace UnityEngine.Audio
{
	public class AudioMixerGroup : Object { }
}
