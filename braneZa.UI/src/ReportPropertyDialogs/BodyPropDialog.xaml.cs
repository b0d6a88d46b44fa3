/*
 * A modal WPF dialog edits two sizes in inches: the height of a report body and the width of the
 * report that owns it. ShowPropDialog fills both text boxes from the model and blocks in
 * ShowDialog. Whenever a box loses focus, ValidateTextBoxValue normalizes its text: bad or zero
 * input reverts to the last accepted text, and values above the page limit are capped. OnOk
 * validates both boxes again and compares them with the model. Only when a dimension differs does
 * it run the resize logic and execute the resulting command through the owning report control's
 * command manager.
 */
using System;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

using TorriRa.UI.ReportControls;
using TorriRa.UI.InteractionLogic;
using TorriRa.UI.InteractionLogic.ResizeImpl;

namespace TorriRa.UI.ReportPropertyDialogs
{
    /// <summary>
    /// Interaction logic for BodyPropDialog.xaml
    /// </summary>
    public partial class BodyPropDialog : Window, IRDLPropertyDialog
    {
        /// <summary>
        /// The body whose RDL height is read and written; the width belongs to the body's owning
        /// report.
        /// </summary>
        private ReportControls.BodyControl _bodyControl;

        /// <summary>
        /// Last accepted text of each box. ValidateTextBoxValue falls back to it, and it is
        /// refreshed whenever a box gains focus.
        /// </summary>
        private string _heightOldValue;
        private string _widthOldValue;

        public BodyPropDialog(ReportControls.BodyControl bodyControl)
        {
            InitializeComponent();

            _bodyControl = bodyControl;


            // Set the dialog box's background color
            Background = new System.Windows.Media.SolidColorBrush(
                Appearance.Styles.PropertyDialogBox_BackgroundColor);

            // Set its title.
            Title = string.Format(Common.CommonResources.GetString("Designer.Body.Properties"), Common.CommonResources.GetString("Designer.Body"));

            txtHeight.MaxLength = Constants.NumericTextBoxLength;
            txtWidth.MaxLength = Constants.NumericTextBoxLength;

            // Add event handlers.
            txtHeight.GotFocus += new RoutedEventHandler(this.OnTextBoxGotFocus);
            txtWidth.GotFocus += new RoutedEventHandler(this.OnTextBoxGotFocus);
            txtHeight.LostFocus += new RoutedEventHandler(this.OnTextBoxLostFocus);
            txtWidth.LostFocus += new RoutedEventHandler(this.OnTextBoxLostFocus);

            // Escape and Return act as Cancel and OK. HandlePreviewKeyDown marks Return as handled
            // during tunnelling while a button has focus, so this handler never sees that
            // keystroke.
            this.KeyDown += new KeyEventHandler(this.HandleKeyDown);
            this.PreviewKeyDown += new KeyEventHandler(this.HandlePreviewKeyDown);
        }


        public void ShowPropDialog()
        {
            // Rounded away from zero to the UI accuracy; for example, with an accuracy of 2,
            // 3.14159 inches becomes 3.14.
            double height = Math.Round(_bodyControl.RDLBody.Height.Inches,
                Constants.UIDecimalAccuracy, MidpointRounding.AwayFromZero);
            txtHeight.Text = Convert.ToString(height) + Constants.InchSymbol;
            // Stored with the inch suffix, so a later revert restores text that already carries
            // the unit.
            _heightOldValue = txtHeight.Text;
            
            double width = Math.Round(_bodyControl.RDLBody.OwnerReport.Width.Inches,
                Constants.UIDecimalAccuracy, MidpointRounding.AwayFromZero);
            txtWidth.Text = Convert.ToString(width) + Constants.InchSymbol;
            _widthOldValue = txtWidth.Text;
            
            ShowDialog();
        }


