using System;
using System.ComponentModel;

namespace TorriRa.Sdk.ReportExecution2005
{
    /// <summary>
    /// Completion of an asynchronous SetExecutionParameters call of the report execution service.
    /// </summary>
    public class SetExecutionParametersCompletedEventArgs : AsyncCompletedEventArgs
    {
        internal SetExecutionParametersCompletedEventArgs(Exception exception, bool cancelled, object userState)
            : base(exception, cancelled, userState)
        {
        }
    }
}
