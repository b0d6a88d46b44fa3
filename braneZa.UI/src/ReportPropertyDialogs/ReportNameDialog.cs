/*
 * Prompts for a report's name, prefilled with the owner's current RDL report name. OK is enabled
 * only while the text box holds non-whitespace text. Clicking OK, or pressing Return in the box
 * while OK is enabled, runs TryCommitAndClose. That renames the report through the owner's command
 * manager when the text differs, marks the name as user-specified and closes with DialogResult
 * true. If committing throws, an error box appears and the dialog stays open for correction.
 * Escape or Cancel closes with DialogResult false.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using TorriRa.Common;
using TorriRa.UI.ReportControls;


namespace TorriRa.UI.ReportPropertyDialogs
{
	/// <summary>
	/// Interaction logic for ReportNameDialog.xaml
	/// </summary>
	public partial class ReportNameDialog : Window
	{
        #region Instance Members
        private ReportControl _ownerReportControl;
        #endregion

        public ReportNameDialog( ReportControl ownerReportControl )
		{
			this.InitializeComponent();
            // The title comes from a format resource filled with the resource word for a report.
            this.Title = string.Format(CommonResources.GetString("Designer.Report.NameForNewReport"), CommonResources.GetString("Designer.Report"));
            _ownerReportControl = ownerReportControl;
            // Handlers are attached in Loaded, and the text is filled in only after they exist.
            this.Loaded += new RoutedEventHandler(ReportNameDialog_Loaded);
		}

        private void ReportNameDialog_Loaded(object sender, RoutedEventArgs e)
        {
            RegisterUIHandlers();
            // Handlers are already registered, so this assignment runs the TextChanged check; an
            // empty or blank current name leaves OK disabled.
            _textBoxReportName.Text = _ownerReportControl.RDLReport.Name;
            // The GotFocus handler is registered by now, so focusing selects the whole prefilled
            // name and typing replaces it.
            _textBoxReportName.Focus();
        }

        #region Implementation
        private void RegisterUIHandlers()
        {
            _buttonOk.Click += new System.Windows.RoutedEventHandler( _buttonOk_Click );
            _buttonCancel.Click += new System.Windows.RoutedEventHandler( _buttonCancel_Click );
            this.KeyDown += new KeyEventHandler( HandleKeyDown );
            this.PreviewKeyDown += new KeyEventHandler(HandlePreviewKeyDown);

            _textBoxReportName.TextChanged += new TextChangedEventHandler( _textBoxReportName_TextChanged );
            _textBoxReportName.GotFocus += new RoutedEventHandler( _textBoxReportName_GotFocus );
            _textBoxReportName.KeyDown += new KeyEventHandler( _textBoxReportName_KeyDown );
        }

        private void _textBoxReportName_KeyDown( object sender, KeyEventArgs e )
        {
            // Checking IsEnabled keeps Return from committing a blank name, because OK is disabled
            // for blank text.
            if (Key.Return == e.Key && _buttonOk.IsEnabled)
            {
                TryCommitAndClose();
            }
        }

        private void _textBoxReportName_GotFocus( object sender, RoutedEventArgs e )
        {
            _textBoxReportName.SelectAll();
        }

        private void _textBoxReportName_TextChanged( object sender, RoutedEventArgs e )
        {
            TextBox textControl = sender as TextBox;
            if( textControl != null )
            {
                // Whitespace-only text such as "   " trims to empty and disables OK.
                if( textControl.Text.Trim().Equals(string.Empty) )
                {
                    _buttonOk.IsEnabled = false;
                }
                else
                {
                    _buttonOk.IsEnabled = true;
                }
            }
        }

        private void _buttonCancel_Click( object sender, RoutedEventArgs e )
        {
            // The caller sees false from ShowDialog.
            this.DialogResult = new bool?( false );
            this.Close();
        }

        private void _buttonOk_Click( object sender, RoutedEventArgs e )
        {
            TryCommitAndClose();
        }

        private void HandleKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
            {
                _buttonCancel_Click(sender, e);
            }
        }

        private void HandlePreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                // Return is marked handled while OK or Cancel has focus, so that key press goes no
                // further.
                if (this._buttonOk.IsFocused || this._buttonCancel.IsFocused)
                    e.Handled = true;
            }
        }

        private void TryCommitAndClose()
        {
            try
            {
                CommitChanges();
            }
            catch( Exception ex )
            {
                // Any exception from the rename is shown under the invalid-name title.
                MessageBoxTools.ShowOKMessage(ex, CommonResources.GetString("UIControl.ReportNameDialog.InvalidReportNameTitle"), MessageBoxTools.MessageBoxType.Error);
                // Returning here skips the DialogResult and Close below, so the user can edit and
                // try again.
                return;
            }

            this.DialogResult = true;
            this.Close();
        }

        private void CommitChanges()
        {
            // A null current name always triggers a rename. Otherwise the comparison is exact and
            // untrimmed, so "Sales " differs from "Sales" and is applied.
            if( _ownerReportControl.RDLReport.Name == null || !(_ownerReportControl.RDLReport.Name.Equals(_textBoxReportName.Text)) )
            {
                TorriRa.Sdk.Commands.RenameReportCommand renameCmd = new TorriRa.Sdk.Commands.RenameReportCommand( _ownerReportControl.RDLReport );
                renameCmd.NewName = this._textBoxReportName.Text;
                // Running the rename through the command manager lets it take part in that
                // manager's command handling.
                _ownerReportControl.GetCommandManager().DoCommand( renameCmd );
            }

            // Set even when the name was left unchanged, since confirming counts as the user
            // choosing the name.
            _ownerReportControl.HasUserSpecifiedReportName = true;
        }
        #endregion       
	}
}
