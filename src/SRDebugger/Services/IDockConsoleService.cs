#region


#endregion

namespace SRDebugger.Services
{
    /// <summary>
    ///     Access to the docked console. Allows showing, expanding and aligning it.
    /// </summary>
    public interface IDockConsoleService
    {
        /// <summary>
        ///     Is the dock console visible?
        /// </summary>
        bool IsVisible { get; set; }

        /// <summary>
        ///     Is the dock console expanded?
        /// </summary>
        bool IsExpanded { get; set; }

        /// <summary>
        ///     Alignment of the docked console (top center, or bottom center)
        /// </summary>
        ConsoleAlignment Alignment { get; set; }
    }
}
