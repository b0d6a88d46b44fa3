using System;
using System.Net;
using System.Text;
using System.Windows.Controls;
using System.Windows.Input;

using TorriRa.BusinessLayer;
using TorriRa.Common;
using TorriRa.Logging;
using TorriRa.UI.Appearance;
using TorriRa.UI.Properties;
using TorriRa.Sdk.ReportService2005;

namespace TorriRa.UI.ReportPropertyDialogs
{
    /// <summary>
    /// Interaction logic for ReportServerConnectDialog.xaml
    /// </summary>
    public partial class ReportServerConnectDialog : System.Windows.Window
    {
        private static readonly string _httpURLPrepend = "http://";
        private static readonly string _webServiceFileName = "ReportService2005.asmx";
        private static readonly char _pathSeperator = '/';
        private ReportingService2005 _reportService;
        private static ILogger _logger;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="service">A reference to the currently loaded report service</param>
        /// <param name="owner"></param>
        public ReportServerConnectDialog(ReportingService2005 service, System.Windows.Window owner)
        {
            this.InitializeComponent();

            this.Owner = owner;
            // The owner has to be set before ShowDialog for WindowStartupLocation="CenterOwner" to
            // place the dialog over it.
            this.Background = new System.Windows.Media.SolidColorBrush(Styles.PropertyDialogBox_BackgroundColor);

            //
            // Let's see if we already have a URL stored.
            //
            if (!string.IsNullOrEmpty(Settings.Default.ReportServerURL))
            {
                this.txtServerURL.Text = Settings.Default.ReportServerURL;
            }
            else
            {
                // Let's fill in the http:// prepend as a value add-- saves them a keystroke.
                this.txtServerURL.Text = _httpURLPrepend;
            }

            // This service may be null. HandleConnect then creates one that uses the current
            // Windows credentials.
            this._reportService = service;

            // Handle the ESC key.
            this.KeyDown += new System.Windows.Input.KeyEventHandler(HandleKeyDown);
        }

        void txtServerURL_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Connect is enabled only while the box holds text. The property is written only when
            // its value would actually change.
            if (this.btnAccept.IsEnabled != !(string.IsNullOrEmpty(this.txtServerURL.Text)))
            {
                this.btnAccept.IsEnabled = !(string.IsNullOrEmpty(this.txtServerURL.Text));
            }
        }

        /// <summary>
        /// Generic Textbox GotFocus event handler; selects all text in the textbox for selection.
        /// </summary>
        /// <param name="sender">The object which raised the event</param>
        /// <param name="e">The event arguments</param>
        private void Textbox_GotFocus(object sender, System.Windows.RoutedEventArgs e)
        {
            System.Windows.Controls.TextBox textbox = sender as System.Windows.Controls.TextBox;

            if (textbox != null)
            {
                textbox.SelectAll();
            }
        }

