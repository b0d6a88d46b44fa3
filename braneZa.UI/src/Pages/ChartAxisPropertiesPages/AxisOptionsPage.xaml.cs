/*
 * A WPF page that edits one chart axis: its scale minimum and maximum, major and minor gridlines
 * with their intervals, tick marks, the margin, reverse, log-scale and scalar flags, and the
 * cross-at value. The constructor sets up the controls, wires every UI event, and then loads the
 * current axis values into those controls. Because the handlers are attached before the values are
 * loaded, that load fires them; IsLoaded guards and "only if different" checks keep it from
 * recording any change. After loading, each edit becomes a command run through the report's
 * command manager, but only when the new value differs from what the axis already holds. Text
 * values are committed on LostFocus, on Enter, on a list selection, or when the expression editor
 * or color dialog closes with OK.
 */
using System.Globalization;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using TorriRa.BusinessLayer;
using TorriRa.BusinessLayer.Report;
using TorriRa.Common;
using TorriRa.RDL;
using TorriRa.Sdk;
using TorriRa.Sdk.Commands;
using TorriRa.UI.Controls;
using TorriRa.UI.ReportCommands;
using TorriRa.UI.ReportControls;
using TorriRa.UI.Templates;
using System;
using Visibility = System.Windows.Visibility;

namespace TorriRa.UI.Pages.ChartAxisPropertiesPages
{
    public partial class AxisOptionsPage : Page
    {
        #region fields
        /// <summary>
        /// Only used as context for the expression editor, so expressions can be built against this
        /// chart.
        /// </summary>
        private readonly global::TorriRa.RDL.Chart _rdlChart;
        private readonly global::TorriRa.RDL.Axis _rdlAxis;
        /// <summary>
        /// True selects the X-axis captions for the title and cross-at labels; false selects the
        /// Y-axis captions.
        /// </summary>
        private readonly bool _xOrYAxis;
        /// <summary>
        /// Controls whether the Scalar checkbox is shown; the Scalar value is still loaded and
        /// tracked either way.
        /// </summary>
        private readonly bool _scalarVisible;
        /// <summary>
        /// Obtained once from the report control. Every axis change on this page goes through it
        /// rather than being written straight to the axis.
        /// </summary>
        private readonly ICommandManager _commadManager;
        private readonly ReportControl _reportControl;
        /// <summary>
        /// Null until ParentWindow is set. The update methods treat null as "not canceled", and the
        /// expression editor gets it as its owner window.
        /// </summary>
        private ChartPropertyDialogBase _owner = null;
        #endregion

        #region delegate

        /// <summary>
        /// Shape of the string Update* methods, so shared handlers can be told which axis property
        /// a control commits to.
        /// </summary>
        delegate void UpdateRdlExpressionValueDelegate(string newValue);
        #endregion

        #region constructor
        /// <summary>
        /// The ChartPropertyDialogBase owner is not a parameter; assign ParentWindow afterward if
        /// cancel tracking and dialog ownership are needed.
        /// </summary>
        public AxisOptionsPage(ReportControl reportControl, TorriRa.RDL.Chart rdlChart, TorriRa.RDL.Axis rdlAxis, bool xOrYAxis, bool scalarVisible)
        {
            InitializeComponent();

            // All ten expression buttons start hidden. Their Click handlers are still wired below,
            // so they work if they are made visible elsewhere.
            this.btnMaxExp.Visibility = Visibility.Hidden;
            this.btnMajorExp.Visibility = Visibility.Hidden;
            this.btnMajorColorExp.Visibility = Visibility.Hidden;
            this.btnMajorStyleExp.Visibility = Visibility.Hidden;
            this.btnMajorWidthExp.Visibility = Visibility.Hidden;
            this.btnMinExp.Visibility = Visibility.Hidden;
            this.btnMinorExp.Visibility = Visibility.Hidden;
            this.btnMinorColorExp.Visibility = Visibility.Hidden;
            this.btnMinorStyleExp.Visibility = Visibility.Hidden;
            this.btnMinorWidthExp.Visibility = Visibility.Hidden;

            // With IsEditable off, users pick styles and widths from the list. The code still sets
            // Text directly when loading and when a gridline is switched on.
            this.majorStyleCombo.IsEditable = false;
            this.majorWidthCombo.IsEditable = false;
            this.minorStyleCombo.IsEditable = false;
            this.minorWidthCombo.IsEditable = false;

            // Color boxes only change through the color picker or the expression editor, and both
            // of those commit immediately.
            this.txtMajorColor.IsReadOnly = true;
            this.txtMinorColor.IsReadOnly = true;

            _xOrYAxis = xOrYAxis;
            _scalarVisible = scalarVisible;
            _rdlAxis = rdlAxis;
            _rdlChart = rdlChart;
            _reportControl = reportControl;
            _commadManager = reportControl.GetCommandManager();

            if (_xOrYAxis)
            {
                titleLabel.Content = CommonResources.GetString("Designer.Chart.PropertyDialog.AxisOptionsPage.XAxisTitle");
                crossAtLabel.Content = CommonResources.GetString("Designer.Chart.PropertyDialog.AxisOptionsPage.XAxisCrossAtCaption");
            }
            else
            {
                titleLabel.Content = CommonResources.GetString("Designer.Chart.PropertyDialog.AxisOptionsPage.YAxisTitle");
                crossAtLabel.Content = CommonResources.GetString("Designer.Chart.PropertyDialog.AxisOptionsPage.YAxisCrossAtCaption");
            }

            // Hidden rather than Collapsed keeps the checkbox's layout space, so the rest of the
            // page does not shift.
            if (_scalarVisible)
            {
                checkScalar.Visibility = Visibility.Visible;
            }
            else
            {
                checkScalar.Visibility = Visibility.Hidden;
            }

            // This order matters. Subscribing first means PopulateData's IsChecked and Text
            // assignments run the handlers. Those calls end up only enabling or disabling
            // controls, because the page is not loaded yet and the values already match the axis.
            SubscribeToUIEvents();
            PopulateData(_rdlAxis);
        }
        #endregion

