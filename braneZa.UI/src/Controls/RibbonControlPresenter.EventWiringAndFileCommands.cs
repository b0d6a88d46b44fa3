/*
 * Maps ribbon button events to presenter actions and runs the application's file and dialog
 * commands. Each Init method subscribes handlers to events on the _ribbonControl view, or on the
 * _engine in one case. Most handlers are lambdas that ignore the sender, pass a fixed argument for
 * their button, and sometimes pass the event args cast to a specific args type. The file commands
 * forward to _engine. Some of them show a message when a RepositoryException or RDLException
 * occurs, and log and rethrow other exceptions. Handlers are added with +=, so running any Init
 * method twice would register each handler twice and run its action twice per click.
 */
using System;

using TorriRa.UI.ReportPropertyDialogs;

using TorriRa.BusinessLayer;
using TorriRa.BusinessLayer.Report;
using TorriRa.Sdk;
using static TorriRa.Sdk.Constants;
using TorriRa.Logging;
using TorriRa.RDL;
using TorriRa.Repository;
using TorriRa.Common;


namespace TorriRa.UI.Controls
{
    /// <summary>
    /// The RibbonControl is a bigger and more modern version of the Toolbar.
    /// The RibbonControlPresenter works with the IRibbonControl (a given view) to perform the proper actions based on clicking
    /// a button on the RibbonControl.
    /// </summary>
    public partial class RibbonControlPresenter : ICommandPerformer
    {
        #region Event Handler Initialization

        #region QuickStyleRibbonBar Events
        /// <summary>
        /// Each border-style button passes one BorderType value to BorderStyle. Each outline-weight
        /// button passes its width from 1 to 5 as a plain integer to BorderWidth, so weight 3 calls
        /// BorderWidth(3). Every gradient button passes one BackgroundGradientType to GradientType.
        /// </summary>
        private void InitQuickStyleRibbonBarEvents()
        {
            _ribbonControl.NoneBorderClick += (sender, e) => BorderStyle(BorderType.None);
            _ribbonControl.DashedBorderClick += (sender, e) => BorderStyle(BorderType.Dashed);
            _ribbonControl.DottedBorderClick += (sender, e) => BorderStyle(BorderType.Dotted);
            _ribbonControl.DoubleBorderClick += (sender, e) => BorderStyle(BorderType.Double);
            _ribbonControl.GrooveBorderClick += (sender, e) => BorderStyle(BorderType.Groove);
            _ribbonControl.InsetBorderClick += (sender, e) => BorderStyle(BorderType.Inset);
            _ribbonControl.OutsetBorderClick += (sender, e) => BorderStyle(BorderType.Outset);
            _ribbonControl.RidgeBorderClick += (sender, e) => BorderStyle(BorderType.Ridge);
            _ribbonControl.SolidBorderClick += (sender, e) => BorderStyle(BorderType.Solid);
            _ribbonControl.WindowInsetBorderClick += (sender, e) => BorderStyle(BorderType.WindowInset);

            _ribbonControl.OutlineWeight1Click += (sender, e) => BorderWidth(1);
            _ribbonControl.OutlineWeight2Click += (sender, e) => BorderWidth(2);
            _ribbonControl.OutlineWeight3Click += (sender, e) => BorderWidth(3);
            _ribbonControl.OutlineWeight4Click += (sender, e) => BorderWidth(4);
            _ribbonControl.OutlineWeight5Click += (sender, e) => BorderWidth(5);

            _ribbonControl.NoneGradientClick += (sender, e) => GradientType(BackgroundGradientType.None);
            _ribbonControl.LeftRightGradientClick += (sender, e) => GradientType(BackgroundGradientType.LeftRight);
            _ribbonControl.TopBottomGradientClick += (sender, e) => GradientType(BackgroundGradientType.TopBottom);

            _ribbonControl.DiagonalLeftGradientClick += (sender, e) => GradientType(BackgroundGradientType.DiagonalLeft);
            _ribbonControl.DiagonalRightGradientClick += (sender, e) => GradientType(BackgroundGradientType.DiagonalRight);
            _ribbonControl.HorizontalCenterGradientClick += (sender, e) => GradientType(BackgroundGradientType.HorizontalCenter);
            _ribbonControl.VerticalCenterGradientClick += (sender, e) => GradientType(BackgroundGradientType.VerticalCenter);

            // Only the fill colour handler forwards the event args. The `as` cast gives null when
            // the args are not a ReportItemTypeEventArgs, so FillColorChange then receives null.
            // The gradient and outline colour handlers pass nothing from the event.
            _ribbonControl.FillColorClick += (sender, e) => FillColorChange(e as ReportItemTypeEventArgs);
            _ribbonControl.GradientColorClick += (sender, e) => GradientColorChange();
            _ribbonControl.OutlineColorClick += (sender, e) => OutlineColorChange();
        }
        #endregion QuickStyleRibbonBar Events

