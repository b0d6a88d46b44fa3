/*
 * Shows product and license information in a window and offers buttons for technical support, help
 * and entering a new license. The constructor only sets the title and the key handlers. The
 * license holder, seat count and version text are filled in by OnActivated from the SDK peer's
 * current license. When a new license is accepted in the trial dialog, the peer is closed and
 * reopened. Escape closes the window.
 */
namespace TorriRa.UI.ReportPropertyDialogs
{
    using System;
    using System.Diagnostics;
    using System.Windows;
    using System.Windows.Input;
    using BusinessLayer = TorriRa.BusinessLayer;

    /// <summary>
    /// Interaction logic for AboutDialog.xaml
    /// </summary>
    public partial class AboutDialog : Window
    {
        /// <summary>
        /// These hold copies of the license data, which OnActivated overwrites each time it runs.
        /// </summary>
        TorriRa.Common.Licensing.License license;
        string licenseOwner;
        int licenseCount;
        string productVersion;
        private UIEngine _uiEngine;

        public AboutDialog(UIEngine uiEngine)
        {
            this.InitializeComponent();
            this.Title += Constants.ProductName;
            _uiEngine = uiEngine;

            this.KeyDown += new KeyEventHandler(HandleKeyDown);
            this.PreviewKeyDown += new KeyEventHandler(HandlePreviewKeyDown);
        }

        private void OnActivated(object sender, EventArgs e)
        {
            // The license is read here rather than in the constructor, so the text reflects the
            // license the peer holds whenever this handler runs.
            license = BusinessLayer.SDK.GetInstance().GetPeer().CurrentLicense;
            licenseOwner = license.CustomerName;
            licenseCount = license.NumberOfSeats;
            productVersion = BusinessLayer.SDK.GetInstance().ProductVersion.ToString();
            // Each resource string is a format pattern whose first placeholder receives the value.
            // The version line is followed by a newline and a second resource string used as it
            // is.
            this.CompanyName.Text = string.Format(this.Resources["AboutLicensedTo"].ToString(), licenseOwner);
            LicenseKeyCount.Text = string.Format(this.Resources["AboutLicenseCount"].ToString(), licenseCount.ToString());
            ProductInfoText.Text = string.Format(this.Resources["AboutProductVersion"].ToString(),
                productVersion.ToString()) + "\n" + this.Resources["AboutProductVersion2"].ToString();
        }

        private void OnTechSupportButtonClicked(object sender, EventArgs e)
        {
            try
            {
                // Opens the configured support URL through the shell. Any failure is shown to the
                // user in an error box instead of propagating.
                System.Diagnostics.Process.Start(Properties.Settings.Default.SupportURL);
            }
            catch (Exception ex)
            {
                MessageBoxTools.ShowOKMessage(ex, MessageBoxTools.MessageBoxType.Error);
            }
        }

        private void OnHelpButtonClicked(object sender, EventArgs e)
        {
            _uiEngine.LaunchHelp();
        }

        private void OnUpdateLicenseButtonClicked(object sender, EventArgs e)
        {
            var oldCursor = this.Cursor;
            // The old cursor is restored in finally, so the wait cursor is reset even if showing
            // the trial dialog throws.
            this.Cursor = Cursors.Wait;
            try
            {
                // The trial dialog opens in license-entry mode, with its header titles and buy
                // button hidden, centered over this window.
                var dialog = new TrialDialog(TrialDialogDisplayFlags.EnterLicense);
                // Turn off labelling
                dialog._firstHeaderTitle.Visibility = Visibility.Collapsed;
                dialog._secondHeaderTitle.Visibility = Visibility.Collapsed;
                dialog._buyNowButton.Visibility = Visibility.Collapsed;
                dialog.Owner = this;
                dialog.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                var result = dialog.ShowDialog();
                if (result == true)
                {
                    // Only a confirmed dialog (true) closes and reopens the peer. Cancelling or
                    // closing the dialog (false or null) leaves the peer untouched.
                    BusinessLayer.SDK.GetInstance().GetPeer().Close();
                    BusinessLayer.SDK.GetInstance().GetPeer().Open();
                }
                this.Focus(); // Owner needs focus or low-level WDWM (Vista) ActivePresentationSource() will get confused 
            }
            finally
            {
                this.Cursor = oldCursor;
            }
            
        }

        private void HandleKeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            switch (e.Key)
            {
                // Escape closes the window through the same OnClose handler.
                case System.Windows.Input.Key.Escape:
                    OnClose(sender, e);
                    break;
                default: break;
            }
        }

        private void HandlePreviewKeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            // Handling the preview event stops the KeyDown for Return from reaching later handlers
            // while OK has focus; other keys pass through unchanged.
            if (e.Key == System.Windows.Input.Key.Return &&
                OKButton.IsFocused)
            {
                // squelch the system beep...
                e.Handled = true;
            }
        }

        private void OnClose(object sender, System.Windows.RoutedEventArgs e)
        {
            this.Close();
        }
    }
}
