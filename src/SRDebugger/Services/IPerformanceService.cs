namespace SRDebugger.Services
{
    /// <summary>
    ///     Performance monitoring service, provides hooks into system performance information.
    /// </summary>
    public interface IPerformanceService
    {
        /// <summary>
        ///     Gets the current frames per second.
        /// </summary>
        float CurrentFPS { get; }
    }
}
