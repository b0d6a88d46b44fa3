using System;
using System.ComponentModel;

namespace TorriRa.Sdk.ReportExecution2005
{
    /// <summary>
    /// Completion of an asynchronous GetExecutionInfo call of the report execution service.
    /// </summary>
    public class GetExecutionInfoCompletedEventArgs : AsyncCompletedEventArgs
    {
        internal GetExecutionInfoCompletedEventArgs(Exception exception, bool cancelled, object userState)
            : base(exception, cancelled, userState)
        {
        }
    }
}