        #region TBPropertiesRibbonBar Events
        private void InitTBPropertiesRibbonBarEvents()
        {
            // The attribute, auto and element buttons share DataElementStyle and differ only in
            // the lowercase string literal they pass. CanGrow and CanShrink each have their own
            // method and take no argument.
            _ribbonControl.TBAttributeClick += (sender, e) => DataElementStyle("attribute");
            _ribbonControl.TBAutoClick += (sender, e) => DataElementStyle("auto");
            _ribbonControl.TBCanGrowClick += (sender, e) => TBCanGrowProp();
            _ribbonControl.TBCanShrinkClick += (sender, e) => TBCanShrinkProp();
            _ribbonControl.TBElementClick += (sender, e) => DataElementStyle("element");
        }
        #endregion TBPropertiesRibbonBar Events

        #region TableStyleRibbonBar Events
        private void InitTableStyleRibbonBarEvents()
        {
            // Every table and matrix border button calls TableMatrixBorders with one Border value,
            // so adding a new border button needs only a new Border value and another line here.
            // The event args are cast with `as`, so args of any other type arrive as null.
            _ribbonControl.NoBordersClick += (sender, e) => TableMatrixBorders(Border.None, e as ReportItemTypeEventArgs);
            _ribbonControl.AllBordersClick += (sender, e) => TableMatrixBorders(Border.All, e as ReportItemTypeEventArgs);
            // The Outside button maps to Border.Outside.
            _ribbonControl.OutsideBordersClick += (sender, e) => TableMatrixBorders(Border.Outside, e as ReportItemTypeEventArgs);

            // The Inside button maps to Border.Inside.
            _ribbonControl.InsideBordersClick += (sender, e) => TableMatrixBorders(Border.Inside, e as ReportItemTypeEventArgs);
            _ribbonControl.TopBorderClick += (sender, e) => TableMatrixBorders(Border.Top, e as ReportItemTypeEventArgs);
            _ribbonControl.BottomBorderClick += (sender, e) => TableMatrixBorders(Border.Bottom, e as ReportItemTypeEventArgs);
            _ribbonControl.LeftBorderClick += (sender, e) => TableMatrixBorders(Border.Left, e as ReportItemTypeEventArgs);

            _ribbonControl.RightBorderClick += (sender, e) => TableMatrixBorders(Border.Right, e as ReportItemTypeEventArgs);
            _ribbonControl.InsideHorizontalBorderClick += (sender, e) => TableMatrixBorders(Border.InsideHorizontal, e as ReportItemTypeEventArgs);
            _ribbonControl.InsideVerticalBorderClick += (sender, e) => TableMatrixBorders(Border.InsideVertical, e as ReportItemTypeEventArgs);
        }
        #endregion TableStyleRibbonBar Events

