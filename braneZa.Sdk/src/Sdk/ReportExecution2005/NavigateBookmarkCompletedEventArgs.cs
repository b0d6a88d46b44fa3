using System;
using System.ComponentModel;

namespace TorriRa.Sdk.ReportExecution2005
{
    /// <summary>
    /// Completion of an asynchronous NavigateBookmark call of the report execution service.
    /// </summary>
    public class NavigateBookmarkCompletedEventArgs : AsyncCompletedEventArgs
    {
        internal NavigateBookmarkCompletedEventArgs(Exception exception, bool cancelled, object userState)
            : base(exception, cancelled, userState)
        {
        }
    }
}
