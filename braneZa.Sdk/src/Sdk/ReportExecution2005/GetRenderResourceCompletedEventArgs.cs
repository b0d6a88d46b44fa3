using System;
using System.ComponentModel;

namespace TorriRa.Sdk.ReportExecution2005
{
    /// <summary>
    /// Completion of an asynchronous GetRenderResource call of the report execution service.
    /// </summary>
    public class GetRenderResourceCompletedEventArgs : AsyncCompletedEventArgs
    {
        internal GetRenderResourceCompletedEventArgs(Exception exception, bool cancelled, object userState)
            : base(exception, cancelled, userState)
        {
        }
    }
}
