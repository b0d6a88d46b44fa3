using System;
using System.ComponentModel;

namespace TorriRa.Sdk.ReportExecution2005
{
    /// <summary>
    /// Completion of an asynchronous Render call of the report execution service.
    /// </summary>
    public class RenderCompletedEventArgs : AsyncCompletedEventArgs
    {
        internal RenderCompletedEventArgs(Exception exception, bool cancelled, object userState)
            : base(exception, cancelled, userState)
        {
        }
    }
}
