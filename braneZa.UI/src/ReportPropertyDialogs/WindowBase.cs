/*
 * A Window subclass whose closing override only forwards to the base Window behaviour.
 */
using System.ComponentModel;
using System.Windows;

namespace TorriRa.UI.ReportPropertyDialogs
{
    internal class WindowBase : Window
    {
        #region Public Methods
        #region OnClosing
        protected override void OnClosing(CancelEventArgs e)
        {
            base.OnClosing(e);
        }
        #endregion
        #endregion
    }
}
