namespace SRDebugger
{
    /// <summary>
    ///     Default (included) tabs
    /// </summary>
    public enum DefaultTabs
    {
        /// <summary>
        ///     System information
        /// </summary>
        SystemInformation,

        /// <summary>
        ///     Options
        /// </summary>
        Options,

        /// <summary>
        ///     Console log viewer
        /// </summary>
        Console,

        /// <summary>
        ///     Profiler information (if available)
        /// </summary>
        Profiler,

        /// <summary>
        ///     Bug Reporter
        /// </summary>
        BugReporter
    }
}
