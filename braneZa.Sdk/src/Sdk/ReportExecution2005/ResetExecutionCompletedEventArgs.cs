using System;
using System.ComponentModel;

namespace TorriRa.Sdk.ReportExecution2005
{
    /// <summary>
    /// Completion of an asynchronous ResetExecution call of the report execution service.
    /// </summary>
    public class ResetExecutionCompletedEventArgs : AsyncCompletedEventArgs
    {
        internal ResetExecutionCompletedEventArgs(Exception exception, bool cancelled, object userState)
            : base(exception, cancelled, userState)
        {
        }
    }
}