        #region PropertiesRibbonBar Events
        private void InitPropertiesRibbonBarEvents()
        {
            // The label is read from the view when the event fires, not from the event args, and
            // trimmed first. For example, "  Sales  " reaches ReportItemLabelChanged as "Sales".
            // The second argument tells ReportItemLabelChanged which kind of object the label
            // belongs to.
            _ribbonControl.ReportItemLabelChanged += (sender, e) => ReportItemLabelChanged(_ribbonControl.ReportItemLabel.Trim(), RdlObjectType.Report);
            _ribbonControl.TableLabelChanged += (sender, e) => ReportItemLabelChanged(_ribbonControl.TableLabel.Trim(), RdlObjectType.TableControl);
            _ribbonControl.MatrixLabelChanged += (sender, e) => ReportItemLabelChanged(_ribbonControl.MatrixLabel.Trim(), RdlObjectType.MatrixControl);
        }
        #endregion PropertiesRibbonBar Events

        #region DataRegionSortAndFilterRibbonBar Events
        private void InitDataRegionSortAndFilterRibbonBarEvents()
        {
            // Both sort directions and the filter button pass the same cast event args, so the
            // target data region comes from the args and not from presenter state.
            _ribbonControl.TableSortAscendingClick += (sender, e) => TableSortAscending(e as ReportItemTypeEventArgs);
            _ribbonControl.TableSortDescendingClick += (sender, e) => TableSortDescending(e as ReportItemTypeEventArgs);
            _ribbonControl.DataRegionFilterClick += (sender, e) => DataRegionFilter(e as ReportItemTypeEventArgs);
        }
        #endregion DataRegionSortAndFilterRibbonBar Events

        #region RectangleDeleteRibbonBar Events
        private void InitRectangleDeleteRibbonBarEvents()
        {
            // Removing a rectangle takes nothing from the event, so RectangleRemove must find its
            // target by itself.
            _ribbonControl.RectangleRemoveClick += (sender, e) => RectangleRemove();
        }
        #endregion RectangleDeleteRibbonBar Events

        #region ReportPreviewRibbonBar Events
        private void InitReportPreviewEvents()
        {
            // Report Preview Ribbon Bar Report Element
            _ribbonControl.ReportPreviewDocumentMapClick += (sender, e) => ReportPreviewDocumentMap();
            // The first, previous, next and last page buttons share ReportPreviewPageSelection and
            // pass only a PageNavigation value.
            _ribbonControl.ReportPreviewFirstPageClick += (sender, e) => ReportPreviewPageSelection(Constants.PageNavigation.FirstPage);
            _ribbonControl.ReportPreviewFitToWindowClick += (sender, e) => ReportPreviewFitToWindow();
            _ribbonControl.ReportPreviewLastPageClick += (sender, e) => ReportPreviewPageSelection(Constants.PageNavigation.LastPage);
            _ribbonControl.ReportPreviewNextPageClick += (sender, e) => ReportPreviewPageSelection(Constants.PageNavigation.NextPage);
            _ribbonControl.ReportPreviewPageSetupClick += (sender, e) => ReportPreviewPageSetup();
            _ribbonControl.ReportPreviewParameterPaneClick += (sender, e) => ReportPreviewParameterPaneDisplay();
            _ribbonControl.ReportPreviewPreviousPageClick += (sender, e) => ReportPreviewPageSelection(Constants.PageNavigation.PreviousPage);
            _ribbonControl.ReportPreviewPrintClick += (sender, e) => PrintReportPreview();
            _ribbonControl.ReportPreviewPrintPreviewClick += (sender, e) => ReportPreviewPrintPreview();
            _ribbonControl.ReportPreviewRefreshClick += (sender, e) => ReportPreviewRefresh();
            _ribbonControl.ReportPreviewSearchClick += (sender, e) => SearchReportPreview();
            // This line calls the other ReportPreviewPageSelection overload. The overload is
            // chosen by the static type of the argument: PageNumberChangeEventArgs here, where the
            // navigation buttons pass a PageNavigation value.
            _ribbonControl.ReportPreviewPageNumberChanged += (sender, e) => ReportPreviewPageSelection(e as PageNumberChangeEventArgs);
            _ribbonControl.ReportPreviewZoomClick += (sender, e) => ReportPreviewZoom();
        }
        #endregion ReportPreviewRibbonBar Events

