/*
 * A Timeline clip whose CreatePlayable passes the inspector-edited m_Behaviour to
 * ScriptPlayable.Create as a template, so each playable gets its own copy of those settings.
 */
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.Audio;

public class FySubtitlesPlayableClip : PlayableAsset
{
    public FySubtitlesPlayableBehaviour m_Behaviour = new FySubtitlesPlayableBehaviour();

    public override Playable CreatePlayable(PlayableGraph graph, GameObject owner)
    {
        return ScriptPlayable<FySubtitlesPlayableBehaviour>.Create(graph, m_Behaviour);
    }
}
