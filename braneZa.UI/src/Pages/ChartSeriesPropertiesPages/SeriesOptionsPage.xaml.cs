/*
 * Shows and edits the marker type and marker size of a chart series in a WPF page, always reading
 * and writing the marker of the series' first data point. Each edit goes to the shared command
 * manager as a MarkerTypeChangeCommand or MarkerSizeChangeCommand rather than being written to the
 * marker directly. The constructor puts the current values into the controls before attaching any
 * handlers, and two helpers map between the seven radio buttons and MarkerType values.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using TorriRa.Common;
using TorriRa.BusinessLayer;
using TorriRa.BusinessLayer.Report;
using TorriRa.Sdk.Commands;
using TorriRa.UI.Templates;
using TorriRa.RDL;

namespace TorriRa.UI.Pages.ChartSeriesPropertiesPages
{
    /// <summary>
    /// Interaction logic for SeriesOptionsPage.xaml
    /// </summary>
    public partial class SeriesOptionsPage : Page
    {
        /// <summary>
        /// Series being edited; every read and write goes through DataPoints[0], so the series
        /// needs at least one data point.
        /// </summary>
        private ChartSeries _rdlChartSeries;
        private ICommandManager _commadManager;
        /// <summary>
        /// Owning dialog, used only to check IsCanceled before a size change; it may stay null.
        /// </summary>
        private ChartPropertyDialogBase _owner;
        
        public SeriesOptionsPage(ICommandManager commadManager, ChartSeries rdlChartSeries)
        {
            InitializeComponent();
            _rdlChartSeries = rdlChartSeries;
            _commadManager = commadManager;  
            // The radio is checked before the Checked handlers are attached below, so showing the
            // current type issues no command.
            ConvertMarkerTypeEnumToRadioButton(_rdlChartSeries.DataPoints[0].Marker.Type).IsChecked = true;
            // The size is shown in points, and typed text is read back as points.
            txtSize.Text = _rdlChartSeries.DataPoints[0].Marker.Size.Points.ToString();
            
            // The size is committed both on Enter and when the box loses focus.
            txtSize.LostFocus += new RoutedEventHandler(HandleTextBoxLostFocus);
            txtSize.GotFocus += new RoutedEventHandler(HandleTextBoxGotFocus);
            txtSize.KeyDown += new KeyEventHandler(HandleTextBoxKeyDown);

            // All seven radios share one handler, which maps the sender back to a MarkerType.
            radAuto.Checked += new RoutedEventHandler(HandleMarkerRadioGroupChecked);
            radCircle.Checked += new RoutedEventHandler(HandleMarkerRadioGroupChecked);
            radCross.Checked += new RoutedEventHandler(HandleMarkerRadioGroupChecked);
            radDiamond.Checked += new RoutedEventHandler(HandleMarkerRadioGroupChecked);
            radNone.Checked += new RoutedEventHandler(HandleMarkerRadioGroupChecked);
            radSquare.Checked += new RoutedEventHandler(HandleMarkerRadioGroupChecked);
            radTriangle.Checked += new RoutedEventHandler(HandleMarkerRadioGroupChecked);
        }

        internal ChartPropertyDialogBase ParentWindow
        {
            get { return _owner; }
            set { _owner = value; }
        }
        /// <summary>
        /// Checked fires for the button that becomes selected, so each new selection sends one
        /// type-change command.
        /// </summary>
        private void HandleMarkerRadioGroupChecked(object sender, RoutedEventArgs e)
        {            
            MarkerTypeChangeCommand markerTypeChangecommand = new MarkerTypeChangeCommand(_rdlChartSeries.DataPoints[0].Marker,
                ConvertMarkerTypeRadioButtonToEnum(sender as RadioButton)
                );
            _commadManager.DoCommand(markerTypeChangecommand);
        }

        
        private void HandleTextBoxKeyDown(object sender, KeyEventArgs e)
        {
            // Only Return commits; other keys just edit the text.
            if (Key.Return == e.Key)
            {
                TextBox textbox = sender as TextBox;
                if (textbox != null)
                {
                    UpdateMarkerSizeHandler(textbox.Text);
                }
            }
        }

        private void HandleTextBoxGotFocus(object sender, RoutedEventArgs e)
        {
            TextBox textbox = sender as TextBox;

            if (textbox != null)
            {
                // Selecting all lets a typed value replace the old one instead of being appended.
                textbox.SelectAll();
            }
        }

        private void HandleTextBoxLostFocus(object sender, RoutedEventArgs e)
        {
            TextBox textbox = sender as TextBox;

            if (textbox != null)
            {
                UpdateMarkerSizeHandler(textbox.Text);
            }
        }

        private void UpdateMarkerSizeHandler(string newText)
        {
            // With no owner the size is always applied; with an owner it is skipped once the
            // dialog is canceled, so leaving the box during cancel writes nothing.
            if (null == _owner || (false == _owner.IsCanceled))
            {
                try
                {
                    // Convert.ToSingle parses with the current culture, so "5.5" becomes 5.5f and
                    // then 5.5 as a double; text such as "abc" or "" throws and lands in the
                    // catch.
                    MarkerSizeChangeCommand comand = new MarkerSizeChangeCommand(_rdlChartSeries.DataPoints[0].Marker, (double)Convert.ToSingle(newText));

                    _commadManager.DoCommand(comand);
                }
                catch
                {
                    // Any exception, from parsing or from the command, shows this message; the
                    // marker keeps its old size and the box keeps the typed text.
                    MessageBoxTools.ShowOKMessage(CommonResources.GetString("Designer.Chart.DataLabel.IncorrectMarkerSize"),
                        MessageBoxTools.MessageBoxType.Information);
                }
            }
        }
        private MarkerType ConvertMarkerTypeRadioButtonToEnum(RadioButton radioButton)
        {
            // None is the result for any sender that is not one of the seven radios, including
            // null from a failed cast.
            MarkerType markerType = MarkerType.None;

            if (radioButton == radAuto)
                markerType = MarkerType.Auto;
            else if (radioButton == radCircle)
                markerType = MarkerType.Circle;
            else if (radioButton == radCross)
                markerType = MarkerType.Cross;

            else if (radioButton == radDiamond)
                markerType = MarkerType.Diamond;

            else if (radioButton == radNone)
                markerType = MarkerType.None;

            else if (radioButton == radSquare)
                markerType = MarkerType.Square;

            else if (radioButton == radTriangle)
                markerType = MarkerType.Triangle;

            return markerType;
        }

        private RadioButton ConvertMarkerTypeEnumToRadioButton(MarkerType markerType)
        {
            // An enum value with no case below falls back to the None radio.
            RadioButton radioButton = radNone;
            switch (markerType)
            {
                case MarkerType.Auto:
                    radioButton = radAuto;
                    break;
                case MarkerType.Circle:
                    radioButton = radCircle;
                    break;

                case MarkerType.Cross:
                    radioButton = radCross;
                    break;

                case MarkerType.Diamond:
                    radioButton = radDiamond;
                    break;

                case MarkerType.None:
                    radioButton = radNone;
                    break;

                case MarkerType.Square:
                    radioButton = radSquare;
                    break;

                case MarkerType.Triangle:
                    radioButton = radTriangle;
                    break;

            }
            return radioButton;
        }
    }
}
