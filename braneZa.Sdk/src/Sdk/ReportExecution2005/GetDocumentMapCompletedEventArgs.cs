using System;
using System.ComponentModel;

namespace TorriRa.Sdk.ReportExecution2005
{
    /// <summary>
    /// Completion of an asynchronous GetDocumentMap call of the report execution service.
    /// </summary>
    public class GetDocumentMapCompletedEventArgs : AsyncCompletedEventArgs
    {
        internal GetDocumentMapCompletedEventArgs(Exception exception, bool cancelled, object userState)
            : base(exception, cancelled, userState)
        {
        }
    }
}
