namespace SRDebugger.Services
{
    /// <summary>
    /// Bug Report complete callback delegate.
    /// </summary>
    public delegate void BugReportCompleteCallback(bool didSucceed, string errorMessage);

    /// <summary>
    /// Bug report progress callback delegate. Progress is between 0 (no progress) and 1 (complete).
    /// </summary>
    public delegate void BugReportProgressCallback(float progress);
}
