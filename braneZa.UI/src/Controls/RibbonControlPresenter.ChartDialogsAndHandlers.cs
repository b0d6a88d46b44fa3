/*
 * Opens property dialogs for chart sub-parts from the ribbon and keeps ribbon state in step with
 * the report model through property-change events. LaunchChartPropertyChangeDialog sends the
 * selected sub-part to a title, axis, series, legend or data-label dialog. Before the legend or a
 * data-label dialog opens, the element is first made visible through the report's command manager.
 * The Bind/Unbind pairs attach and detach notifyItem_PropertyChanged on report items, styles, data
 * sources and data sets. UnbindSelectedItem and UnbindSelectedHost release whatever is tied to the
 * current selection. The header/footer handlers copy PageHeader and PageFooter height and print
 * flags into the ribbon.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using TorriRa.BusinessLayer;
using TorriRa.BusinessLayer.Report;
using TorriRa.Common;
using TorriRa.Logging;
using TorriRa.RDL;
using static TorriRa.Sdk.Constants;
using TorriRa.UI.Pages.ChartAxisPropertiesPages;
using TorriRa.UI.Pages.ChartDataLabelPropertiesPages;
using TorriRa.UI.Pages.ChartLegendPropertiesPages;
using TorriRa.UI.Pages.ChartSeriesPropertiesPages;
using TorriRa.UI.ReportControls;
using TorriRa.UI.ReportPropertyDialogs;
using TorriRa.UI.Templates;
using TorriRa.Sdk.Commands;

namespace TorriRa.UI.Controls
{
    public partial class RibbonControlPresenter : ICommandPerformer
    {
        /// <summary>
        /// One logger, held in a static field, is shared by every instance of the presenter; it is
        /// used for the debug messages written by BindStyles and UnbindStyles.
        /// </summary>
        internal static readonly ILogger LOGGER = BusinessLayer.SDK.GetLogger(typeof(RibbonControlPresenter));

        /// <summary>
        /// Does nothing unless the ribbon reports a chart as the selected item, so _selectedItem is
        /// expected to be a ChartControl whenever this runs.
        /// </summary>
        private void LaunchChartPropertyChangeDialog(ChartSubPart.ChartSubPartType subPartType)
        {
            if (_ribbonControl.SelectedReportItemType == RdlObjectType.Chart)
            {
                var _chartControl = _selectedItem as ChartControl;
                // Starts empty for each call; the series and legend branches each add one page and
                // size their dialog from pages[0].
                var pages = new List<Page>();
                switch (subPartType)
                {
                    // Chart area, plot area and gridline sub-parts open no dialog in this method.
                    case ChartSubPart.ChartSubPartType.ChartArea:
                    case ChartSubPart.ChartSubPartType.PlotArea:
                    case ChartSubPart.ChartSubPartType.XAxisMajorGridLines:
                    case ChartSubPart.ChartSubPartType.XAxisMinorGridLines:
                    case ChartSubPart.ChartSubPartType.YAxisMajorGridLines:
                    case ChartSubPart.ChartSubPartType.YAxisMinorGridLines:
                        break;
                    case ChartSubPart.ChartSubPartType.ChartTitle:
                    case ChartSubPart.ChartSubPartType.XAxisTitle:
                    case ChartSubPart.ChartSubPartType.YAxisTitle:
                        LaunchChartTitleChangeDialog(_engine,
                            _engine.DocumentControlPresenter.ReportControl, _chartControl, subPartType);
                        break;
                    case ChartSubPart.ChartSubPartType.XAxis:
                    case ChartSubPart.ChartSubPartType.YAxis:
                        LaunchChartAxisPropertyDialog(_engine,
                            _engine.DocumentControlPresenter.ReportControl, _chartControl, subPartType);
                        break;
                    // Opens only if the selected sub-part really is a ChartSeriesSubPart; any
                    // other selection falls through without a dialog.
                    case ChartSubPart.ChartSubPartType.Series:
                        var chartSeriesSubPart = _chartControl.SelectedSubPart as ChartSeriesSubPart;
                        if (chartSeriesSubPart == null)
                        {
                            break;
                        }
                        // Receives the command manager so that edits on the page can go through
                        // the report's command manager.
                        var chartSeriesPage = new SeriesOptionsPage(GetCommandManager(), chartSeriesSubPart.ChartSeries);
                        pages.Add(chartSeriesPage);
                        var chartSeriesDialog = new ChartPropertyDialogBase(
                            CommonResources.GetString("Designer.Chart.PropertyDialog.SeriesTitle"),
                            pages, chartSeriesPage);
                        // The dialog's page container takes its height and width from the single
                        // page it hosts.
                        chartSeriesDialog.PageContainerHeight = pages[0].Height;
                        chartSeriesDialog.PageContainerWidth = pages[0].Width;
                        chartSeriesPage.ParentWindow = chartSeriesDialog;
                        _engine.AssociateDialogToParentWindow(chartSeriesDialog);
                        chartSeriesDialog.ShowDialog();
                        break;
                    case ChartSubPart.ChartSubPartType.Legend:
                        // A hidden legend is made visible through a LegendVisibleChangeCommand
                        // before the dialog opens, so the options being edited can be seen on the
                        // chart.
                        if (!_chartControl.RdlChart.Legend.Visible)
                        {
                            var legendVisibilityCommand = new LegendVisibleChangeCommand
                                (_chartControl.RdlChart.Legend);
                            legendVisibilityCommand.NewVisible = true;
                            GetCommandManager().DoCommand(legendVisibilityCommand);
                        }
                        pages.Add(new LegendOptionsPage(GetCommandManager(),
                            _chartControl.RdlChart.Legend));
                        var chartLegendDialog = new ChartPropertyDialogBase(
                            CommonResources.GetString("Designer.Chart.PropertyDialog.LegendTitle")
                            , pages, pages[0]);
                        chartLegendDialog.PageContainerHeight = pages[0].Height;
                        chartLegendDialog.PageContainerWidth = pages[0].Width;
                        _engine.AssociateDialogToParentWindow(chartLegendDialog);
                        chartLegendDialog.ShowDialog();
                        break;
                    case ChartSubPart.ChartSubPartType.DataLabel:
                        LaunchDataLabelPropertyDialog(_engine, 
                            _engine.DocumentControlPresenter.ReportControl, _chartControl );
                        break;
                }
            }
        }

        /// <summary>
        /// Resolves which Axis object the X or Y sub-part stands for and opens AxisOptionsPage for
        /// it in a modal dialog. If the sub-part is neither XAxis nor YAxis, axis stays null and no
        /// dialog opens.
        /// </summary>
        private void LaunchChartAxisPropertyDialog(UIEngine engine, ReportControls.ReportControl reportControl,
            ChartControl chartControl, ChartSubPart.ChartSubPartType subPartType)
        {
            Axis axis = null;
            bool isMajorAxis = false;
            bool isCategoryAxis = false;
            if (subPartType == ChartSubPart.ChartSubPartType.XAxis)
            {
                // Bar charts swap the mapping: the X sub-part edits the value axis and the Y
                // sub-part edits the category axis. Other chart types use X for the category axis
                // and Y for the value axis. For example, a Bar chart's XAxis gives isCategoryAxis
                // false, while a column-style chart's XAxis gives true.
                if (chartControl.RdlChart.Type == ChartType.Bar)
                {
                    axis = chartControl.RdlChart.ValueAxis.Axis;
                }
                else
                {
                    axis = chartControl.RdlChart.CategoryAxis.Axis;
                    isCategoryAxis = true;
                }
                // isMajorAxis depends only on the sub-part, true for X and false for Y, whatever
                // the chart type.
                isMajorAxis = true;
            }
            else if (subPartType == ChartSubPart.ChartSubPartType.YAxis)
            {
                if (chartControl.RdlChart.Type == ChartType.Bar)
                {
                    axis = chartControl.RdlChart.CategoryAxis.Axis;
                    isCategoryAxis = true;
                }
                else
                {
                    axis = chartControl.RdlChart.ValueAxis.Axis;
                }
                isMajorAxis = false;
            }
            if (axis != null)
            {
                var pages = new List<Page>();
                var axisOptionsPage = new AxisOptionsPage(reportControl,
                    chartControl.RdlChart, axis, isMajorAxis, isCategoryAxis);
                pages.Add(axisOptionsPage);
                var dialog = new ChartPropertyDialogBase(CommonResources.GetString("Designer.Chart.PropertyDialog.AxisTitle"),
                    pages, pages[0]);
                axisOptionsPage.ParentWindow = dialog;
                dialog.PageContainerHeight = pages[0].Height;
                dialog.PageContainerWidth = pages[0].Width;
                engine.AssociateDialogToParentWindow(dialog);
                dialog.ShowDialog();
            }
        }

        /// <summary>
        /// Chooses the Title object to edit, using the same Bar-chart axis swap as
        /// LaunchChartAxisPropertyDialog. It then opens TitleChangeDialog modally. Any other
        /// sub-part type leaves title null and opens nothing.
        /// </summary>
        private void LaunchChartTitleChangeDialog(UIEngine engine, ReportControls.ReportControl reportControl,
            ChartControl chartControl, ChartSubPart.ChartSubPartType subPartType)
        {
            Title title = null;
            if (subPartType == ChartSubPart.ChartSubPartType.ChartTitle)
            {
                title = chartControl.RdlChart.Title;
            }
            else if (subPartType == ChartSubPart.ChartSubPartType.XAxisTitle)
            {
                if (chartControl.RdlChart.Type == ChartType.Bar)
                {
                    title = chartControl.RdlChart.ValueAxis.Axis.Title;
                }
                else
                {
                    title = chartControl.RdlChart.CategoryAxis.Axis.Title;
                }
            }
            else if (subPartType == ChartSubPart.ChartSubPartType.YAxisTitle)
            {
                if (chartControl.RdlChart.Type == ChartType.Bar)
                {
                    title = chartControl.RdlChart.CategoryAxis.Axis.Title;
                }
                else
                {
                    title = chartControl.RdlChart.ValueAxis.Axis.Title;
                }
            }
            if (title != null)
            {
                var titleChangeDialog = new TitleChangeDialog(title, chartControl.RdlChart, reportControl);
                engine.AssociateDialogToParentWindow(titleChangeDialog);
                titleChangeDialog.ShowDialog();
            }
        }

        /// <summary>
        /// Builds one DataLabelOptionsPage and shows it in a modal dialog. Which series the page
        /// covers depends on the chart type and the selected sub-part: all series for Scatter and
        /// Bubble charts, the selected series, the series that owns the selected label, or else the
        /// first series.
        /// </summary>
        private void LaunchDataLabelPropertyDialog(UIEngine engine, ReportControls.ReportControl reportControl,
            ChartControl chartControl)
        {
            var pages = new List<Page>();
            DataLabelOptionsPage dataLabelPage;
            // Scatter and Bubble charts edit labels for all series at once. Every series must have
            // at least one data point, because the visibility check reads DataPoints[0].
            if (chartControl.RdlChart.Type == ChartType.Scatter ||
                chartControl.RdlChart.Type == ChartType.Bubble)
            {
                // Change commands for every series whose first data-point label is hidden are
                // gathered into one CompositeCommand. The command is run only if at least one
                // label needed a change.
                var compCommand = new CompositeCommand(chartControl.RdlChart.ChartData.Count);
                foreach (var series in chartControl.RdlChart.ChartData)
                {
                    if (!series.DataPoints[0].DataLabel.Visible)
                    {
                        var command = new DataLabelVisibilityChangeCommand(
                            series.DataPoints[0].DataLabel, true);
                        compCommand.Add(command);
                    }
                }
                if (compCommand.Count > 0)
                {
                    // IsInUpdate is raised while the composite runs and cleared before
                    // RefreshChartEngine is called explicitly, so the chart is refreshed once
                    // after all label changes.
                    chartControl.IsInUpdate = true;
                    GetCommandManager().DoCommand(compCommand);
                    chartControl.IsInUpdate = false;
                    chartControl.RefreshChartEngine();
                }
                dataLabelPage = new DataLabelOptionsPage(reportControl, chartControl, chartControl.RdlChart.ChartData);
            }
            else if (chartControl.SelectedSubPart.SubPartType == ChartSubPart.ChartSubPartType.Series)
            {
                var selectedSeriesSubPart = chartControl.SelectedSubPart as ChartSeriesSubPart;
                var dataLabel = ChartSeriesSubPart.GetDataLabel(selectedSeriesSubPart);
                if (!dataLabel.Visible)
                {
                    var command = new DataLabelVisibilityChangeCommand(dataLabel, true);
                    GetCommandManager().DoCommand(command);
                }
                dataLabelPage = new DataLabelOptionsPage(reportControl, chartControl,
                    selectedSeriesSubPart.ChartSeries);
            }
            else if (chartControl.SelectedSubPart.SubPartType == ChartSubPart.ChartSubPartType.DataLabel)
            {
                var subPart = chartControl.SelectedSubPart as ChartSeriesDataLabelSubPart;
                dataLabelPage = new DataLabelOptionsPage(reportControl, chartControl, subPart.ChartSeries);
            }
            else
            {
                // Fallback for any other selection: uses the first series and its first data
                // point, so the chart needs at least one series with one data point.
                var dataLabel = chartControl.RdlChart.ChartData[0].DataPoints[0].DataLabel;
                if (!dataLabel.Visible)
                {
                    var command = new DataLabelVisibilityChangeCommand(dataLabel, true);
                    GetCommandManager().DoCommand(command);
                }
                dataLabelPage = new DataLabelOptionsPage(reportControl, chartControl, chartControl.RdlChart.ChartData[0]);
            }
            pages.Add(dataLabelPage);
            {
                var dialog = new ChartPropertyDialogBase(CommonResources.GetString("Designer.Chart.PropertyDialog.SeriesDataLabelTitle"),
                    pages, pages[0]);
                dataLabelPage.ParentWindow = dialog;
                dialog.PageContainerHeight = pages[0].Height;
                dialog.PageContainerWidth = pages[0].Width;
                engine.AssociateDialogToParentWindow(dialog);
                dialog.ShowDialog();
            }
        }

        /// <summary>
        /// Subscribes the shared notifyItem_PropertyChanged handler. Under C# event rules, binding
        /// the same object twice makes the handler run twice, and each Unbind removes one
        /// subscription, so calls must stay paired.
        /// </summary>
        private void BindProperties(ReportItem reportItem)
        {
            if (reportItem != null)
            {
                reportItem.PropertyChanged += notifyItem_PropertyChanged;
            }
        }

        /// <summary>
        /// Unlike BindProperties and BindStyles there is no null check here, so the caller must
        /// pass a non-null dataSource; the same holds for BindDataSet and the matching Unbind
        /// methods.
        /// </summary>
        private void BindDataSource(DataSource dataSource)
        {
            dataSource.PropertyChanged += notifyItem_PropertyChanged;
        }

        private void BindDataSet(DataSet dataSet)
        {
            dataSet.PropertyChanged += notifyItem_PropertyChanged;
        }

        private void BindStyles(TorriRa.RDL.Style style)
        {
            if (style != null)
            {
                style.PropertyChanged += notifyItem_PropertyChanged;
                // The message string is built only when debug logging is on; when it is,
                // style.ParentElement must be non-null.
                if (LOGGER.IsDebugEnabled)
                {
                    LOGGER.Debug(style.ParentElement.ToString() + "'s Style is subscribed to property changed event.");
                }
            }
        }

        private void UnbindProperties(ReportItem reportItem)
        {
            if (reportItem != null)
            {
                reportItem.PropertyChanged -= notifyItem_PropertyChanged;
            }
        }

        private void UnbindDataSource(DataSource dataSource)
        {
            dataSource.PropertyChanged -= notifyItem_PropertyChanged;
        }

        private void UnbindDataSet(DataSet dataSet)
        {
            dataSet.PropertyChanged -= notifyItem_PropertyChanged;
        }

        private void UnbindStyles(TorriRa.RDL.Style style)
        {
            if (style != null)
            {
                style.PropertyChanged -= notifyItem_PropertyChanged;
                if (LOGGER.IsDebugEnabled)
                {
                    LOGGER.Debug(style.ParentElement.ToString() + "'s Style is unsubscribed to property changed event.");
                }
            }
        }

        /// <summary>
        /// Detaches the handlers tied to the selected chart or textbox, plus the property and style
        /// subscriptions. Detaching happens only when both _selectedItem and _selectedItemStyle are
        /// set. The two fields are cleared in every case.
        /// </summary>
        private void UnbindSelectedItem()
        {
            if (_selectedItem != null && _selectedItemStyle != null)
            {
                if (_selectedItem is ChartControl)
                {
                    // Removes the three chart event handlers, makes the no-outline button visible
                    // again and disables the textbox formatting buttons.
                    ChartControl chartControl = (ChartControl)_selectedItem;
                    chartControl.ActiveSubPartsChanged -= HandleChartActiveSubPartsChanged;
                    chartControl.SelectedSubPartChanged -= HandleChartSelectedSubPartChanged;
                    chartControl.ChartTypeChanged -= HandleChartTypeChanged;
                    _ribbonControl.NoOutlineButtonVisible = true;
                    _ribbonControl.DisableTextboxFormatButtons();
                }
                else if (_selectedItem is TextboxControl)
                {
                    TextboxControl textboxControl = (_selectedItem as TextboxControl);
                    textboxControl.RdlTextBox.PropertyChanged -= RdlTextBox_PropertyChanged;
                    _ribbonControl.DisableTextboxFormatButtons();
                }
                // Assumes every selected item implements IRdlReportItemControl; the result of the
                // as cast is dereferenced directly.
                UnbindProperties((_selectedItem as IRdlReportItemControl).RdlReportItem);
                UnbindStyles(_selectedItemStyle);
            }
            _selectedItem = null;
            _selectedItemStyle = null;
        }

        /// <summary>
        /// Unlike UnbindSelectedItem, the container fields are cleared only when both are set. The
        /// ribbon's host type is reset to Body in that case only.
        /// </summary>
        private void UnbindSelectedHost()
        {
            if (_selectedItemContainer != null && _selectedItemContainerStyle != null)
            {
                UnbindProperties((_selectedItemContainer as IRdlReportItemControl).RdlReportItem);
                UnbindStyles(_selectedItemContainerStyle);
                _selectedItemContainer = null;
                _selectedItemContainerStyle = null;
                _ribbonControl.SelectedHostItemType = RdlObjectType.Body;
            }
        }

        /// <summary>
        /// Runs only once a report is loaded. It refreshes the ribbon for a header or footer that
        /// exists and leaves the ribbon's header or footer items unchanged when one is absent.
        /// </summary>
        private void InitializeHeaderFooterItems()
        {
            if (_engine.DocumentControlPresenter.IsReportLoaded)
            {
                if (_engine.DocumentControlPresenter.ReportControl.RDLReport.PageHeader != null)
                {
                    UpdateHeaderRegionItems(_engine.DocumentControlPresenter.ReportControl.RDLReport.PageHeader);
                }
                if (_engine.DocumentControlPresenter.ReportControl.RDLReport.PageFooter != null)
                {
                    UpdateFooterRegionItems(_engine.DocumentControlPresenter.ReportControl.RDLReport.PageFooter);
                }
            }
        }

        /// <summary>
        /// Enables the header controls and copies both print flags and the height, in inches, into
        /// the ribbon.
        /// </summary>
        private void UpdateHeaderRegionItems(PageHeader header)
        {
            _ribbonControl.ReportHeaderEnabled = true;
            PrintHeaderFirstPageChecked = header.PrintOnFirstPage;
            PrintHeaderLastPageChecked = header.PrintOnLastPage;
            _ribbonControl.HeaderHeight = header.Height.Inches;
        }

        private void UpdateFooterRegionItems(PageFooter footer)
        {
            _ribbonControl.ReportFooterEnabled = true;
            PrintFooterFirstPageChecked = footer.PrintOnFirstPage;
            PrintFooterLastPageChecked = footer.PrintOnLastPage;
            _ribbonControl.FooterHeight = footer.Height.Inches;
        }

        /// <summary>
        /// The header/footer tab is shown only when the click came from a PageHeaderFooterControl;
        /// a click in any other region hides it.
        /// </summary>
        void UIEngine_ReportRegionClicked(object sender, System.Windows.Input.MouseEventArgs e)
        {
            if (sender is PageHeaderFooterControl)
            {
                _ribbonControl.HeaderFooterTabVisible = true;
            }
            else
            {
                _ribbonControl.HeaderFooterTabVisible = false;
            }
        }

        /// <summary>
        /// Reacts to a Report adding or removing its PageHeader or PageFooter. Removing either one
        /// hides the whole header/footer tab and disables only the matching header or footer
        /// controls.
        /// </summary>
        void UIEngine_PageHeaderFooterChanged(object sender, PropertyChangedEventArgs e)
        {
            Report report = sender as Report;
            if (report != null)
            {
                if (e.PropertyName.Equals("PageHeader"))
                {
                    if (report.PageHeader != null)
                    {
                        UpdateHeaderRegionItems(report.PageHeader);
                    }
                    else
                    {
                        _ribbonControl.HeaderFooterTabVisible = false;
                        _ribbonControl.ReportHeaderEnabled = false;
                    }
                }
                else if (e.PropertyName.Equals("PageFooter"))
                {
                    if (report.PageFooter != null)
                    {
                        UpdateFooterRegionItems(report.PageFooter);
                    }
                    else
                    {
                        _ribbonControl.HeaderFooterTabVisible = false;
                        _ribbonControl.ReportFooterEnabled = false;
                    }
                }
            }
        }

        /// <summary>
        /// Mirrors single property changes on a PageHeader or PageFooter into the ribbon. Property
        /// names other than Height, PrintOnFirstPage and PrintOnLastPage are ignored.
        /// </summary>
        void UIEngine_PropertyOnPageHeaderFooterChanged(object sender, PropertyChangedEventArgs e)
        {
            if (sender is PageHeader)
            {
                if (e.PropertyName.Equals("Height"))
                {
                    // The ribbon height is written only when it differs. A header at 0.5 inches
                    // while the ribbon already shows 0.5 causes no write.
                    if (((PageHeader)sender).Height.Inches != _ribbonControl.HeaderHeight)
                    {
                        _ribbonControl.HeaderHeight = ((PageHeader)sender).Height.Inches;
                    }
                }
                else if (e.PropertyName.Equals("PrintOnFirstPage"))
                {
                    PrintHeaderFirstPageChecked = ((PageHeader)sender).PrintOnFirstPage;
                }
                else if (e.PropertyName.Equals("PrintOnLastPage"))
                {
                    PrintHeaderLastPageChecked = ((PageHeader)sender).PrintOnLastPage;
                }
            }
            else if (sender is PageFooter)
            {
                if (e.PropertyName.Equals("Height"))
                {
                    if (((PageFooter)sender).Height.Inches != _ribbonControl.FooterHeight)
                    {
                        _ribbonControl.FooterHeight = ((PageFooter)sender).Height.Inches;
                    }
                }
                else if (e.PropertyName.Equals("PrintOnFirstPage"))
                {
                    PrintFooterFirstPageChecked = ((PageFooter)sender).PrintOnFirstPage;
                }
                else if (e.PropertyName.Equals("PrintOnLastPage"))
                {
                    PrintFooterLastPageChecked = ((PageFooter)sender).PrintOnLastPage;
                }
            }
        }

        /// <summary>
        /// Returns the command manager of the current report control, so a report control must be
        /// present when any chart dialog path runs a command.
        /// </summary>
        public BusinessLayer.ICommandManager GetCommandManager()
        {
            return _engine.DocumentControlPresenter.ReportControl.GetCommandManager();
        }
    }
}