        #region properties
        /// <summary>
        /// Set by the hosting dialog. Its IsCanceled flag gates the Max, Min, interval, color and
        /// cross-at updates.
        /// </summary>
        internal ChartPropertyDialogBase ParentWindow
        {
            get { return _owner; }
            set { _owner = value; }
        }
        #endregion

        #region private methods
        /// <summary>
        /// True means Auto: disable the text box and its expression button, and clear Max to an
        /// empty string, which PopulateData later reads back as Auto. The text box is not cleared.
        /// For example, if Max is "100" and the user clicks Auto, Max.Source becomes "" but txtMax
        /// keeps "100"; clicking Fixed then compares "100" with "" and restores 100.
        /// </summary>
        private void HandleAxisMaxRadioChecked(bool autoOrFixed)
        {
            var controls = new FrameworkElement[] { txtMax, btnMaxExp };
            if (autoOrFixed)
            {
                EnableDisableControls(controls, false);
                // Before the page is loaded, this call comes from PopulateData's radio assignment,
                // and writing to the axis there would be redundant.
                if (IsLoaded == true)
                    UpdateAxisMax(string.Empty);
            }
            else
            {
                EnableDisableControls(controls, true);
                if (IsLoaded == true)
                    UpdateAxisMax(txtMax.Text);
            }
        }

        /// <summary>
        /// Same Auto/Fixed logic as the maximum: empty string for Auto, the retained text box value
        /// for Fixed.
        /// </summary>
        private void HandleAxisMinRadioChecked(bool autoOrFixed)
        {
            var controls = new FrameworkElement[] { txtMin, btnMinExp };
            if (autoOrFixed)
            {
                EnableDisableControls(controls, false);
                if (IsLoaded == true)
                    UpdateAxisMin(string.Empty);
            }
            else
            {
                EnableDisableControls(controls, true);
                if (IsLoaded == true)
                    UpdateAxisMin(txtMin.Text);

            }
        }

        /// <summary>
        /// Enables or disables all of the major gridline's style, width and color controls
        /// together. It updates the axis only once the page is loaded.
        /// </summary>
        private void HandleMajorGridCheckChanged(bool isChecked)
        {
            var controlls = new FrameworkElement[] { majorStyleCombo, majorWidthCombo, txtMajorColor, btnMajorColorExp, btnMajorStyleExp, btnMajorWidthExp, btnMajorColor };
            EnableDisableControls(controlls, isChecked);
            if (IsLoaded == true)
                UpdateAxisMajorGridLineVisible(isChecked);
        }

        /// <summary>
        /// The minor-gridline counterpart of the major handler, working on the minor controls and
        /// the minor gridline visibility.
        /// </summary>
        private void HandleMinorGridCheckChanged(bool isChecked)
        {
            var controlls = new FrameworkElement[] { minorStyleCombo, minorWidthCombo, txtMinorColor, btnMinorColorExp, btnMinorStyleExp, btnMinorWidthExp, btnMinorColor };
            EnableDisableControls(controlls, isChecked);
            if (IsLoaded == true)
                UpdateAxisMinorGridLineVisible(isChecked);
        }

        /// <summary>
        /// Only Return commits. A TextBox sender is tried first, then a ComboBox; any other sender,
        /// or any other key, is ignored.
        /// </summary>
        private void HandleTextBoxComboBoxKeyDown(object sender, KeyEventArgs e, UpdateRdlExpressionValueDelegate updateRdlExpDelegate)
        {
            if (Key.Return == e.Key)
            {
                var textBox = sender as TextBox;
                if (textBox != null)
                    updateRdlExpDelegate(textBox.Text);
                else
                {
                    var combo = sender as ComboBox;
                    if (combo != null)
                        updateRdlExpDelegate(combo.Text);
                }
            }
        }

