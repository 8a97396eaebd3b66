/*
 * When the clip's playable starts playing, invokes every non-null event asset held in m_Events.
 */
using System;
using UnityEngine;
using UnityEngine.Playables;

[Serializable]
public class FyEventPlayableBehaviour : PlayableBehaviour
{
    public FyCollection m_Events = new FyCollection(typeof(FyEventAsset), false);

    public override void OnBehaviourPlay(Playable playable, FrameData data)
    {
        foreach (FyEventAsset eventAsset in m_Events)
        {
            if (eventAsset != null)
            {
                eventAsset.Invoke();
            }
        }
    }
}