        #region ReportViewsRibbonBar Events
        private void InitReportViewsRibbonBarEvents()
        {
            // Unlike the other handlers, this one passes the sender rather than the args.
            // ChangeReportView has to work out the requested view from the object that raised the
            // event.
            _ribbonControl.ViewChangeClick += (sender, e) => ChangeReportView(sender);
        }
        #endregion ReportViewsRibbonBar Events

        #region LayoutRibbonBar Events
        private void InitLayoutRibbonBarEvents()
        {
            // The column subtotal choices (none, left, right) and the row subtotal choices (none,
            // above, below) each have a separate method. All six receive the cast event args.
            _ribbonControl.ColumnSubtotalsNoneClick += (sender, e) => ColumnSubtotalsNone(e as ReportItemTypeEventArgs);
            _ribbonControl.ColumnSubtotalsLeftClick += (sender, e) => ColumnSubtotalsLeft(e as ReportItemTypeEventArgs);
            _ribbonControl.ColumnSubtotalsRightClick += (sender, e) => ColumnSubtotalsRight(e as ReportItemTypeEventArgs);

            _ribbonControl.RowSubtotalsNoneClick += (sender, e) => RowSubtotalsNone(e as ReportItemTypeEventArgs);
            _ribbonControl.RowSubtotalsAboveClick += (sender, e) => RowSubtotalsAbove(e as ReportItemTypeEventArgs);
            _ribbonControl.RowSubtotalsBelowClick += (sender, e) => RowSubtotalsBelow(e as ReportItemTypeEventArgs);
        }
        #endregion LayoutRibbonBar Events

        #region RowsAndColumnsRibbonBar Events
        private void InitRowsAndColumnsRibbonBarEvents()
        {
            // DeleteTable receives no args, while column and row deletion receive the cast event
            // args to identify what to delete.
            _ribbonControl.DeleteTableClick += (sender, e) => DeleteTable();
            _ribbonControl.DeleteColumnClick += (sender, e) => DeleteColumn(e as ReportItemTypeEventArgs);
            _ribbonControl.DeleteRowClick += (sender, e) => DeleteRow(e as ReportItemTypeEventArgs);

            // Above and left both map to InsertPosition.Before, and below and right both map to
            // InsertPosition.After. The rows and columns buttons differ only in which method they
            // call.
            _ribbonControl.InsertRowToAboveClick += (sender, e) => InsertRow(InsertPosition.Before, e as ReportItemTypeEventArgs);
            _ribbonControl.InsertRowToBelowClick += (sender, e) => InsertRow(InsertPosition.After, e as ReportItemTypeEventArgs);
            _ribbonControl.InsertColumnToLeftClick += (sender, e) => InsertColumn(InsertPosition.Before, e as ReportItemTypeEventArgs);
            _ribbonControl.InsertColumnToRightClick += (sender, e) => InsertColumn(InsertPosition.After, e as ReportItemTypeEventArgs);
        }

        #endregion RowsAndColumnsRibbonBar Events

        #region MergeRibbonBar Events
        private void InitMergeRibbonBarEvents()
        {
            // Merge and split take no arguments from the event.
            _ribbonControl.MergeClick += (sender, e) => MergeCell();
            _ribbonControl.SplitClick += (sender, e) => SplitCell();
        }
        #endregion MergeRibbonBar Events

        #region CellSizeRibbonBar Events
        private void InitCellSizeRibbonBarEvents()
        {
            // Both size handlers ignore the event. The new height or width has to be read from
            // elsewhere by CellHeightChange and CellWidthChange.
            _ribbonControl.CellHeightChange += (sender, e) => CellHeightChange();
            _ribbonControl.CellWidthChange += (sender, e) => CellWidthChange();
        }
        #endregion CellSizeRibbonBar Events

        #region ChartTypeRibbonBar Events
        private void InitTypeRibbonBarEvents()
        {
            // Selecting a chart type passes nothing from the event to SelectChartType.
            _ribbonControl.ChartTypeClick += (sender, e) => SelectChartType();
        }
        #endregion ChartTypeRibbonBar Events

