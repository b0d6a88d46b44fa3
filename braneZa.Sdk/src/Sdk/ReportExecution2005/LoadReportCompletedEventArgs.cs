using System;
using System.ComponentModel;

namespace TorriRa.Sdk.ReportExecution2005
{
    /// <summary>
    /// Completion of an asynchronous LoadReport call of the report execution service.
    /// </summary>
    public class LoadReportCompletedEventArgs : AsyncCompletedEventArgs
    {
        internal LoadReportCompletedEventArgs(Exception exception, bool cancelled, object userState)
            : base(exception, cancelled, userState)
        {
        }
    }
}
