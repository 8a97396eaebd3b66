/*
 * Timeline track for event clips, bound to a Transform, drawn green.
 */
using UnityEngine;
using UnityEngine.Timeline;

[TrackColor(0.1f, 1f, 0.1f)]
[TrackClipType(typeof(FyEventPlayableClip))]
[TrackBindingType(typeof(Transform))]
public class FyEventPlayableTrack : TrackAsset
{
}
