using System;
using System.ComponentModel;

namespace TorriRa.Sdk.ReportExecution2005
{
    /// <summary>
    /// Completion of an asynchronous ListSecureMethods call of the report execution service.
    /// </summary>
    public class ListSecureMethodsCompletedEventArgs : AsyncCompletedEventArgs
    {
        internal ListSecureMethodsCompletedEventArgs(Exception exception, bool cancelled, object userState)
            : base(exception, cancelled, userState)
        {
        }
    }
}
