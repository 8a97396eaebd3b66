/*
 * Declares a Timeline track that holds FySubtitlesPlayableClip clips and is bound to a Transform.
 */
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.Events;
using UnityEngine.Timeline;

[TrackColor(0.1f, 1.0f, 0.1f)]
[TrackClipType(typeof(FySubtitlesPlayableClip))]
[TrackBindingType(typeof(Transform))]
public class FySubtitlesPlayableTrack : TrackAsset
{
}
