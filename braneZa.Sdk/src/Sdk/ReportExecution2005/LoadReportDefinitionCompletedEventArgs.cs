using System;
using System.ComponentModel;

namespace TorriRa.Sdk.ReportExecution2005
{
    /// <summary>
    /// Completion of an asynchronous LoadReportDefinition call of the report execution service.
    /// </summary>
    public class LoadReportDefinitionCompletedEventArgs : AsyncCompletedEventArgs
    {
        internal LoadReportDefinitionCompletedEventArgs(Exception exception, bool cancelled, object userState)
            : base(exception, cancelled, userState)
        {
        }
    }
}
