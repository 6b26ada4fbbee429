using JetBrains.Annotations;
using UnityEngine;

namespace SRDebugger.Services
{
    /// <summary>
    /// Sends bug reports.
    /// </summary>
    public interface IBugReportService
    {
        /// <summary>
        /// Submit a bug report.
        /// </summary>
        /// <param name="report">The report to submit.</param>
        /// <param name="completeHandler">Called when the submission has finished.</param>
        /// <param name="progressCallback">Optional; called as the submission progresses.</param>
        void SendBugReport(BugReport report, BugReportCompleteCallback completeHandler,
            BugReportProgressCallback progressCallback = null);
    }
}
