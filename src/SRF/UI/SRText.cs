using System;
using UnityEngine;
using UnityEngine.UI;

namespace SRF.UI
{
    /// <summary>
    ///     System text extension that can notify when the layout is dirty
    /// </summary>
    [AddComponentMenu("SRF/UI/SRText")]
    public class SRText : Text
    {
        /// <summary>
        ///     Called when calling SetLayoutDirty()
        /// </summary>
        public event Action<SRText> LayoutDirty;

        /// <summary>
        /// The base call runs first, so the layout is already marked dirty when subscribers hear of
        /// it.
        /// </summary>
        public override void SetLayoutDirty()
        {
            base.SetLayoutDirty();

            if (LayoutDirty != null)
            {
                // The handler receives the sender, so one handler can serve several texts.
                LayoutDirty(this);
            }
        }
    }
}
