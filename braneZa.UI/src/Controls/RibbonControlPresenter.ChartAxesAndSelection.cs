/*
 * Ribbon actions for the selected report item live here: chart axis labels, gridlines,
 * interlacing, titles, quick layouts and styles, chart type and data changes, grouping dialogs,
 * and data source and data set lists. Selection changes come in through SelectObject and
 * SelectContainerObject, which record the selected item, its style and any host grid in the
 * presenter's fields and bind or unbind them. Most chart actions first check that the ribbon
 * reports a chart as selected, then cast _selectedItem to ChartControl. Each edit is built as a
 * command, or a composite of commands, and run through a command manager. LoadReport also
 * subscribes to the selection manager so the grouping and clipboard buttons follow the selection.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Forms;
using System.Windows.Markup;
using System.Windows.Media;
using TorriRa.BusinessLayer;
using TorriRa.Sdk;
using TorriRa.Sdk.Commands;
using TorriRa.RDL;
using TorriRa.BusinessLayer.Report;
using TorriRa.Common;
using TorriRa.UI.ChartQuickStyleLayout;
using TorriRa.UI.ReportControls;
using TorriRa.UI.ReportControls.Primatives;
using TorriRa.UI.ReportPropertyDialogs;
using RectangleF=System.Drawing.RectangleF;
using TorriRa.UI.ReportCommands;

namespace TorriRa.UI.Controls
{
    public partial class RibbonControlPresenter : ICommandPerformer
    {
        #region Private Methods
        /// <summary>
        /// Hides the labels on whichever axis is drawn vertically; the Bar-versus-other choice
        /// below is the same one used by the other vertical label and log-scale helpers.
        /// </summary>
        private void VerticalAxisLabelDisplay()
        {
            // The cast below relies on the selected item being a ChartControl whenever the ribbon
            // reports a chart. SelectObject sets that type and then binds the same element.
            if (_ribbonControl.SelectedReportItemType == Constants.RdlObjectType.Chart)
            {
                ChartControl chart = (ChartControl)_selectedItem;
                Axis axis;
                // Bar charts lay their categories along the vertical edge, so the category axis
                // carries the vertical labels there. For a column or line chart the value axis is
                // the vertical one.
                if (chart.RdlChart.Type == ChartType.Bar)
                {
                    axis = chart.RdlChart.CategoryAxis.Axis;
                }
                else
                {
                    axis = chart.RdlChart.ValueAxis.Axis;
                }
                AxisLabelsVisibleChangeCommand command = new AxisLabelsVisibleChangeCommand(axis);
                command.NewVisible = false;
                GetCommandManager().DoCommand(command);
            }
        }

        /// <summary>
        /// Resets the vertical axis through SetAxisToDefault, which brings labels, reversal,
        /// interlacing, scalar mode and log scale back to their defaults together.
        /// </summary>
        private void VerticalAxisLabelDefault()
        {
            if (_ribbonControl.SelectedReportItemType == Constants.RdlObjectType.Chart)
            {
                ChartControl chart = (ChartControl)_selectedItem;
                Axis axis;
                if (chart.RdlChart.Type == ChartType.Bar)
                {
                    axis = chart.RdlChart.CategoryAxis.Axis;
                }
                else
                {
                    axis = chart.RdlChart.ValueAxis.Axis;
                }
                SetAxisToDefault(axis);
            }
        }

        /// <summary>
        /// Same axis choice as VerticalAxisLabelDisplay, but the caller decides whether the labels
        /// are shown.
        /// </summary>
        private void VerticalAxisLabelWithLabel(bool visible)
        {
            if (_ribbonControl.SelectedReportItemType == Constants.RdlObjectType.Chart)
            {
                ChartControl chart = (ChartControl)_selectedItem;
                Axis axis;
                if (chart.RdlChart.Type == ChartType.Bar)
                {
                    axis = chart.RdlChart.CategoryAxis.Axis;
                }
                else
                {
                    axis = chart.RdlChart.ValueAxis.Axis;
                }
                AxisLabelsVisibleChangeCommand command = new AxisLabelsVisibleChangeCommand(axis);
                command.NewVisible = visible;
                GetCommandManager().DoCommand(command);
            }
        }

        /// <summary>
        /// Turns log scaling on or off for the vertical axis. For a Bar chart this is the category
        /// axis, otherwise the value axis.
        /// </summary>
        private void VerticalAxisLabelLogScale(bool logScale)
        {
            if (_ribbonControl.SelectedReportItemType == Constants.RdlObjectType.Chart)
            {
                ChartControl chart = (ChartControl)_selectedItem;
                Axis axis;
                if (chart.RdlChart.Type == ChartType.Bar)
                {
                    axis = chart.RdlChart.CategoryAxis.Axis;
                }
                else
                {
                    axis = chart.RdlChart.ValueAxis.Axis;
                }
                AxisLogScaleChangeCommand command = new AxisLogScaleChangeCommand(axis);
                command.NewLogScale = logScale;
                GetCommandManager().DoCommand(command);
            }
        }

        /// <summary>
        /// Vertical gridlines are drawn from the horizontal axis, so the axis choice is the reverse
        /// of the label helpers. For example, a Column chart gets its vertical gridlines from the
        /// category axis, while a Bar chart gets them from the value axis.
        /// </summary>
        private void VerticalGridline(Boolean major, Boolean minor)
        {
            if (_ribbonControl.SelectedReportItemType == Constants.RdlObjectType.Chart)
            {
                ChartControl chart = (ChartControl)_selectedItem;
                CompositeCommand command = new CompositeCommand();
                Axis axis;
                if (chart.RdlChart.Type == ChartType.Bar)
                {
                    axis = chart.RdlChart.ValueAxis.Axis;
                }
                else
                {
                    axis = chart.RdlChart.CategoryAxis.Axis;
                }
                SetAxisGridLineVisibility(axis, major, minor);
            }
        }

        /// <summary>
        /// Interlaced bands for the vertical direction use the same reversed axis choice as
        /// VerticalGridline, not the one the label helpers use.
        /// </summary>
        private void VerticalInterlaced(bool onOff)
        {
            if (_ribbonControl.SelectedReportItemType == Constants.RdlObjectType.Chart)
            {
                ChartControl chart = (ChartControl)_selectedItem;

                Axis axis;
                if (chart.RdlChart.Type == ChartType.Bar)
                {
                    axis = chart.RdlChart.ValueAxis.Axis;
                }
                else
                {
                    axis = chart.RdlChart.CategoryAxis.Axis;
                }
                SetAxisInterlaced(axis, onOff);
            }
        }

        /// <summary>
        /// Major and minor gridline visibility go into one composite, so the command manager runs
        /// both as a single command. For example, (true, false) shows the major lines and hides the
        /// minor ones.
        /// </summary>
        private void SetAxisGridLineVisibility(Axis axis, Boolean major, Boolean minor)
        {
            CompositeCommand command = new CompositeCommand();
            command.Add(UICommandFactory.Instance.CreateChartGridLineVisibleCommand(axis.MajorGridLines, major));
            command.Add(UICommandFactory.Instance.CreateChartGridLineVisibleCommand(axis.MinorGridLines, minor));
            GetCommandManager().DoCommand(command);
        }

        private void SetAxisInterlaced(Axis axis, Boolean onOff)
        {
            // When the axis already has the requested state, no command is issued, so the command
            // manager never records a change that does nothing.
            if (axis.Interlaced != onOff)
            {
                AxisInterlacedChangeCommand command = new AxisInterlacedChangeCommand(axis);
                command.NewInterlaced = onOff;
                GetCommandManager().DoCommand(command);
            }
        }

        /// <summary>
        /// Puts together five axis changes: labels visible, not reversed, not interlaced, not
        /// scalar and not log-scaled. They run as one composite command, so a single command
        /// restores the axis.
        /// </summary>
        private void SetAxisToDefault(Axis axis)
        {
            CompositeCommand command = new CompositeCommand();

            AxisLabelsVisibleChangeCommand axisLabelsVisibleChangeCommand = new AxisLabelsVisibleChangeCommand(axis);
            axisLabelsVisibleChangeCommand.NewVisible = true;
            command.Add(axisLabelsVisibleChangeCommand);

            AxisReverseChangeCommand axisReverseChange = new AxisReverseChangeCommand(axis);
            axisReverseChange.NewReverse = false;
            command.Add(axisReverseChange);

            AxisInterlacedChangeCommand axisInterlacedChange = new AxisInterlacedChangeCommand(axis);
            axisInterlacedChange.NewInterlaced = false;
            command.Add(axisInterlacedChange);

            AxisScalarChangeCommand axisScalarChange = new AxisScalarChangeCommand(axis);
            axisScalarChange.NewScalar = false;
            command.Add(axisScalarChange);

            AxisLogScaleChangeCommand axisLogScaleChange = new AxisLogScaleChangeCommand(axis);
            axisLogScaleChange.NewLogScale = false;
            command.Add(axisLogScaleChange);


            GetCommandManager().DoCommand(command);
        }

        /// <summary>
        /// The caption is changed first and the position second, both on the axis's own title
        /// object.
        /// </summary>
        private void ShowAxisTitle(Axis axis, string title, TitlePosition position)
        {
            // Composite command is used for both title and title position change commands
            CompositeCommand command = new CompositeCommand();
            TitleCaptionChangeCommand titleCommand = new TitleCaptionChangeCommand(axis.Title);
            titleCommand.NewCaption = title;
            command.Add(titleCommand);
            TitlePositionChangeCommand titlePositionCommand = new TitlePositionChangeCommand(axis.Title);
            titlePositionCommand.NewPosition = position;
            command.Add(titlePositionCommand);
            GetCommandManager().DoCommand(command);
        }

        /// <summary>
        /// Handles the quick-layout gallery. The factory picks a layout from the chart type and the
        /// chosen layout number, and that layout builds the command that is applied to the chart's
        /// RDL definition.
        /// </summary>
        private void ChangeChartQuickLayout(object sender, ChartQuickLayoutEventArgs e)
        {
            if (_ribbonControl.SelectedReportItemType == Constants.RdlObjectType.Chart)
            {
                ChartControl chart = (ChartControl)_selectedItem;
                IChartQuickLayout chartQuickLayout = ChartQuickLayoutFactory.GetChartQuickLayout(chart.RdlChart.Type, e.LayoutNumber);
                GetCommandManager().DoCommand(chartQuickLayout.CreateApplyQuickLayoutCommand(chart.RdlChart));
            }
        }

        /// <summary>
        /// Handles the quick-style gallery. Only the style number selects the style; the chart type
        /// is not consulted.
        /// </summary>
        private void ChangeChartQuickStyle(object sender, ChartQuickStyleEventArgs e)
        {
            if (_ribbonControl.SelectedReportItemType == Constants.RdlObjectType.Chart)
            {
                ChartControl chart = (ChartControl)_selectedItem;
                // IsInUpdate is held true while the style command runs and cleared before
                // RefreshChartEngine. The chart engine is then refreshed once, after every style
                // change has been applied.
                chart.IsInUpdate = true;
                IChartQuickStyle chartQuickLayout = ChartQuickStyleFactory.GetChartQuickStyle(e.StyleNumber);
                GetCommandManager().DoCommand(chartQuickLayout.CreateApplyQuickStyleCommand(chart.RdlChart));
                chart.IsInUpdate = false;
                chart.RefreshChartEngine();
            }
        }

        /// <summary>
        /// Opens the matrix grouping dialog whether the matrix itself is selected or a cell inside
        /// it is, with the cell case reached through the host container. When neither is a matrix,
        /// nothing happens.
        /// </summary>
        private void ShowMatrixEditGroupingDialog()
        {
            MatrixControl m = null;
            // The selected item is checked first; the container is used only when the item is not
            // a matrix.
            if (_selectedItem is MatrixControl)
            {
                m = (MatrixControl) _selectedItem;
            }
            else if (_selectedItemContainer is MatrixControl)
            {
                m = (MatrixControl) _selectedItemContainer;
            }

            if (m != null)
            {
                m.ShowEditMatrixDialog();
            }
        }

        /// <summary>
        /// Works like ShowMatrixEditGroupingDialog for tables: it uses the selected table or the
        /// table that hosts the selection, and does nothing otherwise.
        /// </summary>
        private void ShowTableEditGroupingDialog()
        {
            TableControl t = null;
            if (_selectedItem is TableControl)
            {
                t = (TableControl)_selectedItem;
            }
            else if (_selectedItemContainer is TableControl)
            {
                t = (TableControl)_selectedItemContainer;
            }

            if (t != null)
            {
                t.ShowGroupEditorDialog();
            }
        }

        private void ShowHelpDialog()
        {
            _engine.LaunchHelp();
        }
        #endregion

        #region Public Methods

        /// <summary>
        /// Sets the ribbon up for a newly loaded report. It reads the current grouping abilities
        /// from the selection manager, then subscribes so later changes keep the buttons in step.
        /// </summary>
        public void LoadReport()
        {
            _ribbonControl.ReportLoaded = true;
            _ribbonControl.NewRectangleGroupEnabled = _engine.DocumentControlPresenter.ReportControl.SelectionManager.CanGroupItems;
            _ribbonControl.RectangleRemoveEnabled = _engine.DocumentControlPresenter.ReportControl.SelectionManager.CanUngroupItems;
            _ribbonControl.GroupButtonEnabled = _engine.DocumentControlPresenter.ReportControl.SelectionManager.CanGroupItems;
            _ribbonControl.GroupWithDataButtonEnabled = _engine.DocumentControlPresenter.ReportControl.SelectionManager.CanGroupItemsWithData;
            _ribbonControl.UngroupButtonEnabled = _engine.DocumentControlPresenter.ReportControl.SelectionManager.CanUngroupItems;

            // Nothing is selected yet, so the clipboard buttons start disabled. Cut and Copy are
            // re-enabled by the SelectedElement change handler.
            _ribbonControl.CutButtonEnabled = false;
            _ribbonControl.CopyButtonEnabled = false;
            _ribbonControl.PasteButtonEnabled = false;

            _engine.DocumentControlPresenter.ReportControl.SelectionManager.PropertyChanged += SelectionManager_PropertyChanged;
            InitializeHeaderFooterItems();
        }

        /// <summary>
        /// Maps each selection-manager property change onto the ribbon buttons that depend on it.
        /// The case labels must match the property names the selection manager raises; any other
        /// name is ignored.
        /// </summary>
        void SelectionManager_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            SelectionManager sm = (SelectionManager) sender;

            switch (e.PropertyName)
            {
                // Cut and Copy depend only on whether any element is selected. Paste is not
                // changed here.
                case "SelectedElement":
                    _ribbonControl.CutButtonEnabled = sm.SelectedElement != null;
                    _ribbonControl.CopyButtonEnabled = sm.SelectedElement != null;
                    break;

                case "CanGroupItems":
                    _ribbonControl.NewRectangleGroupEnabled = sm.CanGroupItems;
                    _ribbonControl.GroupButtonEnabled = sm.CanGroupItems;
                    break;

                case "CanGroupItemsWithData":
                    _ribbonControl.GroupWithDataButtonEnabled = sm.CanGroupItemsWithData;
                    break;

                case "CanUngroupItems":
                    _ribbonControl.RectangleRemoveEnabled = sm.CanUngroupItems;
                    _ribbonControl.UngroupButtonEnabled = sm.CanUngroupItems;
                    break;
            }
        }
        
        /// <summary>
        /// Routes a selection either to the host slot or to the item slot. A GridControl (table,
        /// list or subreport host) goes to the host slot, which clears the selected item. Any other
        /// recognised control becomes the selected item and clears the host. An unrecognised
        /// element clears both.
        /// </summary>
        public void SelectObject(FrameworkElement element)
        {
            Constants.RdlObjectType type = DetermineObjectSelectedType(element);

            if (element is GridControl)
            {
                // Sub report and table/list
                if (_selectedItem != null && _selectedItemStyle != null)
                {
                    // currently selected objects in the host
                    UnbindProperties(((IRdlReportItemControl) _selectedItem).RdlReportItem);
                    UnbindStyles(_selectedItemStyle);
                }

                _selectedItem = null;
                _selectedItemStyle = null;

                // When the same host is selected again, rebinding is skipped, so its properties
                // and styles are bound only once per selection of that host.
                if (_selectedItemContainer != element)
                {
                    _selectedItemContainer = element;
                    if (_selectedItemContainer != null)
                    {
                        // Change and bind
                        _selectedItemContainerStyle = ((IHasStyle) _selectedItemContainer).RdlStyle;
                        BindProperties(((IRdlReportItemControl) _selectedItemContainer).RdlReportItem);
                        BindStyles(_selectedItemContainerStyle);
                    }

                    BindPropertiesToControls(_selectedItemContainer as IRdlReportItemControl);
                    _ribbonControl.SelectedHostItemType = type;
                }
            }
            else
            {
                // A recognised item type binds the new item first and then drops the host
                // information. Selecting a textbox, for example, sets SelectedReportItemType to
                // TextBox and SelectedHostItemType to None.
                if (type != Constants.RdlObjectType.None)
                {
                    _ribbonControl.SelectedReportItemType = type;
                    _ribbonControl.SelectedHostItemType = Constants.RdlObjectType.None;

                    BindSelectedItem(element);
                    
                    // If not subtable or matrix unbind & clear host information
                    UnbindSelectedHost();
                }
                else
                {
                    UnbindSelectedHost();
                    UnbindSelectedItem();

                    _ribbonControl.SelectedReportItemType = Constants.RdlObjectType.None;
                    _ribbonControl.SelectedHostItemType = Constants.RdlObjectType.None;
                }
            }
        }

        /// <summary>
        /// Unlike SelectObject, this never touches the host slot or SelectedHostItemType. The
        /// previous item is always unbound before a new one is bound, and a null element leaves no
        /// item selected.
        /// </summary>
        public void SelectContainerObject(FrameworkElement element)
        {
            // Only used by the matrix and table controls
            // Can never select a host object since those are matrix and tables
            if (element == null)
            {
                UnbindSelectedItem();
                _ribbonControl.SelectedReportItemType = Constants.RdlObjectType.None;
            }
            else
            {
                UnbindSelectedItem();
                _ribbonControl.SelectedReportItemType = DetermineObjectSelectedType(element);
                BindSelectedItem(element);
            }
        }

        /// <summary>
        /// Only the ribbon's report-loaded flag is cleared; the selection-manager subscription made
        /// in LoadReport is left in place.
        /// </summary>
        public void UnloadReport()
        {
            _ribbonControl.ReportLoaded = false;
        }

        /// <summary>
        /// The active chart parts are sorted before they fill the element combo box, and only then
        /// is the current part set. The selected part must already be one of the combo's entries at
        /// that point.
        /// </summary>
        private void HandleChartActiveSubPartsChanged(object sender, ChartSubPartsChangedEventArgs e)
        {
            e.ActiveSubParts.Sort(true);
            _ribbonControl.UpdateChartElementSelectionComboBox(e.ActiveSubParts);
            _ribbonControl.CurrentSelectedChartSubPart = e.SelectedSubPart;
        }

        /// <summary>
        /// The ribbon is set up for the new part type first. The old style is then unbound before
        /// the field is replaced, so the previous sub-part stops receiving style edits. The new
        /// style is bound and pushed into the ribbon controls.
        /// </summary>
        private void HandleChartSelectedSubPartChanged(object sender, ChartSelectedSubPartChangedEventArgs e)
        {
            EnableSelectedChartElementRibbon(e.SelectedSubPart.SubPartType);
            UnbindStyles(_selectedItemStyle);
            _selectedItemStyle = e.SelectedSubPart.RdlStyle;
            BindStyles(_selectedItemStyle);
            BindStylesToControls(_selectedItemStyle);
            // When the selected item is not a chart, this passes null.
            SetChartTitleAlignment(_selectedItem as ChartControl);
        }

        /// <summary>
        /// Each call starts from the initial chart style layout with the outline button visible and
        /// textbox formatting disabled. Each case then only switches on what its part needs, so
        /// nothing carries over from the previously selected part.
        /// </summary>
        private void EnableSelectedChartElementRibbon(ChartSubPart.ChartSubPartType selectedChartElement)
        {
            _ribbonControl.ResetToInitialChartStyleRibbonLayout();
            _ribbonControl.NoOutlineButtonVisible = true;
            _ribbonControl.DisableTextboxFormatButtons();

            switch (selectedChartElement)
            {
                case ChartSubPart.ChartSubPartType.ChartTitle:
                    _ribbonControl.EnableChartTextEditingStyleRibbon(false);
                    _ribbonControl.IsFormatToElementButtonEnable = true;
                    break;
                // Only axes and data labels get the textbox number-format buttons. Axis titles
                // instead get the text-editing style ribbon with its flag set to true.
                case ChartSubPart.ChartSubPartType.XAxis:
                case ChartSubPart.ChartSubPartType.YAxis:
                case ChartSubPart.ChartSubPartType.DataLabel:
                    _ribbonControl.EnableTextboxFormatButtons();
                    _ribbonControl.EnableChartTextEditingStyleRibbon(false);
                    _ribbonControl.IsFormatToElementButtonEnable = true;
                    break;
                case ChartSubPart.ChartSubPartType.XAxisTitle:
                case ChartSubPart.ChartSubPartType.YAxisTitle:
                    _ribbonControl.EnableChartTextEditingStyleRibbon(true);
                    _ribbonControl.IsFormatToElementButtonEnable = true;
                    break;
                // The series ribbon depends on the chart type. For example, Line, or Scatter with
                // a Line or SmoothLine subtype, gets the line series ribbon and hides the No
                // Outline button. Scatter with any other subtype gets the general series ribbon.
                case ChartSubPart.ChartSubPartType.Series:
                    if (_ribbonControl.SelectedReportItemType == Constants.RdlObjectType.Chart)
                    {
                        ChartControl chart = (ChartControl)_selectedItem;
                        if (chart.RdlChart.Type == ChartType.Pie || chart.RdlChart.Type == ChartType.Doughnut)
                        {
                            _ribbonControl.EnableChartPieDoughnutSeriesStyleRibbon(); 
                        }
                        else if(chart.RdlChart.Type == ChartType.Line || 
                            (chart.RdlChart.Type == ChartType.Scatter && chart.RdlChart.Subtype == ChartSubtype.Line) ||
                             (chart.RdlChart.Type == ChartType.Scatter && chart.RdlChart.Subtype == ChartSubtype.SmoothLine))
                        {
                            _ribbonControl.EnableChartLineTypeSeriesStyleRibbon();
                            _ribbonControl.NoOutlineButtonVisible = false;
                        }
                        else
                        {
                            _ribbonControl.EnableChartSeriesStyleRibbon();
                        }
                    }
                    _ribbonControl.IsFormatToElementButtonEnable = true;
                    break;
                // Gridlines and the plot area, like any part type not listed, leave Format To
                // Element disabled. Titles, axes, data labels, series and the legend enable it.
                case ChartSubPart.ChartSubPartType.XAxisMajorGridLines:
                case ChartSubPart.ChartSubPartType.XAxisMinorGridLines:
                case ChartSubPart.ChartSubPartType.YAxisMajorGridLines:
                case ChartSubPart.ChartSubPartType.YAxisMinorGridLines:
                    _ribbonControl.EnableChartGridLineStyleRibbon();
                    _ribbonControl.IsFormatToElementButtonEnable = false;
                    break;
                case ChartSubPart.ChartSubPartType.Legend:
                    _ribbonControl.EnableChartLegendStyleRibbon();
                    _ribbonControl.IsFormatToElementButtonEnable = true;
                    break;
                case ChartSubPart.ChartSubPartType.PlotArea:
                    _ribbonControl.EnableChartPlotAreaStyleRibbon();
                    _ribbonControl.IsFormatToElementButtonEnable = false;
                    break;

                default:
                    _ribbonControl.IsFormatToElementButtonEnable = false;
                    break;
            }
        }

        /// <summary>
        /// Opens the chart type dialog, seeded with the chart's current type and subtype. The
        /// dialog receives this presenter, and after OK the chosen type is read back from
        /// _selectedChartType.
        /// </summary>
        public void LaunchChangeChartTypeDialog()
        {
            if (_ribbonControl.SelectedReportItemType == Constants.RdlObjectType.Chart)
            {
                ChartControl chart = (ChartControl)_selectedItem;

                _selectedChartType = new ChartTypeElement(chart.RdlChart.Type, chart.RdlChart.Subtype);
                string dialogWindowName = CommonResources.GetString("UIControl.RibbonControlPresenter.ChangeChartTypeDialog.Title");
                ChartTypePropDialog typePropertyDialog = new ChartTypePropDialog(this, dialogWindowName);
                _engine.AssociateDialogToParentWindow(typePropertyDialog);
                if (typePropertyDialog.ShowDialog() == true)
                {
                    // Worked out before the type change runs, because afterwards the chart already
                    // reports the new type and the comparison would be new against new. For
                    // example, moving to a type whose DataValueNumber is 3 from one whose value is
                    // 1 gives 3 > 1, so the user is offered the data dialog.
                    bool requireChangeData = RDL.Chart.DataValueNumber(_selectedChartType.Type, _selectedChartType.Subtype) > RDL.Chart.DataValueNumber(chart.RdlChart.Type, chart.RdlChart.Subtype);

                    ChartTypeChangeCommand command = new ChartTypeChangeCommand(chart.RdlChart);
                    command.NewChartType = _selectedChartType.Type;
                    command.NewChartSubtype = _selectedChartType.Subtype;
                    // The command runs through the chart's own command manager, not the
                    // presenter's GetCommandManager.
                    chart.GetCommandManager().DoCommand(command);

                    // The layout ribbon goes back to its initial state, and the pie and doughnut
                    // layout is added only for those chart types.
                    _ribbonControl.ResetToInitialChartLayoutRibbonLayout();
                    if (chart.RdlChart.Type == ChartType.Pie ||
                        chart.RdlChart.Type == ChartType.Doughnut)
                    {
                        _ribbonControl.EnablePieDoughnutChartLayoutRibbon();
                    }

                    if (requireChangeData &&
                        MessageBoxResult.Yes ==
                        MessageBoxTools.ShowYesNoMessage(
                            CommonResources.GetString("Designer.Chart.RequireMoreDataMessage")))
                    {
                        LaunchChangeDataSourceDialog();
                    }
                }
            }
        }

        /// <summary>
        /// The data dialog runs its own commands while it is open. After OK, they are handed to the
        /// chart's command manager through DoCommandNonExecute instead of being run again. A
        /// cancelled dialog, or one with no commands, records nothing.
        /// </summary>
        public void LaunchChangeDataSourceDialog()
        {
            if (_ribbonControl.SelectedReportItemType == Constants.RdlObjectType.Chart)
            {
                ChartControl chart = (ChartControl)_selectedItem;
                ChartChangeDataDialog dataDialog = new ChartChangeDataDialog(chart, _engine.DocumentControlPresenter.ReportControl);
                _engine.AssociateDialogToParentWindow(dataDialog);
                if (dataDialog.ShowDialog() == true && dataDialog.ExecutedCommand.Count > 0)
                {
                    chart.GetCommandManager().DoCommandNonExecute(dataDialog.ExecutedCommand);
                }
            }
        }

        /// <summary>
        /// The entry is added to the ribbon by name and display name before the data source is
        /// bound. RemoveDataSourceFromRibbon undoes these steps in reverse order.
        /// </summary>
        public void AddDataSourceToRibbon(DataSource dataSource)
        {
            _ribbonControl.AddDataSourceToRibbon(dataSource.Name, dataSource.DisplayName);
            BindDataSource(dataSource);
        }

        /// <summary>
        /// Only the ribbon list is cleared; no data source is unbound here.
        /// </summary>
        public void ClearDataSourceFromRibbon()
        {
            _ribbonControl.ClearDataSourceFromRibbon();
        }

        /// <summary>
        /// Unbinds first, then removes the ribbon entry by name, reversing the order used by
        /// AddDataSourceToRibbon.
        /// </summary>
        public void RemoveDataSourceFromRibbon(DataSource dataSource)
        {
            UnbindDataSource(dataSource);
            _ribbonControl.RemoveDataSourceFromRibbon(dataSource.Name);
        }

        /// <summary>
        /// The data set is listed on the ribbon by name and display name and then bound, the same
        /// pattern as the data source methods.
        /// </summary>
        public void AddDataSetToRibbon(DataSet dataSet)
        {
            _ribbonControl.AddDataSetToRibbon(dataSet.Name, dataSet.DisplayName);
            BindDataSet(dataSet);
        }

        public void ClearDataSetFromRibbon()
        {
            _ribbonControl.ClearDataSetFromRibbon();
        }

        /// <summary>
        /// The data set is unbound before its ribbon entry is removed by name.
        /// </summary>
        public void RemoveDataSetFromRibbon(DataSet dataSet)
        {
            UnbindDataSet(dataSet);
            _ribbonControl.RemoveDataSetFromRibbon(dataSet.Name);
        }

        /// <summary>
        /// The add-in's name and control chunks are passed straight to the ribbon control.
        /// </summary>
        public void InitializeAddInRibbonBar(string addInName, UserControl[] addInChunks)
        {
            _ribbonControl.InitializeAddInRibbonBar(addInName, addInChunks);
        }

        public void RemoveAddInRibbonBar()
        {
            _ribbonControl.RemoveAddInRibbonBar();
        }

        /// <summary>
        /// Maps a control to its report item type by the simple name of its class. A null element
        /// gives None, and so does any class name not listed, including a subclass with a different
        /// name.
        /// </summary>
        private Constants.RdlObjectType DetermineObjectSelectedType(FrameworkElement element)
        {
            Constants.RdlObjectType returnType = Constants.RdlObjectType.None;

            if (element != null)
            {
                // Type.GetType is called with throwOnError set to true, so the element's ToString
                // must produce a type name that resolves, or an exception is thrown instead of
                // None being returned.
                Type type = Type.GetType(element.ToString(), true);
                // For "TorriRa.UI.ReportControls.ChartControl" the name becomes "ChartControl".
                // With no '.', LastIndexOf gives -1 and the whole trimmed name is kept.
                string name = type.FullName.Trim().Substring(type.FullName.Trim().LastIndexOf('.') + 1);

                // Only the simple name is matched, so the namespace plays no part in the result.
                switch (name)
                {
                    case "ChartControl":
                        returnType = Constants.RdlObjectType.Chart;
                        break;
                    case "ImageControl":
                        returnType = Constants.RdlObjectType.Image;
                        break;
                    case "LineControl":
                        returnType = Constants.RdlObjectType.Line;
                        break;
                    case "ListControl":
                        returnType = Constants.RdlObjectType.List;
                        break;
                    case "MatrixControl":
                        returnType = Constants.RdlObjectType.Matrix;
                        break;
                    case "RectangleControl":
                        returnType = Constants.RdlObjectType.Rectangle;
                        break;
                    case "SubreportControl":
                        returnType = Constants.RdlObjectType.Subreport;
                        break;
                    case "TableControl":
                        returnType = Constants.RdlObjectType.Table;
                        break;
                    case "TextboxControl":
                        returnType = Constants.RdlObjectType.TextBox;
                        break;
                    default:
                        returnType = Constants.RdlObjectType.None;
                        break;
                }
            }

            return returnType;
        }

        #endregion
    }
}
