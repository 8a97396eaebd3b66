using System;
using System.Collections.Generic;
using UnityEngine;

namespace SRF.UI
{
    /// <summary>
    ///     Provides a collection of styles for UI elements to use. Allows inheriting from another style sheet.
    /// </summary>
    [Serializable]
    public class StyleSheet : ScriptableObject
    {
        /// <summary>
        ///     Parent stylesheet
        /// </summary>
        [SerializeField]
        public StyleSheet Parent;

        /// <summary>
        ///     List of style keys
        /// </summary>
        [SerializeField]
        private List<string> _keys = new List<string>();

        /// <summary>
        ///     List of styles (matched against keys)
        /// </summary>
        [SerializeField]
        private List<Style> _styles = new List<Style>();

        /// <summary>
        ///     Gets a Style from the StyleSheet, or an appropriate default if none exists.
        /// </summary>
        /// <param name="key">String key to use when finding the correct Style.</param>
        /// <param name="searchParent">
        ///     If the key is not found in this stylesheet, this indicates whether it should be looked for in
        ///     the parent stylesheet.
        /// </param>
        /// <returns></returns>
        public Style GetStyle(string key, bool searchParent = true)
        {
            // _keys and _styles are parallel lists: a key's index selects the style at the same
            // index. IndexOf matches case-sensitively, and with duplicate keys the first one wins.
            var index = _keys.IndexOf(key);

            // Didn't find key?
            if (index < 0)
            {
                // Search parent
                if (searchParent && Parent != null)
                {
                    // searchParent is left at its default of true, so the lookup walks the whole
                    // ancestor chain.
                    return Parent.GetStyle(key);
                }

                // Returns null, not a default style, when no searched sheet has the key; callers
                // must handle null.
                return null;
            }

            // Throws ArgumentOutOfRangeException if _styles holds fewer entries than _keys.
            return _styles[index];
        }
    }
}
