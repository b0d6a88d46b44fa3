using System;
using System.ComponentModel;

namespace TorriRa.Sdk.ReportExecution2005
{
    /// <summary>
    /// Completion of an asynchronous SetExecutionCredentials call of the report execution service.
    /// </summary>
    public class SetExecutionCredentialsCompletedEventArgs : AsyncCompletedEventArgs
    {
        internal SetExecutionCredentialsCompletedEventArgs(Exception exception, bool cancelled, object userState)
            : base(exception, cancelled, userState)
        {
        }
    }
}
