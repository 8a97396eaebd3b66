/*
 * Timeline clip whose serialized behaviour is the template for each playable it creates;
 * ScriptPlayable.Create clones it, so each playable keeps its own runtime state.
 */
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.Timeline;

public class FyAudioPlayableClip : PlayableAsset
{
    public FyAudioPlayableBehaviour m_Behaviour = new FyAudioPlayableBehaviour();

    public override Playable CreatePlayable(PlayableGraph graph, GameObject owner)
    {
        return ScriptPlayable<FyAudioPlayableBehaviour>.Create(graph, m_Behaviour);
    }
}
