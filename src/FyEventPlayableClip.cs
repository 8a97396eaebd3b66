/*
 * Timeline clip asset for event clips: CreatePlayable builds a FyEventPlayableBehaviour playable,
 * using m_Behaviour as its template. CropEventClips finds the timeline of the owner's
 * PlayableDirector and shortens every event clip on that timeline's output tracks to one frame.
 */
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.Timeline;

public class FyEventPlayableClip : PlayableAsset
{
    const double c_FrameDurarion = 0.01666666666667; // 60 fps

    public FyEventPlayableBehaviour m_Behaviour = new FyEventPlayableBehaviour();

    public override Playable CreatePlayable(PlayableGraph graph, GameObject owner)
    {
        return ScriptPlayable<FyEventPlayableBehaviour>.Create(graph, m_Behaviour);
    }

    static void CropEventClips(GameObject owner)
    {
        PlayableDirector director = owner.GetComponent<PlayableDirector>();
        // Owners without a PlayableDirector are left unchanged.
        if (director != null)
        {
            TimelineAsset timeline = director.playableAsset as TimelineAsset;
            foreach (TrackAsset track in timeline.GetOutputTracks())
            {
                if (track != null)
                {
                    foreach (TimelineClip clip in track.GetClips())
                    {
                        if (clip.asset is FyEventPlayableClip)
                        {
                            // The clip keeps its start time; only its length changes.
                            clip.duration = c_FrameDurarion;
                        }
                    }
                }
            }
        }
    }
}