        #region Help Events
        private void InitHelpEvents()
        {
            // The help button opens the help dialog through ShowHelpDialog with no arguments.
            _ribbonControl.HelpClick += (sender, e) => ShowHelpDialog();
        }
        #endregion Help Events

        #region DataRibbonBar Events
        private void InitDataRibbonBarEvents()
        {
            // ChangeDataSource receives no arguments from the event.
            _ribbonControl.ChangeDataSourceClick += (sender, e) => ChangeDataSource();
        }
        #endregion DataRibbonBar Events

        #region ChartElementsRibbonBar Events
        private void InitChartElementsRibbonBarEvents()
        {
            // Chart Ribbon Bar Title
            _ribbonControl.TitleNoneClick += (sender, e) => DisplayTitle(false);
            // The None and Above title buttons differ only in the visibility flag passed to
            // DisplayTitle.
            _ribbonControl.TitleAboveClick += (sender, e) => DisplayTitle(true);
            // Every Options button in this method opens the same LaunchChartPropertyChangeDialog.
            // They differ only in the ChartSubPartType passed.
            _ribbonControl.TitleOptionsClick += (sender, e) => LaunchChartPropertyChangeDialog(ChartSubPart.ChartSubPartType.ChartTitle);

            // Chart Ribbon Bar Legend
            _ribbonControl.LegendNoneClick += (sender, e) => LegendVisible(false);
            // The second argument is false for the four edge positions. The overlay button below
            // reuses RightCenter with true, so overlay differs from Right only in that flag.
            _ribbonControl.LegendRightClick += (sender, e) => LegendPositionChange(LegendPosition.RightCenter, false);
            _ribbonControl.LegendTopClick += (sender, e) => LegendPositionChange(LegendPosition.TopCenter, false);
            _ribbonControl.LegendLeftClick += (sender, e) => LegendPositionChange(LegendPosition.LeftCenter, false);
            _ribbonControl.LegendBottomClick += (sender, e) => LegendPositionChange(LegendPosition.BottomCenter, false);
            _ribbonControl.LegendOverlayClick += (sender, e) => LegendPositionChange(LegendPosition.RightCenter, true);
            _ribbonControl.LegendOptionsClick += (sender, e) => LaunchChartPropertyChangeDialog(ChartSubPart.ChartSubPartType.Legend);

            // Chart Ribbon Bar Label
            _ribbonControl.LabelNoneClick += (sender, e) => LabelVisible(false);
            // The Above and Below buttons map to DataLabelPosition.Top and
            // DataLabelPosition.Bottom. Hiding labels goes through LabelVisible(false) rather than
            // through a position.
            _ribbonControl.LabelCenterClick += (sender, e) => LabelPositionChange(DataLabelPosition.Center);
            _ribbonControl.LabelLeftClick += (sender, e) => LabelPositionChange(DataLabelPosition.Left);
            _ribbonControl.LabelRightClick += (sender, e) => LabelPositionChange(DataLabelPosition.Right);
            _ribbonControl.LabelAboveClick += (sender, e) => LabelPositionChange(DataLabelPosition.Top);
            _ribbonControl.LabelBelowClick += (sender, e) => LabelPositionChange(DataLabelPosition.Bottom);
            _ribbonControl.LabelOptionsClick += (sender, e) => LaunchChartPropertyChangeDialog(ChartSubPart.ChartSubPartType.DataLabel);

            // Chart Ribbon Bar Axis Title
            _ribbonControl.TitleAxisHNoneClick += (sender, e) => DisplayHAxisTitlePosition(false, TitlePosition.Center);
            // The axis title is shown with TitlePosition.Center, so the Below button changes
            // visibility only and leaves the position argument the same as the None button.
            _ribbonControl.TitleAxisHBelowClick += (sender, e) => DisplayHAxisTitlePosition(true, TitlePosition.Center);
            // The horizontal axis title options open the XAxisTitle sub part.
            _ribbonControl.TitleAxisHOptionsClick += (sender, e) => LaunchChartPropertyChangeDialog(ChartSubPart.ChartSubPartType.XAxisTitle);

            _ribbonControl.TitleAxisVNoneClick += (sender, e) => DisplayVAxisTitlePosition(false, TitlePosition.Center);
            // The vertical axis title is shown with TitlePosition.Center as well, so this button
            // differs from the None button only in the visibility flag.
            _ribbonControl.TitleAxisVVerticalClick += (sender, e) => DisplayVAxisTitlePosition(true, TitlePosition.Center);
            // The vertical axis title options open the YAxisTitle sub part.
            _ribbonControl.TitleAxisVOptionsClick += (sender, e) => LaunchChartPropertyChangeDialog(ChartSubPart.ChartSubPartType.YAxisTitle);

            // Chart Ribbon Bar Axis Label
            _ribbonControl.LabelAxisHNoneClick += (sender, e) => HorizontalAxisLabelDisplay();
            // Each horizontal axis label button calls a different method. Without passes false and
            // Reverse passes true as its single flag.
            _ribbonControl.LabelAxisHDefaultClick += (sender, e) => HorizontalAxisLabelDefault();
            _ribbonControl.LabelAxisHWithoutClick += (sender, e) => HorizontalAxisLabelWithLabel(false);
            _ribbonControl.LabelAxisHReverseClick += (sender, e) => HorizontalAxisLabelReverse(true);
            _ribbonControl.LabelAxisHOptionsClick += (sender, e) => LaunchChartPropertyChangeDialog(ChartSubPart.ChartSubPartType.XAxis);

            // The vertical axis label group mirrors the horizontal one, except that its fourth
            // button turns on a log scale instead of reversing the axis.
            _ribbonControl.LabelAxisVNoneClick += (sender, e) => VerticalAxisLabelDisplay();
            _ribbonControl.LabelAxisVDefaultClick += (sender, e) => VerticalAxisLabelDefault();
            _ribbonControl.LabelAxisVWithoutClick += (sender, e) => VerticalAxisLabelWithLabel(false);
            _ribbonControl.LabelAxisVLogClick += (sender, e) => VerticalAxisLabelLogScale(true);
            _ribbonControl.LabelAxisVOptionsClick += (sender, e) => LaunchChartPropertyChangeDialog(ChartSubPart.ChartSubPartType.YAxis);

            // Chart Ribbon Bar Gridlines
            _ribbonControl.GridlinesHNoneClick += (sender, e) => HorizontalGridline(false, false);
            // HorizontalGridline takes a major flag and then a minor flag. None is (false, false),
            // Major is (true, false), Minor is (false, true) and Both is (true, true). The
            // interlaced buttons toggle a separate setting.
            _ribbonControl.GridlinesHMajorClick += (sender, e) => HorizontalGridline(true, false);
            _ribbonControl.GridlinesHMinorClick += (sender, e) => HorizontalGridline(false, true);
            _ribbonControl.GridlinesHBothClick += (sender, e) => HorizontalGridline(true, true);
            _ribbonControl.GridlinesHInterlacedOnClick += (sender, e) => HorizontalInterlaced(true);
            _ribbonControl.GridlinesHInterlacedOffClick += (sender, e) => HorizontalInterlaced(false);
            // The horizontal gridline options open the XAxisMajorGridLines sub part, even from the
            // minor or both selection.
            _ribbonControl.GridlinesHOptionsClick += (sender, e) => LaunchChartPropertyChangeDialog(ChartSubPart.ChartSubPartType.XAxisMajorGridLines);

            // The vertical gridlines use the same major and minor flag pairs as the horizontal
            // ones. Both is registered after the interlaced buttons, but the registration order
            // does not affect which method a button calls.
            _ribbonControl.GridlinesVNoneClick += (sender, e) => VerticalGridline(false, false);
            _ribbonControl.GridlinesVMajorClick += (sender, e) => VerticalGridline(true, false);
            _ribbonControl.GridlinesVMinorClick += (sender, e) => VerticalGridline(false, true);
            _ribbonControl.GridlinesVInterlacedOnClick += (sender, e) => VerticalInterlaced(true);
            _ribbonControl.GridlinesVInterlacedOffClick += (sender, e) => VerticalInterlaced(false);
            _ribbonControl.GridlinesVBothClick += (sender, e) => VerticalGridline(true, true);
            // The vertical gridline options open the YAxisMajorGridLines sub part.
            _ribbonControl.GridlinesVOptionsClick += (sender, e) => LaunchChartPropertyChangeDialog(ChartSubPart.ChartSubPartType.YAxisMajorGridLines);
        }
        #endregion ChartElementsRibbonBar Events

