/*
 * Edits the data labels of a chart, either of one series or of every series in the chart data, by
 * turning control changes into commands run on the report's command manager. The constructors
 * collect one DataLabel per series, the one on its first data point, fill the controls from the
 * first of them, and attach event handlers only once the page has loaded. Each handler then
 * applies the same change to every collected label. When there is more than one label, the
 * commands run between setting the chart control's IsInUpdate to true and then false, followed by
 * a single RefreshChartEngine call. The hosting dialog sets ParentWindow, which becomes the owner
 * of the expression editor and can stop text changes once it reports IsCanceled.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

using TorriRa.BusinessLayer;
using TorriRa.BusinessLayer.Report;
using TorriRa.RDL;
using TorriRa.Sdk.Commands;
using TorriRa.UI.Controls;
using TorriRa.UI.ReportControls;
using TorriRa.UI.Templates;

namespace TorriRa.UI.Pages.ChartDataLabelPropertiesPages
{
    /// <summary>
    /// Interaction logic for DataLabelOptionsPage.xaml
    /// </summary>
    public partial class DataLabelOptionsPage : Page
    {
        #region Constructors and Destructor

        /// <summary>
        /// Shared setup for both public constructors. It runs first so that the command manager,
        /// the chart references and the empty label list exist before those constructors add labels
        /// and call PopulateData.
        /// </summary>
        private DataLabelOptionsPage(ReportControl reportControl, ChartControl chartControl)
        {
            this.InitializeComponent();

            _commadManager = reportControl.GetCommandManager();
            _reportControl = reportControl;
            _chartControl = chartControl;
            _rdlChart = chartControl.RdlChart;
            _rdlDataLabels = new List<DataLabel>();

            // Tick marks every 5 degrees from -90 to 90 inclusive, 37 in all. Each addition of 5.0
            // is exact in double, so 90.0 itself is reached and included.
            DoubleCollection ticks = new DoubleCollection();
            for (double tick = -90.0; tick <= 90.0; tick += 5.0)
            {
                ticks.Add(tick);
            }
            this.sliderRotation.Ticks = ticks;

            // Handlers are attached on Loaded rather than here. By then PopulateData has already
            // set the radio buttons, the combo selection and the slider, so filling the controls
            // issues no commands.
            this.Loaded += new RoutedEventHandler(this.HandleDataLabelOptionsPageLoaded);
        }

        /// <summary>
        /// Chart-data form: takes the first data point's label from each series, so every series is
        /// edited at once, and the controls show the first series' label. It assumes at least one
        /// series and at least one data point in each, since index 0 is read.
        /// </summary>
        public DataLabelOptionsPage(ReportControl reportControl, ChartControl chartControl, ChartData rdlChartData)
            : this(reportControl, chartControl)
        {
            _rdlChartData = rdlChartData;
            foreach (ChartSeries chartSeries in rdlChartData)
            {
                _rdlDataLabels.Add(chartSeries.DataPoints[0].DataLabel);
            }
            this.PopulateData(rdlChartData[0].DataPoints[0].DataLabel);
        }

        /// <summary>
        /// Single-series form: only that series' first data point label is edited.
        /// </summary>
        public DataLabelOptionsPage(ReportControl reportControl, ChartControl chartControl, ChartSeries rdlChartSeries)
            : this(reportControl, chartControl)
        {
            _rdlChartSeries = rdlChartSeries;
            _rdlDataLabels.Add(rdlChartSeries.DataPoints[0].DataLabel);
            this.PopulateData(rdlChartSeries.DataPoints[0].DataLabel);
        }

        #endregion


        #region Methods

        /// <summary>
        /// Set by the hosting dialog and null until then. While it is null, the expression editor
        /// has no owner and UpdateLabelValueHandler always applies text changes.
        /// </summary>
        internal ChartPropertyDialogBase ParentWindow
        {
            get
            {
                return _owner;
            }
            set
            {
                _owner = value;
            }
        }

        #region Event Handlers

        private void HandleDataLabelOptionsPageLoaded(object sender, RoutedEventArgs e)
        {
            this.txtValue.GotFocus += new RoutedEventHandler(this.HandleTextBoxGotFocus);
            this.txtValue.KeyDown += new KeyEventHandler(this.HandleTextBoxKeyDown);
            this.txtValue.LostFocus += new RoutedEventHandler(this.HandleDataLabelValueTextBoxLostFocus);
            this.btnExpression.Click += new RoutedEventHandler(this.HandleBtnExpressionClick);

            this.radAuto.Checked += new RoutedEventHandler(this.HandleRadAutoChecked);
            this.radOthers.Checked += new RoutedEventHandler(this.HandleRadOthersChecked);

            this.comboPosition.SelectionChanged += new SelectionChangedEventHandler(this.HandleComboPositionSelectionChanged);
            
            this.sliderRotation.PreviewMouseLeftButtonUp += new MouseButtonEventHandler(this.HandleSliderRotationMouseLeftButtonUp);
        }

        private void HandleBtnExpressionClick(object sender, RoutedEventArgs e)
        {
            // The editor starts from the current text and is given the report's expression list
            // and the chart.
            ExpressionEditorControl expressionEditor = new ExpressionEditorControl(this.txtValue.Text, _reportControl.ExpressionList, _rdlChart);
            expressionEditor.Owner = _owner;
            bool? dialogResult = expressionEditor.ShowDialog();
            // ShowDialog returns a nullable bool, and only an explicit true applies the
            // expression, so closing or canceling the editor leaves both the text and the labels
            // unchanged.
            if (dialogResult.HasValue && dialogResult.Value)
            {
                this.txtValue.Text = expressionEditor.ExpressionString;
                this.UpdateLabelValueHandler(this.txtValue.Text);
            }
        }

        private void HandleSliderRotationMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // The text box shows the raw slider value, while the command gets it through
            // Convert.ToInt32, which rounds halves to even: 12.5 is shown as 12.5 but stored as
            // 12.
            this.txtRotation.Text = this.sliderRotation.Value.ToString();
            int newValue = Convert.ToInt32(this.sliderRotation.Value);
            // Keeps the stored rotation within the -90 to 90 range that the ticks cover.
            if (newValue <= 90 && newValue >= -90)
            {
                if (_rdlDataLabels.Count > 1)
                {
                    _chartControl.IsInUpdate = true;
                }
                DataLabelRotationChangeCommand command = null;
                foreach (DataLabel rdlDataLabel in _rdlDataLabels)
                {
                    command = new DataLabelRotationChangeCommand(rdlDataLabel, newValue);
                    _commadManager.DoCommand(command);
                }
                if (_rdlDataLabels.Count > 1)
                {
                    _chartControl.IsInUpdate = false;
                    _chartControl.RefreshChartEngine();
                }
            }
        }

        private void HandleComboPositionSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Setting SelectedItem to null, as the Auto radio handler does, also raises this
            // event. The null check stops that from issuing a Top position, which
            // ConvertPositionComboItemToEnum returns for null.
            if (this.comboPosition.SelectedItem != null)
            {
                DataLabelPosition newPosition = this.ConvertPositionComboItemToEnum(this.comboPosition.SelectedItem as ComboBoxItem);
                if (_rdlDataLabels.Count > 1)
                {
                    _chartControl.IsInUpdate = true;
                }
                DataLabelPositionChangeCommand command = null;
                foreach (DataLabel rdlDataLabel in _rdlDataLabels)
                {
                    command = new DataLabelPositionChangeCommand(rdlDataLabel, newPosition);
                    _commadManager.DoCommand(command);
                }
                if (_rdlDataLabels.Count > 1)
                {
                    _chartControl.IsInUpdate = false;
                    _chartControl.RefreshChartEngine();
                }
            }
        }

        private void HandleRadAutoChecked(object sender, RoutedEventArgs e)
        {
            // Disables position and rotation editing. Clearing the combo selection means a
            // position has to be picked again after switching back to the other radio button.
            this.rotationPanel.IsEnabled = false;
            this.angleLabel.IsEnabled = false;
            this.comboPosition.IsEnabled = false;
            this.comboPosition.SelectedItem = null;
            this.sliderRotation.IsEnabled = false;
            if (_rdlDataLabels.Count > 1)
            {
                _chartControl.IsInUpdate = true;
            }
            DataLabelPositionChangeCommand command = null;
            foreach (DataLabel rdlDataLabel in _rdlDataLabels)
            {
                // Auto lets the chart place the label; PopulateData reads it back as Auto.
                command = new DataLabelPositionChangeCommand(rdlDataLabel, DataLabelPosition.Auto);
                _commadManager.DoCommand(command);
            }
            if (_rdlDataLabels.Count > 1)
            {
                _chartControl.IsInUpdate = false;
                _chartControl.RefreshChartEngine();
            }
        }

        private void HandleRadOthersChecked(object sender, RoutedEventArgs e)
        {
            // Only re-enables the controls and issues no command, so the labels keep the Auto
            // position until a combo item is chosen.
            this.comboPosition.IsEnabled = true;
            this.rotationPanel.IsEnabled = true;
            this.angleLabel.IsEnabled = true;
            this.sliderRotation.IsEnabled = true;
        }

        private void HandleTextBoxKeyDown(object sender, KeyEventArgs e)
        {
            // Return commits the text at once, and leaving the box commits it again through the
            // LostFocus handler.
            if (Key.Return == e.Key)
            {
                TextBox textBox = sender as TextBox;
                if (null != textBox)
                {
                    this.UpdateLabelValueHandler(textBox.Text);
                }
            }
        }

        private void HandleTextBoxGotFocus(object sender, RoutedEventArgs e)
        {
            TextBox textBox = sender as TextBox;
            if (null != textBox)
            {
                // Selecting all on focus lets typed text replace the whole value.
                textBox.SelectAll();
            }
        }

        private void HandleDataLabelValueTextBoxLostFocus(object sender, RoutedEventArgs e)
        {
            TextBox textBox = sender as TextBox;
            if (null != textBox)
            {
                this.UpdateLabelValueHandler(textBox.Text);
            }
        }

        #endregion


        /// <summary>
        /// Fills the controls from one label. Auto is chosen only when the position is Auto, and then
        /// the combo is left without a selection.
        /// </summary>
        private void PopulateData(DataLabel dataLabel)
        {
            // The box shows the value's Source string.
            this.txtValue.Text = dataLabel.Value.Source;

            if (DataLabelPosition.Auto == dataLabel.Position)
            {
                this.radAuto.IsChecked = true;
                this.comboPosition.IsEnabled = false;
                this.sliderRotation.IsEnabled = false;
                this.rotationPanel.IsEnabled = false;
                this.angleLabel.IsEnabled = false;
            }
            else
            {
                this.radOthers.IsChecked = true;
                this.comboPosition.IsEnabled = true;
                this.sliderRotation.IsEnabled = true;
                this.rotationPanel.IsEnabled = true;
                this.angleLabel.IsEnabled = true;
                this.comboPosition.SelectedItem = this.ConvertPositionEnumToComboItem(dataLabel.Position);
            }

            // Rotation is shown even for Auto, while its controls stay disabled.
            this.txtRotation.Text = dataLabel.Rotation.ToString();
            this.sliderRotation.Value = dataLabel.Rotation;
        }

        private void UpdateLabelValueHandler(string text)
        {
            // The text is applied unless an owner exists and reports IsCanceled, so text committed
            // on focus loss after the dialog is canceled records no command. Without an owner the
            // change is always applied.
            if (null == _owner || false == _owner.IsCanceled)
            {
                if (_rdlDataLabels.Count > 1)
                {
                    _chartControl.IsInUpdate = true;
                }
                DataLabelValueChangeCommand command = null;
                foreach (DataLabel rdlDataLabel in _rdlDataLabels)
                {
                    command = new DataLabelValueChangeCommand(rdlDataLabel, text);
                    _commadManager.DoCommand(command);
                }
                if (_rdlDataLabels.Count > 1)
                {
                    _chartControl.IsInUpdate = false;
                    _chartControl.RefreshChartEngine();
                }
            }
        }

        private DataLabelPosition ConvertPositionComboItemToEnum(ComboBoxItem comboboxItem)
        {
            // Top is the result for null and for any item not listed, which is why the position
            // handler checks for null before calling this.
            DataLabelPosition result = DataLabelPosition.Top;
            if (comboboxItem == this.comboBottom)
            {
                result = DataLabelPosition.Bottom;
            }
            else if (comboboxItem == this.comboBottomLeft)
            {
                result = DataLabelPosition.BottomLeft;
            }
            else if (comboboxItem == this.comboBottomRight)
            {
                result = DataLabelPosition.BottomRight;
            }
            else if (comboboxItem == this.comboLeft)
            {
                result = DataLabelPosition.Left;
            }
            else if (comboboxItem == this.comboRight)
            {
                result = DataLabelPosition.Right;
            }
            else if (comboboxItem == this.comboCenter)
            {
                result = DataLabelPosition.Center;
            }
            else if (comboboxItem == this.comboTop)
            {
                result = DataLabelPosition.Top;
            }
            else if (comboboxItem == this.comboTopLeft)
            {
                result = DataLabelPosition.TopLeft;
            }
            else if (comboboxItem == this.comboTopRight)
            {
                result = DataLabelPosition.TopRight;
            }
            return result;
        }

        private ComboBoxItem ConvertPositionEnumToComboItem(DataLabelPosition dataLabelPosition)
        {
            // Positions without a case, such as Auto, fall back to comboTop. PopulateData only
            // calls this for non-Auto positions.
            ComboBoxItem result = this.comboTop;
            switch (dataLabelPosition)
            {
                case DataLabelPosition.Bottom:
                    result = this.comboBottom;
                    break;

                case DataLabelPosition.BottomLeft:
                    result = this.comboBottomLeft;
                    break;

                case DataLabelPosition.BottomRight:
                    result = this.comboBottomRight;
                    break;

                case DataLabelPosition.Center:
                    result = this.comboCenter;
                    break;

                case DataLabelPosition.Left:
                    result = this.comboLeft;
                    break;

                case DataLabelPosition.Right:
                    result = this.comboRight;
                    break;

                case DataLabelPosition.Top:
                    result = this.comboTop;
                    break;


                case DataLabelPosition.TopLeft:
                    result = this.comboTopLeft;
                    break;

                case DataLabelPosition.TopRight:
                    result = this.comboTopRight;
                    break;
            }
            return result;
        }
        #endregion

        #region Data

        private readonly ChartData _rdlChartData;
        private readonly ChartSeries _rdlChartSeries;
        /// <summary>
        /// One label per edited series, each taken from that series' first data point. The list is
        /// filled by the constructors and every handler loops over it.
        /// </summary>
        private readonly IList<DataLabel> _rdlDataLabels;
        private readonly ICommandManager _commadManager;
        private readonly Chart _rdlChart;
        private readonly ReportControl _reportControl;
        private readonly ChartControl _chartControl;
        /// <summary>
        /// Assigned only through ParentWindow.
        /// </summary>
        private ChartPropertyDialogBase _owner;
        #endregion
    }
}
