namespace SRDebugger.Services
{
    /// <summary>
    ///     Bug report complete callback
    /// </summary>
    /// <param name="didSucceed"></param>
    /// <param name="errorMessage"></param>
    public delegate void BugReportCompleteCallback(bool didSucceed, string errorMessage);

    /// <summary>
    ///     Bug report progress callback
    /// </summary>
    public delegate void BugReportProgressCallback(float progress);

    /// <summary>
    ///     Responsible for building and sending bug reports
    /// </summary>
    public interface IBugReportService
    {
        /// <summary>
        ///     Sends a bug report
        /// </summary>
        /// <param name="report">Report to send</param>
        /// <param name="completeHandler">Completion handler</param>
        /// <param name="progressCallback">Progress callback</param>
        void SendBugReport(BugReport report, BugReportCompleteCallback completeHandler,
            BugReportProgressCallback progressCallback = null);
    }
}