        #region ChartCurrentSelectionRibbonBar Events
        private void InitChartCurrentSelectionRibbonBarEvents()
        {
            // A change of the selected chart sub part and a click on the format button each call
            // their own method with nothing from the event.
            _ribbonControl.ChartSelectedSubPartChange += (sender, e) => ChartSelectedSubPartChange();
            _ribbonControl.ChartFormatElementClick += (sender, e) => ChartFormatElementClick();
        }
        #endregion ChartCurrentSelectionRibbonBar Events

        #region ChartQuickLayout Events
        private void InitChartQuickLayoutRibbonBarEvents()
        {
            // This handler is bound through its named delegate type rather than a lambda, so
            // ChangeChartQuickLayout receives the sender and args exactly as the view raises them.
            _ribbonControl.ChangeChartQuickLayoutClick += new ChangeChartQuickLayoutEventHandler(ChangeChartQuickLayout);
        }
        #endregion ChartQuickLayout Events

        #region ChartQuickStyle Events
        private void InitChartQuickStyleRibbonBarEvents()
        {
            // ChangeChartQuickStyle is also bound directly, so its signature must match
            // ChangeChartQuickStyleEventHandler.
            _ribbonControl.ChangeChartQuickStyleClick += new ChangeChartQuickStyleEventHandler(ChangeChartQuickStyle);
        }
        #endregion ChartQuickStyle Events

