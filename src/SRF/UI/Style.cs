using System;
using UnityEngine;

namespace SRF.UI
{
    /// <summary>
    ///     Represents a single style available in a StyleSheet.
    /// </summary>
    [Serializable]
    public class Style
    {
        /// <summary>
        ///     Background image to display
        /// </summary>
        public Sprite Image;

        /// <summary>
        ///     Color used when the mouse is pressed down
        /// </summary>
        public Color ActiveColor = Color.white;

        /// <summary>
        ///     Disabled colour, used for non-interactable
        /// </summary>
        public Color DisabledColor = Color.white;

        /// <summary>
        ///     Color used when the mouse is hovering
        /// </summary>
        public Color HoverColor = Color.white;

        /// <summary>
        ///     Color used when mouse is not interacting
        /// </summary>
        public Color NormalColor = Color.white;

        /// <summary>
        ///     Copies all the data from this style to a new instance
        /// </summary>
        /// <returns></returns>
        public Style Copy()
        {
            // Colors are structs, so the copy gets its own values; the Sprite reference is shared,
            // not duplicated.
            var style = new Style();
            style.CopyFrom(this);
            return style;
        }

        /// <summary>
        ///     Copies all the data from the style parameter, to this style
        /// </summary>
        /// <param name="style"></param>
        public void CopyFrom(Style style)
        {
            // A null argument throws NullReferenceException here. A field added to Style must also
            // be copied here, or Copy leaves it at its default.
            Image = style.Image;
            NormalColor = style.NormalColor;
            HoverColor = style.HoverColor;
            ActiveColor = style.ActiveColor;
            DisabledColor = style.DisabledColor;
        }
    }
}
