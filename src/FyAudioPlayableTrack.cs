/*
 * Timeline track for audio clips, bound to the GameObject that plays them.
 */
using UnityEngine;
using UnityEngine.Timeline;

[TrackColor(1, 1, 0.1f)]
[TrackClipType(typeof(FyAudioPlayableClip))]
[TrackBindingType(typeof(GameObject))]
public class FyAudioPlayableTrack : TrackAsset
{
}
