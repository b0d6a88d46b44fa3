using System.Collections.Generic;

namespace TorriRa.RDL
{
    /// <summary>
    /// Collects the errors found while a report is read, each with its severity.
    /// </summary>
    public sealed class ReportLog
    {
        private readonly List<string> _ErrorItems = new List<string>();

        /// <summary>
        /// The messages logged so far, in order.
        /// </summary>
        public List<string> ErrorItems
        {
            get { return _ErrorItems; }
        }

        public void LogError(int severity, string message)
        {
            _ErrorItems.Add(string.Format("Severity {0}: {1}", severity, message));
        }
    }
}
