using System;
using System.ComponentModel;

namespace TorriRa.Sdk.ReportExecution2005
{
    /// <summary>
    /// Completion of an asynchronous FindString call of the report execution service.
    /// </summary>
    public class FindStringCompletedEventArgs : AsyncCompletedEventArgs
    {
        internal FindStringCompletedEventArgs(Exception exception, bool cancelled, object userState)
            : base(exception, cancelled, userState)
        {
        }
    }
}