        /// <summary>
        /// Takes the first newly selected item and commits its Content text. Items that are not
        /// ComboBoxItem, and selections made during loading, are ignored.
        /// </summary>
        private void HandleComboBoxSelectionChanged(object sender, SelectionChangedEventArgs e, UpdateRdlExpressionValueDelegate updateRdlExpDelegate)
        {
            if (this.IsLoaded && e.AddedItems.Count > 0)
            {
                var item = e.AddedItems[0] as ComboBoxItem;
                if (item != null)
                    updateRdlExpDelegate(item.Content.ToString());
            }
        }

        /// <summary>
        /// Uses the WinForms color dialog, fully expanded. On OK the color is turned into the
        /// report's color-string form, shown in the text box, and committed. Cancel changes
        /// nothing.
        /// </summary>
        private void HandleColorPickerClicked(TextBox txtBoxToHoldColorValue, UpdateRdlExpressionValueDelegate updateRdlExpDelegate)
        {
            var dlg = new System.Windows.Forms.ColorDialog();
            System.Drawing.Color color = System.Drawing.Color.Empty;
            dlg.FullOpen = true;

            var result = dlg.ShowDialog();
            if (result == System.Windows.Forms.DialogResult.OK)
            {
                color = dlg.Color;
                txtBoxToHoldColorValue.Text = CommonTools.ConvertColorToColorString(color);
                updateRdlExpDelegate(txtBoxToHoldColorValue.Text);
            }
        }

        /// <summary>
        /// Maps the selected combo item, by reference, to a TickMarks value. An item that matches
        /// none of the four leaves the value null and nothing is changed.
        /// </summary>
        private void HandleMajorTickmarkSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (this.IsLoaded == true)
            {
                var item = majorTickmarkCombo.SelectedItem as ComboBoxItem;
                TickMarks? newTickMarkSelection = null;
                if (item == this.comboMajorNone)
                    newTickMarkSelection = global::TorriRa.BusinessLayer.Report.TickMarks.None;
                else if (item == comboMajorCross)
                    newTickMarkSelection = global::TorriRa.BusinessLayer.Report.TickMarks.Cross;
                else if (item == comboMajorInside)
                    newTickMarkSelection = global::TorriRa.BusinessLayer.Report.TickMarks.Inside;
                else if (item == comboMajorOutside)
                    newTickMarkSelection = global::TorriRa.BusinessLayer.Report.TickMarks.Outside;

                // This is a lifted nullable comparison, so a command is issued only for a real
                // value that differs from the current one.
                if (newTickMarkSelection.HasValue == true && _rdlAxis.MajorTickMarks != newTickMarkSelection)
                {
                    // The command is constructed before the property is assigned, so it is created
                    // while the axis still holds the old tick-mark value.
                    var command = new AxisMajorTickMarksChangeCommand(_rdlAxis);
                    _rdlAxis.MajorTickMarks = newTickMarkSelection.Value;
                    _commadManager.DoCommand(command);
                }
            }
        }

