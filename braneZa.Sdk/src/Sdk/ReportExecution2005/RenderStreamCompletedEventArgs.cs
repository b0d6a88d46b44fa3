using System;
using System.ComponentModel;

namespace TorriRa.Sdk.ReportExecution2005
{
    /// <summary>
    /// Completion of an asynchronous RenderStream call of the report execution service.
    /// </summary>
    public class RenderStreamCompletedEventArgs : AsyncCompletedEventArgs
    {
        internal RenderStreamCompletedEventArgs(Exception exception, bool cancelled, object userState)
            : base(exception, cancelled, userState)
        {
        }
    }
}