        #region ReportRegionEvents
        private void InitReportRegionEvents()
        {
            // These three handlers subscribe to events on _engine, not on the ribbon view. Report
            // region mouse clicks and page header or footer changes therefore reach this presenter
            // from the engine.
            _engine.ReportRegionClicked += new System.Windows.Input.MouseEventHandler(UIEngine_ReportRegionClicked);
            _engine.PageHeaderFooterChanged += new System.ComponentModel.PropertyChangedEventHandler(UIEngine_PageHeaderFooterChanged);
            _engine.PropertyOnPageHeaderFooterChanged += new System.ComponentModel.PropertyChangedEventHandler(UIEngine_PropertyOnPageHeaderFooterChanged);
        }
        #endregion ReportRegionEvents

        #region TemporaryEvents
        private void InitTemporaryEvents()
        {            
        }
        #endregion TemporaryEvents

        #endregion Event Handler Initialization

        #region ICommandPerformer methods
        /// <summary>
        /// This method will browse the LocalRepository
        /// </summary>
        public void ShowBrowseControl()
        {
            // Browsing is handed to _engine entirely. Nothing is caught here, so any failure
            // propagates to the caller.
            _engine.BrowseLocalRepository();
        }

        public void ChangeReportAccessType(Constants.ReportAccessType accessType)
        {
            // The access type is passed straight to the view, which adjusts its own restriction
            // state.
            _ribbonControl.ConfigureRestrictionStateType(accessType);
        }

        #endregion ICommandPerformer methods

        #region Control functions

        public void CloseFile()
        {
            // The display mode is switched to the designer view before _engine.Close runs, so the
            // close starts from that mode rather than from any preview mode.
            _engine.QuickSwitchDisplayMode(Constants.RibbonControlDisplayMode.DesignerView);
            _engine.Close();
        }

