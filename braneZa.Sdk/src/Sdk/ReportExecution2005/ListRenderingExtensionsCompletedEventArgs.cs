using System;
using System.ComponentModel;

namespace TorriRa.Sdk.ReportExecution2005
{
    /// <summary>
    /// Completion of an asynchronous ListRenderingExtensions call of the report execution service.
    /// </summary>
    public class ListRenderingExtensionsCompletedEventArgs : AsyncCompletedEventArgs
    {
        internal ListRenderingExtensionsCompletedEventArgs(Exception exception, bool cancelled, object userState)
            : base(exception, cancelled, userState)
        {
        }
    }
}
