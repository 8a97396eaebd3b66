using System;
using UnityEngine;

[Serializable]
public abstract class FyPostProcessSetting : ICloneable
{
    //Controls the active status of the effect.
    [FyToggle("On", "Off")]
    public bool m_Enabled = true;

    protected FyPostProcessSetting() { }

    //used for making a copy of itself for blending purposes.
    public object Clone()
    {
        // A shallow copy; texture and colour references are shared with the original.
        return MemberwiseClone();
    }
}