        private void HandleMinorTickmarkSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (this.IsLoaded == true)
            {
                var item = minorTickmarkCombo.SelectedItem as ComboBoxItem;
                TickMarks? newTickMarkSelection = null;
                if (item == this.comboMinorNone)
                    newTickMarkSelection = global::TorriRa.BusinessLayer.Report.TickMarks.None;
                else if (item == comboMinorCross)
                    newTickMarkSelection = global::TorriRa.BusinessLayer.Report.TickMarks.Cross;
                else if (item == comboMinorInside)
                    newTickMarkSelection = global::TorriRa.BusinessLayer.Report.TickMarks.Inside;
                else if (item == comboMinorOutside)
                    newTickMarkSelection = global::TorriRa.BusinessLayer.Report.TickMarks.Outside;

                if (newTickMarkSelection.HasValue == true && _rdlAxis.MinorTickMarks != newTickMarkSelection)
                {
                    var command = new AxisMinorTickMarksChangeCommand(_rdlAxis);
                    _rdlAxis.MinorTickMarks = newTickMarkSelection.Value;
                    _commadManager.DoCommand(command);
                }
            }
        }

        /// <summary>
        /// Same Auto/Value pattern as min and max. Auto writes an empty CrossAt, and Value re-sends
        /// whatever txtCrossAt still holds.
        /// </summary>
        private void HandleAxisCrossAtRadioChecked(bool autoOrValue)
        {
            if (autoOrValue)
            {
                txtCrossAt.IsEnabled = false;
                if (IsLoaded == true)
                    UpdateAxisCrossAt(string.Empty);
            }
            else
            {
                txtCrossAt.IsEnabled = true;
                if (IsLoaded == true)
                    UpdateAxisCrossAt(txtCrossAt.Text);
            }
        }

        /// <summary>
        /// Opens the expression editor seeded with the text box's current text and this chart's
        /// expression list.
        /// </summary>
        private void HandleExpBtnClicked(TextBox txtBoxToHoldExpValue, UpdateRdlExpressionValueDelegate updateRdlExpDelegate)
        {
            var expEditor = new ExpressionEditorControl(txtBoxToHoldExpValue.Text, _reportControl.ExpressionList, _rdlChart);
            expEditor.Owner = _owner;
            var dialogResult = expEditor.ShowDialog();
            // ShowDialog returns bool?; only an explicit true commits. Closing the editor any
            // other way leaves both the text box and the axis unchanged.
            if (dialogResult.HasValue == true && dialogResult.Value == true)
            {
                txtBoxToHoldExpValue.Text = expEditor.ExpressionString;
                updateRdlExpDelegate(txtBoxToHoldExpValue.Text);
            }
        }

        /// <summary>
        /// ComboBox overload with the same flow. The result is written to the combo's Text, so it
        /// can hold a value that is not in the list.
        /// </summary>
        private void HandleExpBtnClicked(ComboBox cmbToHoldExpValue, UpdateRdlExpressionValueDelegate updateRdlExpDelegate)
        {
            var expEditor = new ExpressionEditorControl(cmbToHoldExpValue.Text, _reportControl.ExpressionList, _rdlChart);
            expEditor.Owner = _owner;
            var dialogResult = expEditor.ShowDialog();
            if (dialogResult.HasValue == true && dialogResult.Value == true)
            {
                cmbToHoldExpValue.Text = expEditor.ExpressionString;
                updateRdlExpDelegate(cmbToHoldExpValue.Text);
            }
        }

        /// <summary>
        /// Copies axis values into the controls. For min, max and cross-at, an empty Source means
        /// Auto and a non-empty one means Fixed.
        /// </summary>
        private void PopulateData(TorriRa.RDL.Axis rdlAxis)
        {
            if (string.IsNullOrEmpty(rdlAxis.Min.Source) == true)
            {
                radMinAuto.IsChecked = true;
            }
            else
            {
                radMinFixed.IsChecked = true;
            }
            // The text box is filled even in Auto mode, where it is empty anyway. In Fixed mode it
            // shows the stored value or expression.
            txtMin.Text = rdlAxis.Min.Source;

            if (string.IsNullOrEmpty(rdlAxis.Max.Source) == true)
            {
                radMaxAuto.IsChecked = true;
            }
            else
            {
                radMaxFixed.IsChecked = true;
            }
            txtMax.Text = rdlAxis.Max.Source;

            checkMajor.IsChecked = rdlAxis.MajorGridLines.ShowGridLines;
            // A checkbox raises Checked or Unchecked only when its value actually changes. Calling
            // the handler directly makes sure the gridline controls' enabled state matches
            // ShowGridLines either way.
            HandleMajorGridCheckChanged(rdlAxis.MajorGridLines.ShowGridLines);
            txtMajor.Text = rdlAxis.MajorInterval.Source;
            majorStyleCombo.Text = rdlAxis.MajorGridLines.Style.BorderStyle.Default.Source;
            // An expression source is shown verbatim. Otherwise the width is shown as its point
            // value through the localized format.
            if (IsExpression(rdlAxis.MajorGridLines.Style.BorderWidth.Default.Source) == true)
                majorWidthCombo.Text = rdlAxis.MajorGridLines.Style.BorderWidth.Default.Source;
            else
                majorWidthCombo.Text = FormatBorderWidth(rdlAxis.MajorGridLines.Style.BorderWidth.Default.Value.Points);
            txtMajorColor.Text = rdlAxis.MajorGridLines.Style.BorderColor.Default.Source;

            checkMinor.IsChecked = rdlAxis.MinorGridLines.ShowGridLines;
            HandleMinorGridCheckChanged(rdlAxis.MinorGridLines.ShowGridLines);
            txtMinor.Text = rdlAxis.MinorInterval.Source;
            minorStyleCombo.Text = rdlAxis.MinorGridLines.Style.BorderStyle.Default.Source;
            if (IsExpression(rdlAxis.MinorGridLines.Style.BorderWidth.Default.Source) == true)
                minorWidthCombo.Text = rdlAxis.MinorGridLines.Style.BorderWidth.Default.Source;
            else
                minorWidthCombo.Text = FormatBorderWidth(rdlAxis.MinorGridLines.Style.BorderWidth.Default.Value.Points);
            txtMinorColor.Text = rdlAxis.MinorGridLines.Style.BorderColor.Default.Source;

            // These checkboxes' handlers have no IsLoaded guard. They still issue nothing here
            // because each Update method first compares against the same axis value being loaded.
            checkMargin.IsChecked = rdlAxis.Margin;
            checkReverse.IsChecked = rdlAxis.Reverse;
            checkLogScale.IsChecked = rdlAxis.LogScale;
            checkScalar.IsChecked = rdlAxis.Scalar;

            // Setting Text to the enum name selects the item whose text matches, such as
            // "Outside". A name with no matching item leaves no selection.
            majorTickmarkCombo.Text = rdlAxis.MajorTickMarks.ToString();
            minorTickmarkCombo.Text = rdlAxis.MinorTickMarks.ToString();

            if (string.IsNullOrEmpty(rdlAxis.CrossAt.Source) == true)
            {
                radCrossAtAuto.IsChecked = true;
            }
            else
            {
                radCrossAtValue.IsChecked = true;
            }
            txtCrossAt.Text = rdlAxis.CrossAt.Source;
        }

        /// <summary>
        /// Attaches all control handlers. Most are lambdas that bind a control to the Update method
        /// for one axis property.
        /// </summary>
        private void SubscribeToUIEvents()
        {
            // Axis Scale Range
            // Min
            radMinAuto.Checked += (sender, e) =>
            {
                HandleAxisMinRadioChecked(true);
            };

            radMinFixed.Checked += (sender, e) =>
            {
                HandleAxisMinRadioChecked(false);
            };

            btnMinExp.Click += (sender, e) =>
            {
                HandleExpBtnClicked(txtMin, UpdateAxisMin);
            };

            // Leaving the field commits its text. The Update method drops the call if the value
            // has not changed.
            txtMin.LostFocus += (sender, e) =>
            {
                UpdateAxisMin(txtMin.Text);
            };

            txtMin.KeyDown += (sender, e) =>
            {
                HandleTextBoxComboBoxKeyDown(sender, e, UpdateAxisMin);
            };

            // Max
            radMaxAuto.Checked += (sender, e) =>
            {
                HandleAxisMaxRadioChecked(true);
            };

            radMaxFixed.Checked += (sender, e) =>
            {
                HandleAxisMaxRadioChecked(false);
            };

            btnMaxExp.Click += (sender, e) =>
            {
                HandleExpBtnClicked(txtMax, UpdateAxisMax);
            };

            txtMax.LostFocus += (sender, e) =>
            {
                UpdateAxisMax(txtMax.Text);
            };

            txtMax.KeyDown += (sender, e) =>
            {
                HandleTextBoxComboBoxKeyDown(sender, e, UpdateAxisMax);
            };

            // Axis Gridline
            // Major
            checkMajor.Checked += (sender, e) =>
            {
                HandleMajorGridCheckChanged(true);
            };

            checkMajor.Unchecked += (sender, e) =>
            {
                HandleMajorGridCheckChanged(false);
            };

            btnMajorExp.Click += (sender, e) =>
            {
                HandleExpBtnClicked(majorWidthCombo, UpdateAxisMajorInterval);
            };

            btnMajorStyleExp.Click += (sender, e) =>
            {
                HandleExpBtnClicked(majorStyleCombo, UpdateAxisMajorGridLineStyle);
            };

            btnMajorWidthExp.Click += (sender, e) =>
            {
                HandleExpBtnClicked(majorWidthCombo, UpdateAxisMajorGridLineWidth);
            };

            btnMajorColorExp.Click += (sender, e) =>
            {
                HandleExpBtnClicked(txtMajorColor, UpdateAxisMajorGridLineColor);
            };

            btnMajorColor.Click += (sender, e) =>
            {
                HandleColorPickerClicked(txtMajorColor, UpdateAxisMajorGridLineColor);
            };

            majorStyleCombo.KeyDown += (sender, e) =>
            {
                HandleTextBoxComboBoxKeyDown(sender, e, UpdateAxisMajorGridLineStyle);
            };

            majorWidthCombo.KeyDown += (sender, e) =>
            {
                HandleTextBoxComboBoxKeyDown(sender, e, UpdateAxisMajorGridLineWidth);
            };

            majorStyleCombo.SelectionChanged += (sender, e) =>
            {
                HandleComboBoxSelectionChanged(sender, e, UpdateAxisMajorGridLineStyle);
            };

            majorWidthCombo.SelectionChanged += (sender, e) =>
            {
                HandleComboBoxSelectionChanged(sender, e, UpdateAxisMajorGridLineWidth);
            };

            txtMajor.LostFocus += (sender, e) =>
            {
                UpdateAxisMajorInterval(txtMajor.Text);
            };

            txtMajor.KeyDown += (sender, e) =>
            {
                HandleTextBoxComboBoxKeyDown(sender, e, UpdateAxisMajorInterval);
            };

            txtMajorColor.LostFocus += (sender, e) =>
            {
                UpdateAxisMajorGridLineColor(txtMajorColor.Text);
            };

            txtMajorColor.KeyDown += (sender, e) =>
            {
                HandleTextBoxComboBoxKeyDown(sender, e, UpdateAxisMajorGridLineColor);
            };

            // Minor
            checkMinor.Checked += (sender, e) =>
            {
                HandleMinorGridCheckChanged(true);
            };

            checkMinor.Unchecked += (sender, e) =>
            {
                HandleMinorGridCheckChanged(false);
            };

            btnMinorExp.Click += (sender, e) =>
            {
                HandleExpBtnClicked(minorWidthCombo, UpdateAxisMinorInterval);
            };

            btnMinorStyleExp.Click += (sender, e) =>
            {
                HandleExpBtnClicked(minorStyleCombo, UpdateAxisMinorGridLineStyle);
            };

            btnMinorWidthExp.Click += (sender, e) =>
            {
                HandleExpBtnClicked(minorWidthCombo, UpdateAxisMinorGridLineWidth);
            };

            btnMinorColorExp.Click += (sender, e) =>
            {
                HandleExpBtnClicked(txtMinorColor, UpdateAxisMinorGridLineColor);
            };

            btnMinorColor.Click += (sender, e) =>
            {
                HandleColorPickerClicked(txtMinorColor, UpdateAxisMinorGridLineColor);
            };

            minorStyleCombo.KeyDown += (sender, e) =>
            {
                HandleTextBoxComboBoxKeyDown(sender, e, UpdateAxisMinorGridLineStyle);
            };

            minorWidthCombo.KeyDown += (sender, e) =>
            {
                HandleTextBoxComboBoxKeyDown(sender, e, UpdateAxisMinorGridLineWidth);
            };

            minorStyleCombo.SelectionChanged += (sender, e) =>
            {
                HandleComboBoxSelectionChanged(sender, e, UpdateAxisMinorGridLineStyle);
            };

            minorWidthCombo.SelectionChanged += (sender, e) =>
            {
                HandleComboBoxSelectionChanged(sender, e, UpdateAxisMinorGridLineWidth);
            };

            txtMinor.LostFocus += (sender, e) =>
            {
                UpdateAxisMinorInterval(txtMinor.Text);
            };

            txtMinor.KeyDown += (sender, e) =>
            {
                HandleTextBoxComboBoxKeyDown(sender, e, UpdateAxisMinorInterval);
            };

            txtMinorColor.LostFocus += (sender, e) =>
            {
                UpdateAxisMinorGridLineColor(txtMinorColor.Text);
            };

            txtMinorColor.KeyDown += (sender, e) =>
            {
                HandleTextBoxComboBoxKeyDown(sender, e, UpdateAxisMinorGridLineColor);
            };

            // Axis Options
            // Margin
            checkMargin.Checked += (sender, e) =>
            {
                UpdateAxisAutoMargin(true);
            };

            checkMargin.Unchecked += (sender, e) =>
            {
                UpdateAxisAutoMargin(false);
            };

            // Reverse
            checkReverse.Checked += (sender, e) =>
            {
                UpdateAxisReverse(true);
            };

            checkReverse.Unchecked += (sender, e) =>
            {
                UpdateAxisReverse(false);
            };

            // Log scale
            checkLogScale.Checked += (sender, e) =>
            {
                UpdateAxisLogScale(true);
            };

            checkLogScale.Unchecked += (sender, e) =>
            {
                UpdateAxisLogScale(false);
            };

            // Scalar
            checkScalar.Checked += (sender, e) =>
            {
                UpdateAxisScalar(true);
            };

            checkScalar.Unchecked += (sender, e) =>
            {
                UpdateAxisScalar(false);
            };

            // Named handlers for the tick-mark combos, which read SelectedItem directly instead of
            // going through the generic selection handler.
            majorTickmarkCombo.SelectionChanged += HandleMajorTickmarkSelectionChanged;
            minorTickmarkCombo.SelectionChanged += HandleMinorTickmarkSelectionChanged;

            // The cross-at radio buttons only toggle txtCrossAt, since it has no expression
            // button.
            radCrossAtAuto.Checked += (sender, e) =>
                HandleAxisCrossAtRadioChecked(true);
            radCrossAtValue.Checked += (sender, e) =>
                HandleAxisCrossAtRadioChecked(false);
            txtCrossAt.LostFocus += (sender, e) =>
                UpdateAxisCrossAt(txtCrossAt.Text);
            txtCrossAt.KeyDown += (sender, e) =>
                HandleTextBoxComboBoxKeyDown(sender, e, UpdateAxisCrossAt);
        }

        /// <summary>
        /// Each string Update method follows the same pattern: skip if canceled, skip if equal to
        /// the current Source, otherwise run a command holding the new value.
        /// </summary>
        private void UpdateAxisMax(string newValue)
        {
            // A null owner counts as not canceled, so the page also commits edits when hosted
            // without a dialog.
            if (_owner == null || _owner.IsCanceled == false)
            {
                // The comparison uses the UI culture with default options, so it is
                // case-sensitive. Only a non-zero result produces a command; for example, "10"
                // against "10" adds nothing to the command history.
                if (Thread.CurrentThread.CurrentUICulture.CompareInfo.Compare(newValue, _rdlAxis.Max.Source) != 0)
                {
                    var command = new global::TorriRa.Sdk.Commands.AxisMaxChangeCommand(_rdlAxis);
                    command.NewMax = newValue;
                    _commadManager.DoCommand(command);
                }
            }
        }

        private void UpdateAxisMin(string newValue)
        {
            if (_owner == null || _owner.IsCanceled == false)
            {
                if (Thread.CurrentThread.CurrentUICulture.CompareInfo.Compare(newValue, _rdlAxis.Min.Source) != 0)
                {
                    var command = new AxisMinChangeCommand(_rdlAxis);
                    command.NewMin = newValue;
                    _commadManager.DoCommand(command);
                }
            }
        }

        /// <summary>
        /// The command comes from UICommandFactory and is run only when visibility actually
        /// changes.
        /// </summary>
        private void UpdateAxisMajorGridLineVisible(bool newValue)
        {
            if (newValue != _rdlAxis.MajorGridLines.ShowGridLines)
            {
                _commadManager.DoCommand(UICommandFactory.Instance.CreateChartGridLineVisibleCommand(_rdlAxis.MajorGridLines, newValue));
                // Switching lines on only shows "Solid" in the style combo. This line does not
                // itself run a style command.
                if (newValue == true)
                    majorStyleCombo.Text = global::TorriRa.BusinessLayer.Report.BorderType.Solid.ToString();
            }
        }

        private void UpdateAxisMajorInterval(string newValue)
        {
            if (_owner == null || _owner.IsCanceled == false)
            {
                if (Thread.CurrentThread.CurrentUICulture.CompareInfo.Compare(newValue, _rdlAxis.MajorInterval.Source) != 0)
                {
                    var command = new AxisMajorIntervalChangeCommand(_rdlAxis);
                    command.NewMajorInterval = newValue;
                    _commadManager.DoCommand(command);
                }
            }
        }

        /// <summary>
        /// This width update, and the style updates, compare and commit without checking the
        /// owner's IsCanceled flag.
        /// </summary>
        private void UpdateAxisMajorGridLineWidth(string newValue)
        {
            if (Thread.CurrentThread.CurrentUICulture.CompareInfo.Compare(newValue, _rdlAxis.MajorGridLines.Style.BorderWidth.Default.Source) != 0)
            {
                var command = new BorderWidthChangeCommand(_rdlAxis.MajorGridLines.Style);
                command.NewBorderWidth = newValue;
                _commadManager.DoCommand(command);
            }
        }

        private void UpdateAxisMajorGridLineStyle(string newValue)
        {
            if (Thread.CurrentThread.CurrentUICulture.CompareInfo.Compare(newValue, _rdlAxis.MajorGridLines.Style.BorderStyle.Default.Source) != 0)
            {
                var command = new BorderStyleChangeCommand(_rdlAxis.MajorGridLines.Style);
                command.NewBorderStyle = newValue;
                _commadManager.DoCommand(command);
            }
        }

        private void UpdateAxisMajorGridLineColor(string newValue)
        {
            if (_owner == null || _owner.IsCanceled == false)
            {
                if (Thread.CurrentThread.CurrentUICulture.CompareInfo.Compare(newValue, _rdlAxis.MajorGridLines.Style.BorderColor.Default.Source) != 0)
                {
                    var command = new BorderColorChangeCommand(_rdlAxis.MajorGridLines.Style);
                    command.NewBorderColor = newValue;
                    _commadManager.DoCommand(command);
                }
            }
        }

        /// <summary>
        /// Minor counterpart: the same factory command on MinorGridLines, and "Solid" shown in the
        /// minor style combo when the lines are switched on.
        /// </summary>
        private void UpdateAxisMinorGridLineVisible(bool newValue)
        {
            if (newValue != _rdlAxis.MinorGridLines.ShowGridLines)
            {
                _commadManager.DoCommand(UICommandFactory.Instance.CreateChartGridLineVisibleCommand(_rdlAxis.MinorGridLines, newValue));
                if (newValue == true)
                    minorStyleCombo.Text = global::TorriRa.BusinessLayer.Report.BorderType.Solid.ToString();
            }
        }

        private void UpdateAxisMinorInterval(string newValue)
        {
            if (_owner == null || _owner.IsCanceled == false)
            {
                if (Thread.CurrentThread.CurrentUICulture.CompareInfo.Compare(newValue, _rdlAxis.MinorInterval.Source) != 0)
                {
                    var command = new AxisMinorIntervalChangeCommand(_rdlAxis);
                    command.NewMinorInterval = newValue;
                    _commadManager.DoCommand(command);
                }
            }
        }

        private void UpdateAxisMinorGridLineWidth(string newValue)
        {
            if (Thread.CurrentThread.CurrentUICulture.CompareInfo.Compare(newValue, _rdlAxis.MinorGridLines.Style.BorderWidth.Default.Source) != 0)
            {
                var command = new BorderWidthChangeCommand(_rdlAxis.MinorGridLines.Style);
                command.NewBorderWidth = newValue;
                _commadManager.DoCommand(command);
            }
        }

        private void UpdateAxisMinorGridLineStyle(string newValue)
        {
            if (Thread.CurrentThread.CurrentUICulture.CompareInfo.Compare(newValue, _rdlAxis.MinorGridLines.Style.BorderStyle.Default.Source) != 0)
            {
                var command = new BorderStyleChangeCommand(_rdlAxis.MinorGridLines.Style);
                command.NewBorderStyle = newValue;
                _commadManager.DoCommand(command);
            }
        }

        private void UpdateAxisMinorGridLineColor(string newValue)
        {
            if (_owner == null || _owner.IsCanceled == false)
            {
                if (Thread.CurrentThread.CurrentUICulture.CompareInfo.Compare(newValue, _rdlAxis.MinorGridLines.Style.BorderColor.Default.Source) != 0)
                {
                    var command = new BorderColorChangeCommand(_rdlAxis.MinorGridLines.Style);
                    command.NewBorderColor = newValue;
                    _commadManager.DoCommand(command);
                }
            }
        }

        /// <summary>
        /// The boolean Update methods compare directly with the axis value and run a command only
        /// on a change.
        /// </summary>
        private void UpdateAxisAutoMargin(bool newValue)
        {
            if (newValue != _rdlAxis.Margin)
            {
                AxisMarginChangeCommand command = new AxisMarginChangeCommand(_rdlAxis);
                command.NewMargin = newValue;
                _commadManager.DoCommand(command);
            }
        }

        private void UpdateAxisReverse(bool newValue)
        {
            if (newValue != _rdlAxis.Reverse)
            {
                AxisReverseChangeCommand command = new AxisReverseChangeCommand(_rdlAxis);
                command.NewReverse = newValue;
                _commadManager.DoCommand(command);
            }
        }

        private void UpdateAxisLogScale(bool newValue)
        {
            if (newValue != _rdlAxis.LogScale)
            {
                AxisLogScaleChangeCommand command = new AxisLogScaleChangeCommand(_rdlAxis);
                command.NewLogScale = newValue;
                _commadManager.DoCommand(command);
            }
        }

        private void UpdateAxisScalar(bool newValue)
        {
            if (newValue != _rdlAxis.Scalar)
            {
                AxisScalarChangeCommand command = new AxisScalarChangeCommand(_rdlAxis);
                command.NewScalar = newValue;
                _commadManager.DoCommand(command);
            }
        }

        /// <summary>
        /// An empty newValue clears CrossAt, which PopulateData then shows as Auto.
        /// </summary>
        private void UpdateAxisCrossAt(string newValue)
        {
            if (_owner == null || _owner.IsCanceled == false)
            {
                if (Thread.CurrentThread.CurrentUICulture.CompareInfo.Compare(newValue, _rdlAxis.CrossAt.Source) != 0)
                {
                    AxisCrossAtChangeCommand command = new AxisCrossAtChangeCommand(_rdlAxis);
                    command.NewCrossAt = newValue;
                    _commadManager.DoCommand(command);
                }
            }
        }

        /// <summary>
        /// A value is treated as an expression when it begins with "="; "=2" counts, "1pt" does
        /// not. A null string would throw here.
        /// </summary>
        private bool IsExpression(string str)
        {
            return str.StartsWith("=");
        }

        /// <summary>
        /// Formats the point value with the localized pattern using the current culture. With a
        /// pattern like "{0}pt", 0.5 would display as "0.5pt".
        /// </summary>
        private string FormatBorderWidth(double points)
        {
            return string.Format(CommonResources.GetString("Designer.Chart.PropertyDialog.BorderWidthFormat"), points);
        }

        /// <summary>
        /// Sets IsEnabled on every element to the same value. An empty array does nothing.
        /// </summary>
        private void EnableDisableControls(FrameworkElement[] controls, bool enableDisable)
        {
            foreach (var item in controls)
            {
                item.IsEnabled = enableDisable;
            }
        }
        #endregion
    }
}