        private void OnOk(object sender, RoutedEventArgs e)
        {
            try
            {
                // Both boxes are normalized first, so the parse below only sees validated text;
                // invalid entries are reverted silently rather than reported.
                ValidateTextBoxValue(txtHeight, _heightOldValue);
                ValidateTextBoxValue(txtWidth, _widthOldValue);

                // Only the text before the inch symbol is parsed. A conversion failure is caught
                // below, and the dialog stays open.
                double height = Convert.ToDouble(txtHeight.Text.Split(Convert.ToChar(Constants.InchSymbol))[0]);
                double width = Convert.ToDouble(txtWidth.Text.Split(Convert.ToChar(Constants.InchSymbol))[0]);

                // Only a dimension that IsAlmostEqual reports as different goes to the resize
                // logic; the other is passed as null.
                bool widthChanged = (ReportItemCtrlResizeMath.IsAlmostEqual(width,
                    _bodyControl.RDLBody.OwnerReport.Width.Inches) == false);
                bool heightChanged = (ReportItemCtrlResizeMath.IsAlmostEqual(height,
                    _bodyControl.RDLBody.Height.Inches) == false);

                if (widthChanged || heightChanged)
                {
                    // We need to check for resizing behavior 
                    var result = InteractionLogicFacade.AdjustResizeResultUsingResizeLogic(
                        _bodyControl, widthChanged ? width : (double?)null, heightChanged ? height : (double?)null);

                    if (result.IsAdjusted)
                    {
                        // The resize logic may change the requested size; when it does, its reason
                        // is shown before the command runs.
                        MessageBoxTools.ShowOKMessage(result.AdjustmentReason, MessageBoxTools.MessageBoxType.Information);
                    }

                    var command = result.CreateCommandFromResult();
                    // A null command applies nothing, but the dialog still closes.
                    if (command != null)
                    {
                        _bodyControl.OwnerReportControl.GetCommandManager().DoCommand(command);
                        _bodyControl.InvalidateVisual();
                    }
                }

                Close();
            }
            catch (Exception ex)
            {
                MessageBoxTools.ShowOKMessage(ex, MessageBoxTools.MessageBoxType.Error);
            }
        }


        private void OnClose(object sender, RoutedEventArgs e)
        {
            Close();
        }


        void HandleKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
            {
                this.OnClose(sender, e);
            }
            else if (e.Key == Key.Return)
            {
                this.OnOk(sender, e);
            }
        }


        void HandlePreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                // Suppresses Return on a focused OK or Cancel button, so HandleKeyDown cannot also
                // run OnOk or OnClose for the same key.
                if (btnOk.IsFocused || btnCancel.IsFocused)
                {
                    e.Handled = true;
                }
            }
        }

        #region Helper Functions

        private void OnTextBoxGotFocus(object sender, RoutedEventArgs e)
        {
            TextBox box = sender as TextBox;
            if (box != null)
            {
                // Selecting all lets typing replace the value. The trimmed text captured here
                // becomes the fallback for this box.
                box.SelectAll();
                if (object.ReferenceEquals(box, txtHeight))
                {
                    _heightOldValue = box.Text.Trim();
                }
                else if (object.ReferenceEquals(sender, txtWidth))
                {
                    _widthOldValue = box.Text.Trim();
                }
            }
        }


        private void OnTextBoxLostFocus(object sender, RoutedEventArgs e)
        {
            if (object.ReferenceEquals(sender, txtHeight))
            {
                ValidateTextBoxValue(txtHeight, _heightOldValue);
            }
            else if (object.ReferenceEquals(sender, txtWidth))
            {
                ValidateTextBoxValue(txtWidth, _widthOldValue);
            }
        }


        /// <summary>
        /// Walks the text through parse, round and range checks, then appends the inch suffix. For
        /// example, "2.5\"" becomes "2.5", stays 2.5 and ends as "2.5\"". "abc" reverts to
        /// oldValue, and a tiny value that rounds to 0 also reverts.
        /// </summary>
        private static void ValidateTextBoxValue(TextBox txtBox, string oldValue)
        {
            string str = txtBox.Text.Split(Convert.ToChar(Constants.InchSymbol))[0];
            if (CommonTools.IsPositiveNumber(str.Trim()))
            {
                double v = Math.Round(Convert.ToDouble(str.Trim()),
                    Constants.UIDecimalAccuracy, MidpointRounding.AwayFromZero);
                txtBox.Text = Convert.ToString(v);

                if (v == 0)
                {
                    txtBox.Text = Convert.ToString(oldValue);
                }
                else if (v > Constants.MaxPageSize)
                {
                    // The cap uses the text of MaxPageSize before any '.', so a fractional maximum
                    // is cut down to its integer part.
                    txtBox.Text = Convert.ToString((Constants.MaxPageSize.ToString()).Split('.')[0]);
                }
            }
            else
            {
                txtBox.Text = oldValue; // Return to old values
            }

            // The suffix is added only when missing; a reverted oldValue usually has it already.
            if (!txtBox.Text.Contains(Constants.InchSymbol))
            {
                txtBox.Text = txtBox.Text + Constants.InchSymbol;
            }
        }

        #endregion

    }
}
