using System;
using System.ComponentModel;

namespace TorriRa.Sdk.ReportExecution2005
{
    /// <summary>
    /// Completion of an asynchronous NavigateDocumentMap call of the report execution service.
    /// </summary>
    public class NavigateDocumentMapCompletedEventArgs : AsyncCompletedEventArgs
    {
        internal NavigateDocumentMapCompletedEventArgs(Exception exception, bool cancelled, object userState)
            : base(exception, cancelled, userState)
        {
        }
    }
}
