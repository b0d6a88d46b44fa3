/*
 * Contract a host application's ribbon must meet so the report builder can drive it. The builder
 * pushes selection and formatting state into the ribbon through the properties, and reads back
 * values the host owns, such as chosen file names, border weights and supported data provider
 * types. User actions come back as events, almost all plain EventHandler, so the new value usually
 * has to be read from the matching property. The methods rebuild the dynamic parts of the ribbon,
 * such as the data source and data set lists, the chart layout and style galleries and an add-in
 * bar. They also pass the report's access type to the ribbon.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using System.Collections.ObjectModel;
using TorriRa.BusinessLayer;
using System.Collections;
using System.Windows.Media;
using TorriRa.BusinessLayer.Report;
using TorriRa.RDL;
using TorriRa.UI.Controls.Internals;
using TorriRa.UI.Controls.Primatives;
using TorriRa.Sdk;

namespace TorriRa.UI.Controls
{
    /// <summary>
    /// Defines the minimum requirements that host application needs in implementing its ribbon control
    /// in order to communicate with reportbuilder.
    /// </summary>
    public interface IRibbonControl
    {
        /// <summary>
        /// Setting to true enable buttons that are dependent on Report to be loaded.
        /// </summary>
        bool ReportLoaded { set; }

        #region Choose report object commands

        /// <summary>
        /// System.Drawing.Color is spelled out because System.Windows.Media is also imported and
        /// has its own Color, so the bare name would be ambiguous; these are GDI+ colors, not WPF
        /// ones.
        /// </summary>
        System.Drawing.Color EndColor { get; set; }
        System.Drawing.Color FillColor { get; set; }
        System.Drawing.Color FontColor { get; set; }
        System.Drawing.Color OutlineColor { get; set; }
        /// <summary>
        /// FontSize is an int, unlike the double size properties below, so fractional point sizes
        /// cannot pass through this contract.
        /// </summary>
        int FontSize { get; set; }
        /// <summary>
        /// Sizes come in three pairs, one for a general report item, one for a matrix and one for a
        /// table, and each pair has its own change events below, so a handler knows which pair to
        /// read.
        /// </summary>
        double HeightProperty { get; set; }
        double WidthProperty { get; set; }
        double MatrixHeightProperty { get; set; }
        double MatrixWidthProperty { get; set; }
        double TableHeightProperty { get; set; }
        double TableWidthProperty { get; set; }
        string FontName { get; set; }
        string ReportItemLabel { get; set; }
        string MatrixLabel { get; set; }
        string TableLabel { get; set; }
        /// <summary>
        /// These three paths are get-only: the builder only reads them, and how they are filled is
        /// left to the host.
        /// </summary>
        string OpenPictureFileName { get;}
        string OpenReportFileName { get;}
        string ImportAddInFileName { get;}
        bool ReportItemLabelEnabled { get; set; }
        /// <summary>
        /// Typed as object, so the host and the builder must agree on the runtime type of the chart
        /// sub part; ChartSelectedSubPartChange reports when the user picks a different one.
        /// </summary>
        object CurrentSelectedChartSubPart { get; set; }

        #endregion

        #region Choose report object properties and Edit report object commands

        bool IsFormatToElementButtonEnable { get; set; }
        /// <summary>
        /// Two item types are kept apart, the selected report item's and the host item's, because
        /// the existing note says they drive different sets of disabled ribbon bars.
        /// </summary>
        TorriRa.Sdk.Constants.RdlObjectType SelectedReportItemType { get; set; }
        TorriRa.Sdk.Constants.RdlObjectType SelectedHostItemType { get; set; }  // Need this as different host item should have different set of ribbonbar disabled.

        #endregion

        /// <summary>
        /// DisplayMode is both read and written, so either side can change the ribbon's display
        /// mode and the other can query it.
        /// </summary>
        Constants.RibbonControlDisplayMode DisplayMode { get; set; }

        #region Report Properties related commands

        bool ReportPreviewTabVisible{ get; set; }
        bool HeaderFooterTabVisible { get; set; }
        /// <summary>
        /// Get-only, but as an ObservableCollection it lets the builder follow later additions or
        /// removals of provider types through CollectionChanged without asking the ribbon again.
        /// </summary>
        ObservableCollection<TorriRa.BusinessLayer.Report.DataProviderType> SupportedDataSourceType { get; }

        #endregion

        #region Table border control properties

        /// <summary>
        /// The set-only border properties push the selection's border into the ribbon in one
        /// direction; the get-only weights and types below go the other way, from ribbon to
        /// builder.
        /// </summary>
        BorderWidth BorderWidthProperty { set; }
        /// <summary>
        /// Qualified as TorriRa.RDL.BorderStyle because System.Windows.Forms, also imported, has a
        /// BorderStyle enum of its own.
        /// </summary>
        TorriRa.RDL.BorderStyle BorderStyleProperty { set; }
        /// <summary>
        /// Table and matrix each keep their own border weight and type, so the two data regions can
        /// carry different outline settings at the same time.
        /// </summary>
        double TableBorderWeight { get; }
        double MatrixBorderWeight { get; }
        TorriRa.BusinessLayer.Report.BorderType TableBorderType { get; }
        TorriRa.BusinessLayer.Report.BorderType MatrixBorderType { get; }

        #endregion

        #region Header and footer properties

        bool ReportHeaderEnabled { get; set; }
        bool ReportFooterEnabled { get; set; }
        /// <summary>
        /// Set-only, so the builder can show or hide the no-outline button but cannot read its
        /// state back.
        /// </summary>
        bool NoOutlineButtonVisible { set; }

        #endregion

        #region Text format properties

        /// <summary>
        /// Each alignment flag is independent in this contract, so nothing here stops two
        /// horizontal or two vertical alignments from reading true together; keeping one per group
        /// is left to implementer and caller.
        /// </summary>
        bool AlignLeftChecked { get; set; }
        bool AlignCenterChecked { get; set; }
        bool AlignRightChecked { get; set; }
        bool AlignGeneralChecked { get; set; }
        bool AlignTopChecked { get; set; }
        bool AlignMiddleChecked { get; set; }
        bool AlignBottomChecked { get; set; }
        /// <summary>
        /// Two separate pairs: LTR and RTL for direction, LRTB and TBRL for writing mode, each with
        /// its own click event below.
        /// </summary>
        bool LTRChecked { get; set; }
        bool RTLChecked { get; set; }
        bool LRTBChecked { get; set; }
        bool TBRLChecked { get; set; }
        bool WrapTextChecked { get; set; }
        bool ShrinkToTextChecked { get; set; }
        /// <summary>
        /// TextFormat is a free string rather than an enum, so any format text the builder sets is
        /// passed through as is.
        /// </summary>
        string TextFormat { get; set; }

        #endregion

        #region Clipboard and data properties

        bool CutButtonEnabled { get; set; }
        bool CopyButtonEnabled { get; set; }
        bool PasteButtonEnabled { get; set; }
        bool DatasetsPaneChecked { get; set; }
        /// <summary>
        /// Name and text are held apart for both the data source and the data set buttons; the name
        /// matches the key taken by the Add and Remove methods below, and the text is what the
        /// label shows.
        /// </summary>
        string SelectedDataSourceButtonName { get; set; }
        string SelectedDataSourceButtonText { get; set; }
        string SelectedDataSetButtonName { get; set; }
        string SelectedDataSetButtonText { get; set; }

        #endregion

        #region Page header and footer properties

        /// <summary>
        /// Heights are doubles, and FooterSizeChange and HeaderSizeChange report user edits; the
        /// new size has to be read from these properties.
        /// </summary>
        double FooterHeight { get; set; }
        double HeaderHeight { get; set; }
        /// <summary>
        /// Four independent first-page and last-page print flags, each toggled by its own click
        /// event.
        /// </summary>
        bool PrintHeaderFirstPageChecked { get; set; }
        bool PrintHeaderLastPageChecked { get; set; }
        bool PrintFooterFirstPageChecked { get; set; }
        bool PrintFooterLastPageChecked { get; set; }

        #endregion

        #region Font properties

        /// <summary>
        /// Font toggles are separate booleans, so several decorations can be checked at once;
        /// NoDecorationClick is the event for clearing them.
        /// </summary>
        bool BoldChecked { get; set; }
        bool ItalicChecked { get; set; }
        bool UnderlineChecked { get; set; }
        bool StrikethroughChecked { get; set; }
        bool OverlineChecked { get; set; }

        #endregion

        #region Grouping and edit properties

        bool GroupButtonEnabled { get; set; }
        bool GroupWithDataButtonEnabled { get; set; }
        bool UngroupButtonEnabled { get; set; }
        bool RegroupButtonEnabled { get; set; }
        /// <summary>
        /// The builder supplies the undo and redo tooltip text along with the enabled flags; the
        /// ribbon does not work this out itself.
        /// </summary>
        string RedoToolTip { get; set; }
        string UndoToolTip { get; set; }
        bool RedoButtonEnabled { get; set; }
        bool UndoButtonEnabled { get; set; }
        bool PreviewButtonEnabled { get; set; }
        bool NewRectangleGroupEnabled { get; set; }
        bool RectangleRemoveEnabled { get; set; }

        #endregion

        #region Report preview properties

        /// <summary>
        /// Preview commands come as Checked flags for toggle panes and Enabled flags for each
        /// command, so a page change can turn first, previous, next and last on or off one by one.
        /// </summary>
        bool ReportPreviewDocumentMapChecked { get; set; }
        bool ReportPreviewParametersPaneChecked { get; set; }
        bool ReportPreviewPrintPreviewChecked { get; set; }
        bool ReportPreviewPreviousPageEnabled { get; set; }
        bool ReportPreviewNextPageEnabled { get; set; }
        bool ReportPreviewFirstPageEnabled { get; set; }
        bool ReportPreviewLastPageEnabled { get; set; }
        bool ReportPreviewFindEnabled { get; set; }
        bool ReportPreviewFitToWindowEnabled { get; set; }
        bool ReportPreviewPrintEnabled { get; set; }
        bool ReportPreviewPrintPreviewEnabled { get; set; }
        bool ReportPreviewRefreshEnabled { get; set; }
        bool ReportPreviewZoomEnabled { get; set; }
        bool CurrentPageTextBoxEnabled { get; set; }
        bool ReportPreviewDocumentMapEnabled { get; set; }
        bool ReportPreviewParametersPaneEnabled { get; set; }
        /// <summary>
        /// IStatusControl also declares an int CurrentPage, so a host that implements both has two
        /// page values to keep in step.
        /// </summary>
        int CurrentPage { get; set; }
        /// <summary>
        /// Layout and preview views are two separate flags; ViewChangeClick reports the user
        /// switching between them.
        /// </summary>
        bool LayoutViewChecked { get; set; }
        bool PreviewViewChecked { get; set; }

        #endregion

        #region Table properties

        /// <summary>
        /// Each table insert or delete command has its own enabled flag, so the builder can allow,
        /// for example, inserting a column while forbidding deleting one.
        /// </summary>
        bool DeleteRowEnabled { get; set; }
        bool DeleteColumnEnabled { get; set; }
        bool InsertRowToAboveEnabled { get; set; }
        bool InsertRowToBelowEnabled { get; set; }
        bool InsertColumnToLeftEnabled { get; set; }
        bool InsertColumnToRightEnabled { get; set; }

        #endregion

        #region Pane properties

        bool ContactListPaneChecked { get; set; }
        bool RepositoryBrowserPaneChecked { get; set; }

        #endregion

        #region Textbox properties

        /// <summary>
        /// The textbox bar has its own visibility flag, and its growth and output-mode toggles each
        /// pair with a click event further down.
        /// </summary>
        bool TBPropsRibbonBarVisible { get; set; }
        bool TBCanGrowChecked { get; set; }
        bool TBCanShrinkChecked { get; set; }
        bool TBAutoChecked { get; set; }
        bool TBAttributeChecked { get; set; }
        bool TBElementChecked { get; set; }

        #endregion

        #region Sorting properties

        /// <summary>
        /// Ascending and descending sort are enabled separately and raised through
        /// TableSortAscendingClick and TableSortDescendingClick.
        /// </summary>
        bool TableSortAscendingButtonEnabled { get; set; }
        bool TableSortDescendingButtonEnabled { get; set; }

        #endregion

        #region Report view event handlers

        /// <summary>
        /// These events carry only EventArgs, so a handler learns the user's choice from the event
        /// it receives or from the matching property, not from the event data.
        /// </summary>
        event EventHandler AlignLeftClick;
        event EventHandler AlignCenterClick;
        event EventHandler AlignRightClick;
        event EventHandler AlignGeneralClick;

        event EventHandler AlignTopClick;
        event EventHandler AlignMiddleClick;
        event EventHandler AlignBottomClick;
        event EventHandler LTRClick;
        event EventHandler RTLClick;
        event EventHandler LRTBClick;
        event EventHandler TBRLClick;

        event EventHandler ShrinkToFitClick;
        event EventHandler WrapTextClick;

        event EventHandler TextboxFormatSelectionChange;

        event EventHandler ButtonAccountingClick;
        event EventHandler ButtonPercentClick;
        event EventHandler ButtonCommaClick;
        event EventHandler ButtonExpressionClick;
        event EventHandler ButtonIncreaseDecimalClick;
        event EventHandler ButtonDecreaseDecimalClick;

        event EventHandler BringForwardClick;
        event EventHandler BringToFrontClick;
        event EventHandler GrpClick;
        event EventHandler GroupClick;
        event EventHandler GroupWithDataClick;
        event EventHandler RegroupClick;
        event EventHandler UngroupClick;
        event EventHandler SelectionPaneClick;
        event EventHandler SendBackwardClick;
        event EventHandler SendToBackClick;

        event EventHandler CellHeightChange;
        event EventHandler CellWidthChange;

        /// <summary>
        /// Each chart title, legend, label, axis and gridline option is its own event rather than
        /// one event with an argument, so adding an option means adding an event here.
        /// </summary>
        event EventHandler TitleNoneClick;
        event EventHandler TitleAboveClick;
        event EventHandler TitleOptionsClick;
        event EventHandler LegendNoneClick;
        event EventHandler LegendRightClick;
        event EventHandler LegendTopClick;
        event EventHandler LegendLeftClick;
        event EventHandler LegendBottomClick;
        event EventHandler LegendOverlayClick;
        event EventHandler LegendOptionsClick;
        event EventHandler LabelNoneClick;
        event EventHandler LabelCenterClick;
        event EventHandler LabelLeftClick;
        event EventHandler LabelRightClick;
        event EventHandler LabelAboveClick;
        event EventHandler LabelBelowClick;
        event EventHandler LabelOptionsClick;
        event EventHandler TitleAxisHNoneClick;
        event EventHandler TitleAxisHBelowClick;
        event EventHandler TitleAxisHOptionsClick;
        event EventHandler TitleAxisVNoneClick;
        event EventHandler TitleAxisVVerticalClick;
        event EventHandler TitleAxisVOptionsClick;
        event EventHandler LabelAxisHNoneClick;
        event EventHandler LabelAxisHDefaultClick;
        event EventHandler LabelAxisHWithoutClick;
        event EventHandler LabelAxisHReverseClick;
        event EventHandler LabelAxisHOptionsClick;
        event EventHandler LabelAxisVNoneClick;
        event EventHandler LabelAxisVDefaultClick;
        event EventHandler LabelAxisVWithoutClick;
        event EventHandler LabelAxisVLogClick;
        event EventHandler LabelAxisVOptionsClick;
        event EventHandler GridlinesHNoneClick;
        event EventHandler GridlinesHMajorClick;
        event EventHandler GridlinesHMinorClick;
        event EventHandler GridlinesHBothClick;
        event EventHandler GridlinesHInterlacedOnClick;
        event EventHandler GridlinesHInterlacedOffClick;
        event EventHandler GridlinesHOptionsClick;
        event EventHandler GridlinesVNoneClick;
        event EventHandler GridlinesVMajorClick;
        event EventHandler GridlinesVMinorClick;
        event EventHandler GridlinesVBothClick;
        event EventHandler GridlinesVInterlacedOnClick;
        event EventHandler GridlinesVInterlacedOffClick;
        event EventHandler GridlinesVOptionsClick;

        /// <summary>
        /// A sub part change is raised without data; the new part has to be read from
        /// CurrentSelectedChartSubPart.
        /// </summary>
        event EventHandler ChartSelectedSubPartChange;
        event EventHandler ChartFormatElementClick;

        /// <summary>
        /// These two are the only events here that use their own delegate types instead of
        /// EventHandler.
        /// </summary>
        event ChangeChartQuickLayoutEventHandler ChangeChartQuickLayoutClick;
        event ChangeChartQuickStyleEventHandler ChangeChartQuickStyleClick;

        #endregion

        #region Report view event handlers

        event EventHandler CopyClick;
        event EventHandler CutClick;
        event EventHandler PasteClick;

        /// <summary>
        /// Each data source kind has its own click event: SQL, OLE DB, Oracle and ODBC, alongside
        /// generic change and edit commands.
        /// </summary>
        event EventHandler ChangeDataSourceClick;
        event EventHandler SqlDataSourceClick;
        event EventHandler OLEDBDataSourceClick;
        event EventHandler OracleDataSourceClick;
        event EventHandler OdbcDataSourceClick;
        event EventHandler DataSetClick;
        event EventHandler EditDataSourceClick;
        event EventHandler EditDataSetClick;
        event EventHandler EditFilterClick;
        event EventHandler DataFieldPaneClick;

        event EventHandler FooterSizeChange;
        event EventHandler HeaderSizeChange;
        event EventHandler PrintFooterFirstPageClick;
        event EventHandler PrintFooterLastPageClick;
        event EventHandler PrintHeaderFirstPageClick;
        event EventHandler PrintHeaderLastPageClick;
        event EventHandler FindClick;
        event EventHandler RedoClick;
        event EventHandler UndoClick;
        event EventHandler CloseFileClick;
        event EventHandler AboutBoxClick;
        event EventHandler ExitClick;

        /// <summary>
        /// File and sharing commands are plain clicks; an open dialog's result is then available
        /// through OpenReportFileName or OpenPictureFileName.
        /// </summary>
        event EventHandler NewClick;
        event EventHandler OpenClick;
        event EventHandler OpenFromReportServerClick;
        event EventHandler OpenFromRepositoryClick;
        event EventHandler SaveAsReportToLibraryClick;
        event EventHandler PublishToReportServerClick;
        event EventHandler SaveAsClick;
        event EventHandler SaveClick;
        event EventHandler ShareEveryoneClick;
        event EventHandler ReuseByMeClick;
        event EventHandler ShareMyContactsClick;
        event EventHandler ImportAddInClick;

        event EventHandler FontColourClick;
        event EventHandler FontSelectionChange;
        event EventHandler FontSizeSelectionChange;
        event EventHandler IncreaseFontSizeClick;
        event EventHandler DecreaseFontSizeClick;
        event EventHandler BoldClick;
        event EventHandler ItalicClick;
        event EventHandler NoDecorationClick;
        event EventHandler UnderlineClick;
        event EventHandler StrikethroughClick;
        event EventHandler OverlineClick;

        event EventHandler ChartClick;
        event EventHandler ImageDatabaseClick;
        event EventHandler ImageExternalClick;

        event EventHandler AddFooterClick;
        event EventHandler AddHeaderClick;
        event EventHandler RemoveFooterClick;
        event EventHandler RemoveHeaderClick;

        event EventHandler LineClick;
        event EventHandler ListClick;
        event EventHandler MatrixClick;
        event EventHandler ParameterClick;
        event EventHandler RectangleClick;
        event EventHandler NewRectangleGroupClick;
        event EventHandler TableClick;
        event EventHandler TextBoxClick;
        event EventHandler BookmarkClick;
        event EventHandler HyperlinkClick;
        event EventHandler MatrixEditGroupingClick;
        event EventHandler MatrixHeightChange;
        event EventHandler MatrixWidthChange;

        event EventHandler MergeClick;
        event EventHandler SplitClick;

        /// <summary>
        /// Border style choices, one event per style; which sides get the border comes from the
        /// placement events further down.
        /// </summary>
        event EventHandler NoneBorderClick;
        event EventHandler DashedBorderClick;
        event EventHandler DottedBorderClick;
        event EventHandler DoubleBorderClick;
        event EventHandler GrooveBorderClick;
        event EventHandler InsetBorderClick;
        event EventHandler OutsetBorderClick;
        event EventHandler RidgeBorderClick;
        event EventHandler SolidBorderClick;
        event EventHandler WindowInsetBorderClick;

        /// <summary>
        /// Five fixed outline weights, each its own event, with no free-form weight value on the
        /// event.
        /// </summary>
        event EventHandler OutlineWeight1Click;
        event EventHandler OutlineWeight2Click;
        event EventHandler OutlineWeight3Click;
        event EventHandler OutlineWeight4Click;
        event EventHandler OutlineWeight5Click;

        event EventHandler NoneGradientClick;
        event EventHandler LeftRightGradientClick;
        event EventHandler TopBottomGradientClick;
        event EventHandler DiagonalLeftGradientClick;
        event EventHandler DiagonalRightGradientClick;
        event EventHandler HorizontalCenterGradientClick;
        event EventHandler VerticalCenterGradientClick;

        event EventHandler FillColorClick;
        event EventHandler GradientColorClick;
        event EventHandler OutlineColorClick;

        /// <summary>
        /// Label edits for item, table and matrix raise separate events; the new text is in
        /// ReportItemLabel, TableLabel or MatrixLabel.
        /// </summary>
        event EventHandler ReportItemLabelChanged;
        event EventHandler TableLabelChanged;
        event EventHandler MatrixLabelChanged;

        event EventHandler TableSortAscendingClick;
        event EventHandler TableSortDescendingClick;
        event EventHandler DataRegionFilterClick;
        event EventHandler RectangleRemoveClick;

        event EventHandler ReportPreviewDocumentMapClick;
        event EventHandler ReportPreviewFirstPageClick;
        event EventHandler ReportPreviewFitToWindowClick;
        event EventHandler ReportPreviewLastPageClick;
        event EventHandler ReportPreviewNextPageClick;
        event EventHandler ReportPreviewPageNumberChanged;
        event EventHandler ReportPreviewPageSetupClick;
        event EventHandler ReportPreviewParameterPaneClick;
        event EventHandler ReportPreviewPreviousPageClick;
        event EventHandler ReportPreviewPrintClick;
        event EventHandler ReportPreviewPrintPreviewClick;
        event EventHandler ReportPreviewRefreshClick;
        event EventHandler ReportPreviewSearchClick;

        event EventHandler ReportPreviewZoomClick;
        event EventHandler ViewChangeClick;

        /// <summary>
        /// Subtotal positions for columns and rows, each a separate event including an explicit
        /// none.
        /// </summary>
        event EventHandler ColumnSubtotalsNoneClick;
        event EventHandler ColumnSubtotalsLeftClick;
        event EventHandler ColumnSubtotalsRightClick;
        event EventHandler RowSubtotalsNoneClick;
        event EventHandler RowSubtotalsAboveClick;
        event EventHandler RowSubtotalsBelowClick;

        event EventHandler DeleteTableClick;
        event EventHandler DeleteRowClick;
        event EventHandler DeleteColumnClick;
        event EventHandler InsertRowToAboveClick;
        event EventHandler InsertRowToBelowClick;
        event EventHandler InsertColumnToLeftClick;
        event EventHandler InsertColumnToRightClick;
        event EventHandler ShowHideContactPaneClick;
        event EventHandler ShowHideRepositoryBrowserPaneClick;
        event EventHandler HeightChange;
        event EventHandler WidthChange;
        event EventHandler LaunchSizeDialog;
        event EventHandler TableEditGroupingClick;
        event EventHandler TableHeightChange;
        event EventHandler TableWidthChange;

        /// <summary>
        /// Border placement commands choose which sides or inside lines get a border, separate from
        /// the style events above.
        /// </summary>
        event EventHandler NoBordersClick;
        event EventHandler AllBordersClick;
        event EventHandler OutsideBordersClick;
        event EventHandler InsideBordersClick;
        event EventHandler TopBorderClick;
        event EventHandler BottomBorderClick;
        event EventHandler LeftBorderClick;
        event EventHandler RightBorderClick;
        event EventHandler InsideHorizontalBorderClick;
        event EventHandler InsideVerticalBorderClick;

        event EventHandler TBCanGrowClick;
        event EventHandler TBCanShrinkClick;
        event EventHandler TBAutoClick;
        event EventHandler TBAttributeClick;
        event EventHandler TBElementClick;

        event EventHandler HelpClick;
        event EventHandler ChartTypeClick;
        event EventHandler AddExistingClick;

        #endregion 

        #region Methods
        /// <summary>
        /// Add takes both a name and a label, while Remove takes only the name, so the name is what
        /// identifies an entry for removal and the label is only for display.
        /// </summary>
        void AddDataSourceToRibbon(string dataSourceName, string dataSourceLabel);
        void ClearDataSourceFromRibbon();
        void RemoveDataSourceFromRibbon(string dataSourceName);
        void AddDataSetToRibbon(string dataSetName, string dataSetLabel);
        void ClearDataSetFromRibbon();
        void RemoveDataSetFromRibbon(string dataSetName);

        /// <summary>
        /// Textbox format buttons are switched as a whole through these two calls rather than one
        /// flag per button.
        /// </summary>
        void EnableTextboxFormatButtons();

        void DisableTextboxFormatButtons();

        /// <summary>
        /// Takes a suggested file name and returns a string from the host's save dialog.
        /// </summary>
        string SaveAsFileDialog(string fileName);

        /// <summary>
        /// isDataSource picks which list the new label goes to: true for data sources, false for
        /// data sets.
        /// </summary>
        void UpdateDataSourceSetDisplayName(string dataSourceSetName, string dataSourceSetLabel, bool isDataSource);

#region Chart Related Methods

        // Updates Layouts in Quick Access Section of Ribbon
        void UpdateChartQuickLayoutRibbonBar(string chartType);

        // Updates Styles in Quick Access Section of Ribbon
        void UpdateChartQuickStyleRibbonBar(string chartType);

        // sets selected and collection of charts
        void UpdateChartElementSelectionComboBox(ICollection collection);

        /// <summary>
        /// Resets for the style and layout galleries; the matching Update methods above take a
        /// chart type, while these take no argument.
        /// </summary>
        void ResetToInitialChartStyleRibbonLayout();

        void ResetToInitialChartLayoutRibbonLayout();

        // Enables disables certain ribbon buttons for a Pie or Doughnut Chart Layout Ribbon 
        void EnablePieDoughnutChartLayoutRibbon();

        // Enables disables certain ribbon buttons for a Chart Text Ribbon 
        void EnableChartTextEditingStyleRibbon(bool allowAlignment);

        // Enables disables certain ribbon buttons for a Chart Legend Ribbon 
        void EnableChartLegendStyleRibbon();

        // Enables disables certain ribbon buttons for a Chart Series Ribbon 
        void EnableChartSeriesStyleRibbon();

        // Enables disables certain ribbon buttons for a Chart Selected Line Type Series Ribbon
        // this two types of series have tickmark option
        void EnableChartLineTypeSeriesStyleRibbon();

        // Enables disables certain ribbon buttons for a Chart Selected Pie/Doughnut Type Series 
        // Ribbon - tickmarks are disabled because tick marks are not supported by pie/doughnut chart
        void EnableChartPieDoughnutSeriesStyleRibbon();

        // Enables disables certain ribbon buttons for a Chart PlotArea Ribbon 
        void EnableChartPlotAreaStyleRibbon();

        // Enables disables certain ribbon buttons for a Chart GridLine Ribbon 
        void EnableChartGridLineStyleRibbon();

#endregion

        #region Add-In Related Methods

        /// <summary>
        /// Receives a name and an array of controls for one add-in bar; RemoveAddInRibbonBar takes
        /// no name, so this contract deals with a single add-in bar at a time.
        /// </summary>
        void InitializeAddInRibbonBar(string addInName, UserControl[] addInChunks);
        void RemoveAddInRibbonBar();

        #endregion

        /// <summary>
        /// Selects the header and footer tab; its visibility is set separately through
        /// HeaderFooterTabVisible.
        /// </summary>
        void SelectHeaderFooterTab();

        /// <summary>
        /// Passes the report's access type to the ribbon; which commands it restricts is up to the
        /// implementation.
        /// </summary>
        void ConfigureRestrictionStateType(Constants.ReportAccessType accessType);

        #endregion 
    }
}
