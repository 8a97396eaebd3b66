#region

using System;

#endregion

namespace SRDebugger.Services
{
    /// <summary>
    ///     Provides access to SRDebugger UI
    /// </summary>
    public interface IDebugPanelService
    {
        /// <summary>
        ///     Determines if the debug UI has been loaded / instantiated.
        /// </summary>
        bool IsLoaded { get; }

        /// <summary>
        ///     Gets or sets if the debug panel is currently visible.
        /// </summary>
        bool IsVisible { get; set; }

        /// <summary>
        ///     If the panel is currently visible, and a valid tab is open, this
        ///     will return the currently open (active) tab.
        /// </summary>
        DefaultTabs? ActiveTab { get; }

        /// <summary>
        ///     Called when visibility changes
        /// </summary>
        event Action<IDebugPanelService, bool> VisibilityChanged;

        /// <summary>
        ///     Unloads all the Debug UI, if it is present.
        /// </summary>
        void Unload();

        /// <summary>
        ///     Open the specified tab
        /// </summary>
        /// <param name="tab">Tab to open</param>
        void OpenTab(DefaultTabs tab);
    }
}
