using System;
using System.ComponentModel;

namespace TorriRa.Sdk.ReportExecution2005
{
    /// <summary>
    /// Completion of an asynchronous LoadDrillthroughTarget call of the report execution service.
    /// </summary>
    public class LoadDrillthroughTargetCompletedEventArgs : AsyncCompletedEventArgs
    {
        internal LoadDrillthroughTargetCompletedEventArgs(Exception exception, bool cancelled, object userState)
            : base(exception, cancelled, userState)
        {
        }
    }
}