        public void LaunchAboutBox()
        {
            try
            {
                // The dialog is built with _engine and shown modally, so this call blocks until
                // the about box closes.
                AboutDialog about = new AboutDialog(_engine);
                about.ShowDialog();
            }
            catch (Exception ex)
            {
                // The failure is logged and then rethrown with `throw;`, which keeps the original
                // stack trace for the caller.
                RibbonControlPresenter.LOGGER.Error("Exception caught in launching the about box", ex);
                throw;
            }

        }

        public void Exit()
        {
            // Exit forwards straight to the engine without any handling of its own.
            this._engine.Exit();
        }

        public void NewFile()
        {
            try
            {
                // A RepositoryException is caught and turned into an error message box without
                // rethrowing, so the caller continues. Any other exception is logged and rethrown.
                // C# rejects a general catch placed before a more specific one, so the order of
                // these clauses must stay.
                this._engine.NewReportFromDialog();
            }
            catch (RepositoryException exception_repository)
            {
                LOGGER.Error("RepositoryException caught in NewFile - error connecting to database", exception_repository);
                // The message text is looked up by resource key in CommonResources, not built from
                // the exception.
                MessageBoxTools.ShowOKMessage(CommonResources.GetString("UIControl.Error.RibbonControlPresenter.NoConnectionNew"),
                    MessageBoxTools.MessageBoxType.Error);
            }
            catch (Exception exception)
            {
                LOGGER.Error("Exception caught in NewFile", exception);
                throw;
            }
        }

        public void OpenFile()
        {
            // The file name is taken from the view. Only an exactly empty name skips the open, and
            // any other value, including whitespace, goes to _engine.OpenReportFile.
            string file = _ribbonControl.OpenReportFileName;
            if (file != string.Empty)
            {
                try
                {
                    // Only an RDLException is handled here. Other exceptions leave this method
                    // without being logged at this point.
                    _engine.OpenReportFile(file);
                }
                catch (RDLException exception_rdl)
                {
                    LOGGER.Error("RDLException caught in OpenFile - error opening file", exception_rdl);
                    // This overload of ShowOKMessage takes the exception itself, so the message
                    // comes from the RDLException rather than from a resource string.
                    MessageBoxTools.ShowOKMessage(exception_rdl, MessageBoxTools.MessageBoxType.Error);
                }
            }
        }

        /// <summary>
        /// Open the file from the report server
        /// </summary>
        public void OpenFileFromReportServer()
        {
            // Opening from the report server is handed to the engine, with no exception handling
            // here.
            this._engine.OpenFileFromReportServer();
        }

        public void OpenFileFromRepository()
        {
            try
            {
                // The selection dialog is created for reports and given the engine it works
                // against.
                ReportItemSelectionControl reportSelection = new ReportItemSelectionControl(RdlObjectType.Report, this._engine);
                // The dialog is associated with the parent window before ShowDialog. ShowDialog
                // blocks until the dialog closes, so the association has to be made first.
                this._engine.AssociateDialogToParentWindow(reportSelection);
                reportSelection.ShowDialog();
            }
            catch (RepositoryException exception_repository)
            {
                LOGGER.Error("RepositoryException caught in OpenFileFromRepository - error connecting to database", exception_repository);
                // A repository connection failure becomes a message box from the
                // NoConnectionOpenFromRepository resource and is not rethrown. The NewFile path
                // handles the same failure in the same way with its own resource key.
                MessageBoxTools.ShowOKMessage(CommonResources.GetString("UIControl.Error.RibbonControlPresenter.NoConnectionOpenFromRepository"),
                    MessageBoxTools.MessageBoxType.Error);
            }
            catch (Exception exception)
            {
                LOGGER.Error("Exception caught in OpenFileFromRepository", exception);
                throw;
            }
        }

        public void SaveAsReportToLibrary()
        {
            // Saving to the library goes to the engine, and any exception propagates to the
            // caller.
            this._engine.SaveAsReportToLibrary();
        }

        /// <summary>
        /// Save the file to the report server
        /// </summary>
        public void PublishToReportServer()
        {
            // Publishing goes straight to the engine, and any exception propagates to the caller.
            this._engine.PublishToReportServer();
        }

        #endregion Control functions
    }
}