        /// <summary>
        /// Generic Textbox PreviewKeyDown event handler.
        /// </summary>
        /// <param name="sender">The object which raised the event</param>
        /// <param name="e">The event arguments</param>
        private void Textbox_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Banish those pesky spaces.
            if (e.Key == Key.Space)
            {
                // Spaces are blocked at key level because they are not valid in the URL. Text that
                // is pasted in can still contain them.
                e.Handled = true;
            }
            else if (e.Key == Key.Enter)
            {
                // Marked as handled so the Enter key does not travel on to another handler after
                // the connect attempt.
                e.Handled = true;
                this.HandleConnect(sender, e);
            }
        }

        /// <summary>
        /// Handle the escape key.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void HandleKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
            {
                e.Handled = true;
                // The sender is not used by HandleClose, so null is passed.
                this.HandleClose(null, e);
            }
        }

        /// <summary>
        /// Handle the close button and menu item click event.
        /// </summary>
        private void HandleClose(object sender, System.Windows.RoutedEventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// Handle the connect button click event.
        /// </summary>
        private void HandleConnect(object sender, System.Windows.RoutedEventArgs e)
        {
            // Check if the textbox is NOT empty.
            if (!(string.IsNullOrEmpty(this.txtServerURL.Text)))
            {
                // Check if the textbox is NOT equal to the value stored in the Settings.
                // We want to test-- maybe the item is good, but the server happens not to be present.
                if (string.Compare(Settings.Default.ReportServerURL, this.txtServerURL.Text, true) != 0)
                {
                    StringBuilder serverURL = new StringBuilder();
                    serverURL.Append(this.txtServerURL.Text);

                    if (!(this.txtServerURL.Text[this.txtServerURL.Text.Length - 1].Equals(_pathSeperator)))
                    {
                        serverURL.Append(_pathSeperator);
                    }

                    serverURL.Append(_webServiceFileName);

                    if (this._reportService == null)
                    {
                        this._reportService = new ReportingService2005();
                        this._reportService.Credentials = CredentialCache.DefaultCredentials;
                    }

                    // Save off the current cursor
                    System.Windows.Input.Cursor oldCursor = this.Cursor;

                    // Temporarily set the mouse cursor to Wait, as we'll be blocking until we get a response.
                    this.Cursor = System.Windows.Input.Cursors.Wait;

                    // This call blocks the UI thread until the server answers or the request
                    // fails. The wait cursor is the only feedback during that time.
                    try
                    {
                        this._reportService.Url = serverURL.ToString();

                        // Test that it's there by requesting the permissions of the root.  No return value
                        // expected, simply need it to not hurl exceptions.
                        this._reportService.GetPermissions(@"/");
                    }
                    catch (Exception ex)
                    {
                        // On failure, the service is pointed back at the last saved URL, so a
                        // shared service passed in by the caller keeps working. With nothing
                        // saved, it keeps the URL that failed.
                        string oldURL = GetReportServerURL();

                        if (!(string.IsNullOrEmpty(oldURL)))
                        {
                            this._reportService.Url = oldURL;
                        }

                        if (LOGGER.IsErrorEnabled)
                        {
                            LOGGER.Error("Could not connect to the Report Server: " + ex.ToString());
                        }

                        this.txtServerURL.SelectAll();
                        this.txtServerURL.Focus();

                        MessageBoxTools.ShowOKMessage(
                            string.Format(CommonResources.GetString("Designer.ReportServerBrowser.Error.ServerNotFound"),
                            this.txtServerURL.Text), MessageBoxTools.MessageBoxType.Error);

                        // Early return, so as not to continue to close the dialog.
                        return;
                    }
                    finally
                    {
                        // Restore the old mouse cursor.
                        this.Cursor = oldCursor;
                    }

                    // Store it.
                    Settings.Default.ReportServerURL = this.txtServerURL.Text;
                    // The URL is saved as the user typed it, without the .asmx suffix.
                    // GetReportServerURL adds the suffix again on every read.
                    Settings.Default.Save();

                    // Close the dialog.
                    this.DialogResult = true;
                    this.Close();
                }
                else
                {
                    this.DialogResult = false;
                    this.Close();
                }
            }
            else
            {
                this.DialogResult = false;
                this.Close();
            }
        }

        /// <summary>
        /// Displays the modal dialog; waits for user to close the dialog.
        /// </summary>
        /// <returns>The reference to the connected Web Service, null otherwise.</returns>
        public ReportingService2005 ShowDialog()
        {
            // Put the focus in the textbox.
            this.txtServerURL.Focus();

            // Retrieve the result from ShowDialog.
            bool? result = base.ShowDialog();

            // The dialog returns the service only when Connect succeeded with a new URL. An
            // unchanged URL, an empty box or a cancel all return null, even if a service was
            // passed in.
            if ((result.HasValue == true) && (result.Value == true))
            {
                return this._reportService;
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Retrieves the report server address URL.
        /// </summary>
        /// <returns>The report server address URL if it's saved.  null otherwise.</returns>
        public static string GetReportServerURL()
        {
            // When no URL is stored, the result is null rather than an empty string, so callers
            // can test for null alone.
            if (string.IsNullOrEmpty(Settings.Default.ReportServerURL))
            {
                return null;
            }
            else
            {
                StringBuilder serverURL = new StringBuilder();
                serverURL.Append(Settings.Default.ReportServerURL);

                if (!(Settings.Default.ReportServerURL[Settings.Default.ReportServerURL.Length - 1].Equals(_pathSeperator)))
                {
                    serverURL.Append(_pathSeperator);
                }

                serverURL.Append(_webServiceFileName);

                return serverURL.ToString();
            }
        }

        private static ILogger LOGGER
        {
            get
            {
                // The logger is created the first time it is used rather than in a static
                // initializer. No locking is used, so two threads could each create one.
                if (_logger == null)
                {
                    _logger = SDK.GetLogger(typeof(ReportServerConnectDialog));
                }

                return ReportServerConnectDialog._logger;
            }
        }
   }
}
