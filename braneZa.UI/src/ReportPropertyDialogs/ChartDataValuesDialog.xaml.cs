/*
 * A modal dialog edits one static series of a chart: its label, and the expressions of the data
 * values on the series' first data point. One constructor creates a new series at once through an
 * add-series command; the other edits an existing one. Each change runs through a command manager
 * private to the dialog and is also collected in a composite command, exposed as ExecutedCommand.
 * The changes are field drops, context-menu expression and aggregate edits, and the label change
 * on OK. When the dialog closes without OK, HandleClosing undoes everything in the private manager
 * and empties the composite.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Data;
using System.Windows.Input;

using TorriRa.Common;
using TorriRa.Logging;
using TorriRa.BusinessLayer;
using TorriRa.BusinessLayer.Report;
using TorriRa.RDL;

using TorriRa.Sdk.Commands;
using TorriRa.UI.ReportControls;
using TorriRa.UI.ReportContextMenus;
using TorriRa.UI.ValueConverters;
using TorriRa.UI.Controls;
using Expression = TorriRa.RDL.Expression;
using Style = System.Windows.Style;

namespace TorriRa.UI.ReportPropertyDialogs
{
    /// <summary>
    /// Interaction logic for ChartDataValuesDialog.xaml
    /// </summary>
    public partial class ChartDataValuesDialog : Window
    {
        /// <summary>
        /// Used only to warn when a data point's value count differs from the chart type's expected
        /// count.
        /// </summary>
        private static ILogger LOGGER = TorriRa.BusinessLayer.SDK.GetLogger(typeof(ChartDataValuesDialog));

        private Chart _RdlChart;
        private SeriesGrouping _RdlStaticMembersSeriesGrouping;
        private ChartSeries _RdlChartSeries;
        private StaticMember _RdlStaticMember;
        /// <summary>
        /// Private to this dialog, so cancelling can undo exactly this dialog's commands and
        /// nothing else in the report.
        /// </summary>
        private ICommandManager _CommandManager;
        /// <summary>
        /// Records the same commands in the order they were executed, and is cleared when the
        /// dialog is cancelled.
        /// </summary>
        private CompositeCommand _ExecuteCommand;
        /// <summary>
        /// One expression label per data value; entry i is bound to DataValues[i] of the first data
        /// point.
        /// </summary>
        private List<Label> _DataValuesInputs;
        private ReportControl _ReportControl;
        private ChartControl _chartControl;
        private FieldBrowserControlPresenter _dataFieldPresenter;

        /// <summary>
        /// Creates a new static series before the dialog opens. Because it runs through the private
        /// manager, cancelling removes the series again.
        /// </summary>
        public ChartDataValuesDialog(Chart rdlChart, SeriesGrouping staticSeries, ReportControl reportControl, ChartControl chartControl)
        {
            UICommandManager cmdManager = new UICommandManager();
            CompositeCommand executedCommand = new CompositeCommand();

            // create the empty static series member and command
            string seriesLabel = string.Format(CommonResources.GetString("Designer.ChartDataValuesDialog.SeriesLabelFormat"),
                Convert.ToString(staticSeries.StaticSeries.Count + 1));
            // The new series gets one empty expression per data value that the chart type and
            // subtype require. Its label is numbered from the current count plus one; for example,
            // with 2 existing series the format receives "3".
            int dataValueCount = Chart.DataValueNumber(rdlChart.Type, rdlChart.Subtype);
            Collection<string> dataValueExpression = new Collection<string>();
            for (int i = 0; i < dataValueCount; i++)
            {
                dataValueExpression.Add(String.Empty);
            }

            AddChartStaticSeriesCommand newCommand = new AddChartStaticSeriesCommand(rdlChart, seriesLabel, dataValueExpression);
            cmdManager.DoCommand(newCommand);
            executedCommand.Add(newCommand);
            
            // ASSERT: Last static series in the chart should be the newly created one
            ChartSeries rdlChartSeries = rdlChart.ChartData[rdlChart.ChartData.Count - 1];
            // Relies on the add command having appended the series and the static member at the
            // end of their collections.
            StaticMember rdlStaticMember = staticSeries.StaticSeries[staticSeries.StaticSeries.Count - 1];
            
            CommonInitialization(rdlChart, staticSeries, rdlStaticMember, rdlChartSeries, reportControl, chartControl, executedCommand, cmdManager);
        }

        /// <summary>
        /// Edits an existing series with an empty composite and a fresh manager, so cancelling
        /// undoes only the edits made in this session.
        /// </summary>
        public ChartDataValuesDialog(Chart rdlChart, SeriesGrouping staticSeries, StaticMember staticMember, ChartSeries chartSeries, ReportControl reportControl, ChartControl chartControl)
        {
            CommonInitialization(rdlChart, staticSeries, staticMember, chartSeries, reportControl, chartControl, new CompositeCommand(), new UICommandManager());
        }

        /// <summary>
        /// InitializeComponent must run before the named controls are used. All fields must be set
        /// before InitalizeDialogWithRDLValues, which reads them.
        /// </summary>
        private void CommonInitialization(Chart rdlChart, SeriesGrouping staticSeries, StaticMember staticMember, ChartSeries chartSeries, ReportControl reportControl, ChartControl chartControl, CompositeCommand executeCommand, UICommandManager commandManager)
        {
            InitializeComponent();

            _ReportControl = reportControl;
            _chartControl = chartControl;

            _RdlChart = rdlChart;
            _RdlStaticMembersSeriesGrouping = staticSeries;
            _RdlChartSeries = chartSeries;
            _RdlStaticMember = staticMember;
            _CommandManager = commandManager;
            _ExecuteCommand = executeCommand;

            this.Background = new System.Windows.Media.SolidColorBrush(TorriRa.UI.Appearance.Styles.PropertyDialogBox_BackgroundColor);

            _DataValuesInputs = new List<Label>();

            //Initializes the DataFieldPicker
            _dataFieldPresenter = new FieldBrowserControlPresenter(this.dataFieldPicker,reportControl.UIEngine);
            _dataFieldPresenter.FieldsCollection = new FieldsCollection();
            this._dataFieldPresenter.FieldsCollection.Clear();

            // The field picker offers only fields of the dataset named by the chart, looked up by
            // DataSetName.
            this._dataFieldPresenter.FieldsCollection.Add(new SingleDatasetCategory(this._RdlChart.OwnerReport.DataSets[_RdlChart.DataSetName]));

            // Add event handler.
            this.SubscribeEventHandlers();
            this.InitalizeDialogWithRDLValues();
        }
        private void InitalizeDialogWithRDLValues()
        {
            // Get the general for data values dialog
            string[] dataValuesLabel = _RdlChart.DataValueLabels();
            // Only the first data point is shown and edited; the other data points are not read
            // here.
            DataPoint rdlDataPoint = _RdlChartSeries.DataPoints[0]; // first datapoint only

            // retrieve the expression for each data value
            if (rdlDataPoint.DataValues.Count != dataValuesLabel.Length &&
                LOGGER.IsWarnEnabled)
            {
                LOGGER.Warn("RDL warning: The number of data values " + 
                    "of a datapoint in RDL is different from the expected " + 
                    "number for the current chart type.");
            }

            // The smaller count limits the loop. For example, 3 labels and 2 data values give 2
            // rows, and the third label is unused.
            int loopCount = Math.Min(dataValuesLabel.Length, rdlDataPoint.DataValues.Count);
            for (int i = 0; i < loopCount; i++)
            {
                // creates the layout with data value label (i.e. x value 1) and corresponding expression text box
                this.CreateDataValueInputSet(i + 1, dataValuesLabel[i], rdlDataPoint.DataValues[i].Value);
                // DataContext gives the drop handler and IsAllInputBoxesHaveValue access to the
                // DataValue. The label content is bound to its Value through the friendly-name
                // converter.
                _DataValuesInputs[i].DataContext = rdlDataPoint.DataValues[i];
                Binding b = new Binding("Value");
                b.Source = rdlDataPoint.DataValues[i];
                b.Converter = FriendlyExpressionNameConverter.Instance;
                _DataValuesInputs[i].SetBinding(ContentControl.ContentProperty, b); 
            }

            // finally, show the static member series label
            txtSeriesLabel.Text = _RdlStaticMember.Label.ToString();
        }

        private void SubscribeEventHandlers()
        {
            btnExpBuilder.Click += new RoutedEventHandler(this.TxtSeriesLabelExpBuilderClick);

            // The commit or rollback happens on Closing. Any close other than a true DialogResult,
            // including the window's own close button, takes the rollback path.
            this.Closing += new System.ComponentModel.CancelEventHandler(this.HandleClosing);
            _btnOk.Click += new RoutedEventHandler(this.HandleOk);
            _btnClose.Click += new RoutedEventHandler(this.HandleClose);

            this.KeyDown += new KeyEventHandler(this.HandleKeyDown);
            this.PreviewKeyDown += new KeyEventHandler(this.HandlePreviewKeyDown);
        }

        /// <summary>
        /// Empty, so the handlers attached in SubscribeEventHandlers are not detached on closing.
        /// </summary>
        private void UnSubscribeEventHandlers()
        {
        }

        public CompositeCommand ExecutedCommand
        {
            get { return _ExecuteCommand; }
        }

        #region Event Handlers

        private void TxtSeriesLabelExpBuilderClick(object sender, RoutedEventArgs e)
        {
            // Only the text box is updated here; the static member's label is changed later, in
            // HandleClosing, and only when the dialog closes with OK.
            this.txtSeriesLabel.Text = LaunchExpressionEditor(this.txtSeriesLabel.Text,
                this._RdlStaticMember.Label);
        }

        /// <summary>
        /// Called from an expression's context menu. A command runs only when the editor returns
        /// text that differs from the current source.
        /// </summary>
        void HandleEditExpression(Expression rdlExp)
        {
            string newExpression = LaunchExpressionEditor(rdlExp.Source, rdlExp.ParentElement);
            if (String.Equals(newExpression, rdlExp.Source, StringComparison.CurrentCulture) == false)
            {
                UpdateExpressionCommand updateExpressionCommand = new UpdateExpressionCommand(rdlExp, newExpression);
                _CommandManager.DoCommand(updateExpressionCommand);
                _ExecuteCommand.Add(updateExpressionCommand);
            }
        }

        /// <summary>
        /// Issues an aggregate change only when the new type differs from the current
        /// AggregateType.
        /// </summary>
        void HandleEditExpressionAggregate(Expression rdlExp, string newType)
        {
            if (String.Equals(rdlExp.AggregateType, newType, StringComparison.CurrentCulture) == false)
            {
                UpdateAggregateTypeCommand updateExpressionCommand = new UpdateAggregateTypeCommand(rdlExp, newType);
                _CommandManager.DoCommand(updateExpressionCommand);
                _ExecuteCommand.Add(updateExpressionCommand);
            }
        }

        private void HandleInputBoxPreviewDrop(object sender, DragEventArgs e)
        {
            // Data value can only accept field object dragged form field picker
            Field f = e.Data.GetData(UIEngine.DataFieldDrapAndDropFormat.Name) as Field;
            Label input = e.Source as Label;

            if (input != null && f != null)
            {
                // build an expression from field object and update series data value
                // the expression takes form of: sum(field_name) for numeric fields, count(field_name) otherwise
                string expression;
                // Numeric fields are summed and all others counted; for example, a numeric field
                // named Amount gives "=Sum(Fields!Amount.Value)".
                if (CommonTools.IsNumericType(f.TypeName))
                {
                    expression = "=Sum(Fields!" + f.Name + ".Value)";
                }
                else
                {
                    expression = "=Count(Fields!" + f.Name + ".Value)";
                }

                // The target expression comes from the label's DataContext, set to its DataValue
                // when the row was built.
                UpdateExpressionCommand updateExpressionCommand = new UpdateExpressionCommand(
                    (input.DataContext as DataValue).Value, expression);
                this._CommandManager.DoCommand(updateExpressionCommand);
                _ExecuteCommand.Add(updateExpressionCommand);
            }
        }

        private void HandleClosing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            this.UnSubscribeEventHandlers();

            // change the name could never result in a element deletion based on the current UI
            if (DialogResult == true)
            {
                // is this an existing element?
                if ((_RdlChartSeries == null) && (_RdlStaticMember == null))
                {
                    return;
                }

                // The label is written only when the text differs from the member label's Source.
                if (String.Equals(txtSeriesLabel.Text, _RdlStaticMember.Label.Source, StringComparison.CurrentCulture) == false)
                {
                    UpdateStaticMemberLabelCommand updateSeriesNameCommand = new UpdateStaticMemberLabelCommand(_RdlStaticMember, txtSeriesLabel.Text);
                    _CommandManager.DoCommand(updateSeriesNameCommand);
                    _ExecuteCommand.Add(updateSeriesNameCommand);
                }
            }
            else // cancel dialog with all the changes being undone
            {
                if (_CommandManager.CanUndo)
                {
                    // disallowed automatic update of the chart control since it should only update
                    // when the final result is correct, overwise, the UI will be tedious and jumpy
                    _chartControl.IsInUpdate = true;
                    // Undoes every command in the private manager, which in the new-series case
                    // includes the series creation itself. IsInUpdate is set during the undo, and
                    // RefreshChartEngine runs once after it.
                    while (_CommandManager.CanUndo)
                    {
                        _CommandManager.Undo();
                    }
                    _ExecuteCommand.Clear();
                    _chartControl.IsInUpdate = false;

                    // Restore consistency of the chart control when done
                    _chartControl.RefreshChartEngine();
                }
            }
        }

        private void HandleOk(object sender, RoutedEventArgs e)
        {
            // Blocks OK while the series label is empty or any data value expression has an empty
            // source.
            if (string.IsNullOrEmpty(txtSeriesLabel.Text) || this.IsAllInputBoxesHaveValue() == false)
            {
                MessageBoxTools.ShowOKMessage(
                    Common.CommonResources.GetString("Designer.ChartDataValuesDialog.RequiredFieldsMissingInput"),
                    MessageBoxTools.MessageBoxType.Information);

                return;
            }

            // Setting DialogResult on a modal window closes it, so HandleClosing then runs with a
            // true result and commits the label.
            DialogResult = true;
        }

        private void HandleClose(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
            Close();
        }

        void HandleKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
            {
                this.HandleClose(sender, e);
                return;
            }
        }

        void HandlePreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                // Marks Return as handled during tunnelling while OK or Close has focus, so the
                // key does not reach the bubbling handlers.
                if (_btnClose.IsFocused || _btnOk.IsFocused)
                {
                    e.Handled = true;
                }
            }
        }

        #endregion

        /// <summary>
        /// Returns the editor's text on OK; on cancel or a null result it returns the input
        /// unchanged.
        /// </summary>
        private string LaunchExpressionEditor(string expression, IReportLink expParent)
        {
            // launch expression editor
            ExpressionEditorControl expEditor = new ExpressionEditorControl(expression, _ReportControl.ExpressionList, expParent);
            expEditor.Owner = this;
            bool? ret = expEditor.ShowDialog();
            if ((ret != null) && ret.Value)
            {
                return expEditor.ExpressionString;
            }
            return expression;
        }

        private bool IsAllInputBoxesHaveValue()
        {
            foreach (Label input in _DataValuesInputs)
            {
                // Labels without a DataContext are skipped; an empty or null Source counts as a
                // missing value.
                if ((input.DataContext != null) && String.IsNullOrEmpty((input.DataContext as DataValue).Value.Source) == true)
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// rowPos is passed as i + 1, so these rows start at row 1. Column 0 holds the caption and
        /// column 1 holds the expression label.
        /// </summary>
        private void CreateDataValueInputSet(int rowPos, string textBlockText, Expression rdlExpression)
        {
            // Create a text block containing the label 
            TextBlock dataValLabel = new TextBlock();
            dataValLabel.Text = textBlockText;
            dataValLabel.Style = (Style)this.FindResource("TextBlockStyle");
            Grid.SetRow(dataValLabel, rowPos);
            Grid.SetColumn(dataValLabel, 0);
            gridValues.Children.Add(dataValLabel);

            // Create a label showing the expression
            Label input = new Label();
            input.Style = (Style)this.FindResource("InputLabelStyle");
            Grid.SetRow(input, rowPos);
            Grid.SetColumn(input, 1);
            _DataValuesInputs.Add(input);
            gridValues.Children.Add(input);

            input.AllowDrop = true;
            // The context menu is built around the expression object passed in when the row is
            // created.
            input.ContextMenu = new ExpressionContextMenu(rdlExpression,
                new EditExpressionDelegate(HandleEditExpression),
                new EditExpressionAggregateDelegate(HandleEditExpressionAggregate));
            input.PreviewDrop += new DragEventHandler(HandleInputBoxPreviewDrop);
        }
    }
}
