/*
 * Edits the caption text of a chart Title. The change is applied as a TitleCaptionChangeCommand
 * through the report control's command manager, not by setting the caption directly. Return in the
 * text box, the close button, and an accepted expression from the expression editor all go through
 * UpdateTitleHandler. That handler enforces ChartDefaults.MaxTitleLength when a limit is set.
 * Escape closes the dialog without applying anything.
 */
using System;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

using TorriRa.BusinessLayer;
using TorriRa.Common;
using TorriRa.Sdk.Commands;
using static TorriRa.Sdk.Constants;
using TorriRa.UI.ReportControls;
using TorriRa.RDL;


namespace TorriRa.UI.ReportPropertyDialogs
{
    /// <summary>
    /// Interaction logic for TitleChangeDialog.xaml
    /// </summary>
    public partial class TitleChangeDialog : Window
    {
        private readonly Title _Title;
        private readonly Chart _RdlChart;
        private readonly ICommandManager _CommandManager;
        private readonly ReportControl _ReportControl;

        /// <summary>
        /// Kept private so that the dialog can only be built with a title, chart and report
        /// control.
        /// </summary>
        private TitleChangeDialog()
        {
            // we don't want this class used this way
        }

        /// <summary>
        /// constructor
        /// </summary>
        /// <param name="title">the title to change</param>
        /// <param name="reportControl">the reportControl containing the title, used for the expression builder dialog</param>
        public TitleChangeDialog(Title title, Chart rdlChart, ReportControl reportControl)
        {
            // All three arguments are required. A null in any of them throws before any UI is
            // created.
            if (title == null || rdlChart == null || reportControl == null)
                throw new ArgumentNullException("Title, chart, report control can not be null");

            InitializeComponent();

            _Title = title;
            _RdlChart = rdlChart;
            _ReportControl = reportControl;
            // The command manager is taken once from the report control, and every caption change
            // is issued through it.
            _CommandManager = reportControl.GetCommandManager();

            // A missing caption or empty source shows an empty box instead of throwing.
            if (_Title.Caption == null || string.IsNullOrEmpty(_Title.Caption.Source))
                _txtTitle.Text = string.Empty;
            else
                _txtTitle.Text = _Title.Caption.Source;

            this.KeyDown += new KeyEventHandler(HandleKeyDown);
            this.PreviewKeyDown += new KeyEventHandler(HandlePreviewKeyDown);

        }

        private void OnTxtTitleKeyDown(object sender, KeyEventArgs e)
        {
            if (Key.Return == e.Key)
            {
                this.UpdateTitleHandler();
            }
        }

        private void UpdateTitleHandler()
        {
            // The limit applies only when MaxTitleLength has a value. Example: with a limit of 50,
            // 51 characters shows the message and issues no command. A command is issued even when
            // the text is unchanged.
            if (!ChartDefaults.MaxTitleLength.HasValue
                || (ChartDefaults.MaxTitleLength.HasValue && _txtTitle.Text.Length <= ChartDefaults.MaxTitleLength.Value))
            {
                TitleCaptionChangeCommand command = new TitleCaptionChangeCommand(this._Title);
                command.NewCaption = _txtTitle.Text;
                this._CommandManager.DoCommand(command);
            }
            else
            {
                MessageBoxTools.ShowOKMessage(
                    string.Format(CommonResources.GetString("Designer.Chart.Title.ExceedMaxLength"), ChartDefaults.MaxTitleLength.Value.ToString()),
                    MessageBoxTools.MessageBoxType.Information);
            }
        }


        private void HandleBuildExpression(object sender, RoutedEventArgs e)
        {

            // The editor is seeded with the current text box contents.
            Controls.ExpressionEditorControl exp = new TorriRa.UI.Controls.ExpressionEditorControl(_txtTitle.Text, _ReportControl.ExpressionList, _RdlChart.Title);

            exp.Owner = this;
            bool? result = exp.ShowDialog();

            // Only a true result copies the expression back and applies it immediately. Cancel or
            // a null result leaves the title unchanged.
            if (result.HasValue && result.Value)
            {
                _txtTitle.Text = exp.ExpressionString;

                this.UpdateTitleHandler();
            }
        }

        private void HighlightAll(object sender, RoutedEventArgs e)
        {
            TextBox txtBox = sender as TextBox;
            if (txtBox != null)
                txtBox.SelectAll();

        }

        private void OnClose(object sender, RoutedEventArgs e)
        {
            // Applies before closing. A title that is too long shows the message and the window
            // still closes unchanged.
            this.UpdateTitleHandler();
            this.Close();
        }

        private void HandleKeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {

            if (e.Key == Key.Escape)
            {
                this.Close();
            }
        }

        private void HandlePreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Swallows Return on the focused Cancel button so it is not treated as a click.
            if (e.Key == Key.Return && _btnCancel.IsFocused)
            {
                e.Handled = true;
            }
        }
    }
}
