namespace SRDebugger.Services
{
    /// <summary>
    ///     Access to the debug trigger
    /// </summary>
    public interface IDebugTriggerService
    {
        /// <summary>
        ///     Gets or sets whether the debug trigger is enabled and visible to users
        /// </summary>
        bool IsEnabled { get; set; }

        /// <summary>
        ///     Gets or sets the position of the debug trigger
        /// </summary>
        PinAlignment Position { get; set; }
    }
}
