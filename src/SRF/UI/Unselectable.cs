using UnityEngine;
using UnityEngine.EventSystems;

namespace SRF.UI
{
    /// <summary>
    ///     Component for Selectable to ignor/remove initial selection
    /// </summary>
    [AddComponentMenu("SRF/UI/Unselectable")]
    public sealed class Unselectable : SRMonoBehaviour, ISelectHandler
    {
        /// <summary>
        ///     Suspected selected
        /// </summary>
        private bool _suspectedSelected;

        /// <summary>
        ///     Called when someone selects this handler.
        /// </summary>
        /// <param name="eventData"></param>
        public void OnSelect(BaseEventData eventData)
        {
            // Only sets a flag; the clearing is deferred to Update instead of being done inside
            // the select callback.
            _suspectedSelected = true;
        }

        /// <summary>
        ///     Unity event
        /// </summary>
        private void Update()
        {
            if (!_suspectedSelected)
            {
                return;
            }

            // Clears the selection only if this object still holds it, so a selection that has
            // since moved elsewhere is kept.
            if (EventSystem.current.currentSelectedGameObject == CachedGameObject)
            {
                EventSystem.current.SetSelectedGameObject(null);
            }

            // Reset so later frames do nothing until the next OnSelect.
            _suspectedSelected = false;
        }
    }
}
