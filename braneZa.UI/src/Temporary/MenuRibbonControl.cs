/*
 * Implements the designer's ribbon interface as a menu strip. BuildMenus creates every top menu
 * and item once, registers each item under a state name in _items, and wires each click to raise
 * one public event, sometimes after a dialog first stores a value into a property. A presenter
 * sets the public properties, which read or write the Checked, Enabled, Visible or Text of named
 * items, and it listens to the events. _reportMenus, _reportLoaded and _displayMode feed
 * UpdateMenus, which enables report menus only while a report is loaded and swaps the design menus
 * for the Preview menu. The data source, data set, chart and add-in submenus are filled at run
 * time by the public methods.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Drawing;
using System.Windows.Forms;
using TorriRa.BusinessLayer.Report;
using TorriRa.UI.Controls;

namespace TorriRa.UI.Temporary
{
    /// <summary>
    /// The designer's ribbon in its plainest form: a menu strip whose items raise the ribbon
    /// events and show the states that the RibbonControlPresenter sets. Values such as fonts,
    /// colours and sizes are asked for in standard dialogs when their item is clicked.
    /// </summary>
    public class MenuRibbonControl : MenuStrip, IRibbonControl
    {
        /// <summary>
        /// Every item made by Add, keyed by its state name. The Checked, Enabled and
        /// SetChecked/SetEnabled helpers and most properties find items here, so an unknown name
        /// throws KeyNotFoundException. Because Add assigns through the indexer, a second Add with
        /// the same name would replace the first entry and leave the first item out of reach.
        /// </summary>
        private readonly Dictionary<string, ToolStripMenuItem> _items = new Dictionary<string, ToolStripMenuItem>();
        /// <summary>
        /// Top menus and single items created with needsReport set. UpdateMenus and
        /// ConfigureRestrictionStateType enable them only while _reportLoaded is true. UpdateMenus
        /// also shows or hides the top-level ones by display mode.
        /// </summary>
        private readonly List<ToolStripMenuItem> _reportMenus = new List<ToolStripMenuItem>();
        /// <summary>
        /// Providers the presenter allows. Any change to this collection re-runs
        /// HandleSupportedDataSourceTypeChanged, which enables only the matching New ... Data
        /// Source items.
        /// </summary>
        private readonly ObservableCollection<DataProviderType> _supportedDataSourceType = new ObservableCollection<DataProviderType>();
        /// <summary>
        /// Page number box inside the Preview menu. It shows _currentPage and raises
        /// ReportPreviewPageNumberChanged when Enter is pressed on an integer.
        /// </summary>
        private readonly ToolStripTextBox _currentPageBox = new ToolStripTextBox();
        /// <summary>
        /// These submenus get their children at run time from the data source, data set, chart and
        /// add-in methods. Children built under them by Sub have no entry in _items, so the state
        /// helpers cannot reach them.
        /// </summary>
        private ToolStripMenuItem _dataSourcesMenu;
        private ToolStripMenuItem _dataSetsMenu;
        private ToolStripMenuItem _chartElementMenu;
        private ToolStripMenuItem _chartLayoutMenu;
        private ToolStripMenuItem _chartStyleMenu;
        private ToolStripMenuItem _addInMenu;
        /// <summary>
        /// The Preview, Header/Footer and Text Box menus are kept in fields so that properties can
        /// switch their visibility directly, without a name lookup.
        /// </summary>
        private ToolStripMenuItem _previewMenu;
        private ToolStripMenuItem _headerFooterMenu;
        private ToolStripMenuItem _textboxMenu;
        /// <summary>
        /// Starts in design view, so the constructor's ReportLoaded call hides the Preview menu
        /// through UpdateMenus.
        /// </summary>
        private Constants.RibbonControlDisplayMode _displayMode = Constants.RibbonControlDisplayMode.DesignerView;
        /// <summary>
        /// ReportLoaded has only a setter, so this field is the one record of whether a report is
        /// loaded. The two header/footer flags keep the last value the presenter set.
        /// </summary>
        private bool _reportLoaded;
        private bool _reportHeaderEnabled;
        private bool _reportFooterEnabled;
        /// <summary>
        /// Last page set through CurrentPage. After each Enter in the page box, the box is reset to
        /// this value.
        /// </summary>
        private int _currentPage;
        /// <summary>
        /// Weight in points and outline style from the last click in the Outline Weight and Outline
        /// Style menus. The table and matrix border getters all return these two fields.
        /// BorderWidthProperty and BorderStyleProperty change only check marks, never these fields.
        /// </summary>
        private double _borderWeight = 1;
        private BorderType _borderType = BorderType.Solid;

        public MenuRibbonControl()
        {
            Dock = DockStyle.Top;
            // BuildMenus has to run first. The handler call and the ReportLoaded setter below both
            // look up items and menus that it creates.
            BuildMenus();
            _supportedDataSourceType.CollectionChanged += HandleSupportedDataSourceTypeChanged;
            // Called once by hand with null arguments, which the handler ignores. The collection
            // is still empty here, so all four data source items start disabled.
            HandleSupportedDataSourceTypeChanged(null, null);
            // Runs UpdateMenus. It disables every needsReport menu and item, hides the Preview
            // menu, and checks Layout rather than Preview.
            ReportLoaded = false;
        }

        #region Menus

        private void BuildMenus()
        {
            // Items appear in creation order. The second argument of Add is the state name that
            // the properties use and must stay unique. The third is the shown text, where & marks
            // the access key. The optional last flag marks items usable only while a report is
            // loaded. File, View, Help and Preview are not report menus, so report-only File items
            // carry the flag themselves.
            ToolStripMenuItem file = Menu("&File", false);
            // Add returns the new item, so shortcut keys are set on it inline.
            Add(file, "New", "&New...", () => Raise(NewClick)).ShortcutKeys = Keys.Control | Keys.N;
            Add(file, "Open", "&Open...", () => Raise(OpenClick)).ShortcutKeys = Keys.Control | Keys.O;
            Add(file, "OpenFromRepository", "Open from &Library...", () => Raise(OpenFromRepositoryClick));
            Add(file, "OpenFromReportServer", "Open from Report &Server...", () => Raise(OpenFromReportServerClick));
            // Save through Close carry the needsReport flag. With no report loaded they are
            // disabled, while New, Open, Import Add-In and Exit stay usable.
            Add(file, "Save", "&Save", () => Raise(SaveClick), true).ShortcutKeys = Keys.Control | Keys.S;
            Add(file, "SaveAs", "Save &As...", () => Raise(SaveAsClick), true);
            Add(file, "SaveAsReportToLibrary", "Save to Library...", () => Raise(SaveAsReportToLibraryClick), true);
            Add(file, "PublishToReportServer", "Publish to Report Server...", () => Raise(PublishToReportServerClick), true);
            Add(file, "ShareEveryone", "Share with Everyone", () => Raise(ShareEveryoneClick), true);
            Add(file, "ShareMyContacts", "Share with My Contacts", () => Raise(ShareMyContactsClick), true);
            Add(file, "ReuseByMe", "Keep for My Reuse", () => Raise(ReuseByMeClick), true);
            Add(file, "ImportAddIn", "Import Add-In...", () => Raise(ImportAddInClick));
            Add(file, "CloseFile", "&Close", () => Raise(CloseFileClick), true);
            Add(file, "Exit", "E&xit", () => Raise(ExitClick));

            // Edit, Insert, Format, Text Box, Table, Chart, Data and Header/Footer are report
            // menus. They are disabled while no report is loaded and hidden in preview mode.
            ToolStripMenuItem edit = Menu("&Edit", true);
            Add(edit, "Undo", "&Undo", () => Raise(UndoClick)).ShortcutKeys = Keys.Control | Keys.Z;
            Add(edit, "Redo", "&Redo", () => Raise(RedoClick)).ShortcutKeys = Keys.Control | Keys.Y;
            Add(edit, "Cut", "Cu&t", () => Raise(CutClick));
            Add(edit, "Copy", "&Copy", () => Raise(CopyClick));
            Add(edit, "Paste", "&Paste", () => Raise(PasteClick));
            Add(edit, "Find", "&Find in Library...", () => Raise(FindClick));
            // The Group item raises two events: GroupClick first, then GrpClick.
            Add(edit, "Group", "&Group", () => { Raise(GroupClick); Raise(GrpClick); });
            Add(edit, "GroupWithData", "Group with Data", () => Raise(GroupWithDataClick));
            Add(edit, "Ungroup", "Ungroup", () => Raise(UngroupClick));
            Add(edit, "Regroup", "Regroup", () => Raise(RegroupClick));
            Add(edit, "NewRectangleGroup", "New Rectangle Group", () => Raise(NewRectangleGroupClick));
            Add(edit, "RectangleRemove", "Remove Rectangle", () => Raise(RectangleRemoveClick));
            Add(edit, "BringForward", "Bring Forward", () => Raise(BringForwardClick));
            Add(edit, "BringToFront", "Bring to Front", () => Raise(BringToFrontClick));
            Add(edit, "SendBackward", "Send Backward", () => Raise(SendBackwardClick));
            Add(edit, "SendToBack", "Send to Back", () => Raise(SendToBackClick));
            Add(edit, "SelectionPane", "Selection Pane", () => Raise(SelectionPaneClick));
            // Dialog items follow one pattern. The dialog edits a property, and the event is
            // raised only when a value was accepted, so a handler reads the new value from that
            // property. Cancel or an invalid entry leaves both the property and the event
            // untouched.
            Add(edit, "ReportItemLabel", "Rename Item...", () => { if (AskText("Name", ReportItemLabel, v => ReportItemLabel = v)) Raise(ReportItemLabelChanged); });

            ToolStripMenuItem insert = Menu("&Insert", true);
            Add(insert, "TextBox", "&Text Box", () => Raise(TextBoxClick));
            Add(insert, "Line", "&Line", () => Raise(LineClick));
            Add(insert, "Rectangle", "&Rectangle", () => Raise(RectangleClick));
            Add(insert, "List", "L&ist", () => Raise(ListClick));
            Add(insert, "Table", "T&able...", () => Raise(TableClick));
            Add(insert, "Matrix", "&Matrix...", () => Raise(MatrixClick));
            Add(insert, "Chart", "&Chart...", () => Raise(ChartClick));
            Add(insert, "ImageDatabase", "Image from &Database", () => Raise(ImageDatabaseClick));
            Add(insert, "ImageExternal", "Image from &File...", () => Raise(ImageExternalClick));
            Add(insert, "Parameter", "&Parameter...", () => Raise(ParameterClick));
            Add(insert, "AddExisting", "Existing Library Item...", () => Raise(AddExistingClick));
            Add(insert, "Bookmark", "&Bookmark...", () => Raise(BookmarkClick));
            Add(insert, "Hyperlink", "&Hyperlink...", () => Raise(HyperlinkClick));
            Add(insert, "AddHeader", "Add Page Header", () => Raise(AddHeaderClick));
            Add(insert, "AddFooter", "Add Page Footer", () => Raise(AddFooterClick));

            ToolStripMenuItem format = Menu("F&ormat", true);
            // ChooseFont stores FontName and FontSize and raises its own two events, so no wrapper
            // lambda is needed here.
            Add(format, "Font", "&Font...", ChooseFont);
            Add(format, "FontColour", "Font &Colour...", () => { if (AskColor(FontColor, c => FontColor = c)) Raise(FontColourClick); });
            Add(format, "IncreaseFontSize", "Increase Font Size", () => Raise(IncreaseFontSizeClick));
            Add(format, "DecreaseFontSize", "Decrease Font Size", () => Raise(DecreaseFontSizeClick));
            Add(format, "Bold", "&Bold", () => Raise(BoldClick));
            Add(format, "Italic", "&Italic", () => Raise(ItalicClick));
            Add(format, "Underline", "&Underline", () => Raise(UnderlineClick));
            Add(format, "Strikethrough", "Strikethrough", () => Raise(StrikethroughClick));
            Add(format, "Overline", "Overline", () => Raise(OverlineClick));
            Add(format, "NoDecoration", "No Decoration", () => Raise(NoDecorationClick));
            // Sub makes a submenu with no state name. Only the children added with Add are
            // registered in _items.
            ToolStripMenuItem align = Sub(format, "&Alignment");
            Add(align, "AlignLeft", "Left", () => Raise(AlignLeftClick));
            Add(align, "AlignCenter", "Center", () => Raise(AlignCenterClick));
            Add(align, "AlignRight", "Right", () => Raise(AlignRightClick));
            Add(align, "AlignGeneral", "General", () => Raise(AlignGeneralClick));
            Add(align, "AlignTop", "Top", () => Raise(AlignTopClick));
            Add(align, "AlignMiddle", "Middle", () => Raise(AlignMiddleClick));
            Add(align, "AlignBottom", "Bottom", () => Raise(AlignBottomClick));
            ToolStripMenuItem direction = Sub(format, "&Direction");
            Add(direction, "LTR", "Left to Right", () => Raise(LTRClick));
            Add(direction, "RTL", "Right to Left", () => Raise(RTLClick));
            Add(direction, "LRTB", "Horizontal Writing", () => Raise(LRTBClick));
            Add(direction, "TBRL", "Vertical Writing", () => Raise(TBRLClick));
            Add(format, "WrapText", "Wrap Text", () => Raise(WrapTextClick));
            Add(format, "ShrinkToText", "Shrink to Fit", () => Raise(ShrinkToFitClick));
            ToolStripMenuItem number = Sub(format, "&Number");
            Add(number, "TextboxFormat", "Format String...", () => { if (AskText("Format", TextFormat, v => TextFormat = v)) Raise(TextboxFormatSelectionChange); });
            Add(number, "ButtonAccounting", "Accounting", () => Raise(ButtonAccountingClick));
            Add(number, "ButtonPercent", "Percent", () => Raise(ButtonPercentClick));
            Add(number, "ButtonComma", "Comma", () => Raise(ButtonCommaClick));
            Add(number, "ButtonIncreaseDecimal", "Increase Decimal", () => Raise(ButtonIncreaseDecimalClick));
            Add(number, "ButtonDecreaseDecimal", "Decrease Decimal", () => Raise(ButtonDecreaseDecimalClick));
            Add(number, "ButtonExpression", "Expression...", () => Raise(ButtonExpressionClick));
            // Fill colour, Height, Width and Size and Position send the selected item's own type
            // in ReportItemTypeEventArgs, from TypeArgs.
            Add(format, "FillColor", "F&ill Colour...", () => { if (AskColor(FillColor, c => FillColor = c)) Raise(FillColorClick, TypeArgs()); });
            Add(format, "GradientColor", "&Gradient Colour...", () => { if (AskColor(EndColor, c => EndColor = c)) Raise(GradientColorClick); });
            ToolStripMenuItem gradient = Sub(format, "Gradient &Type");
            Add(gradient, "NoneGradient", "None", () => Raise(NoneGradientClick));
            Add(gradient, "LeftRightGradient", "Left to Right", () => Raise(LeftRightGradientClick));
            Add(gradient, "TopBottomGradient", "Top to Bottom", () => Raise(TopBottomGradientClick));
            Add(gradient, "DiagonalLeftGradient", "Diagonal Left", () => Raise(DiagonalLeftGradientClick));
            Add(gradient, "DiagonalRightGradient", "Diagonal Right", () => Raise(DiagonalRightGradientClick));
            Add(gradient, "HorizontalCenterGradient", "Horizontal Center", () => Raise(HorizontalCenterGradientClick));
            Add(gradient, "VerticalCenterGradient", "Vertical Center", () => Raise(VerticalCenterGradientClick));
            Add(format, "OutlineColor", "&Outline Colour...", () => { if (AskColor(OutlineColor, c => OutlineColor = c)) Raise(OutlineColorClick); });
            ToolStripMenuItem border = Sub(format, "Outline &Style");
            // Style and weight items store their choice in a field before raising, so a handler
            // can read it back through TableBorderType, MatrixBorderType, TableBorderWeight or
            // MatrixBorderWeight.
            Add(border, "NoOutline", "None", () => { _borderType = BorderType.None; Raise(NoneBorderClick); });
            Add(border, "SolidBorder", "Solid", () => { _borderType = BorderType.Solid; Raise(SolidBorderClick); });
            Add(border, "DashedBorder", "Dashed", () => { _borderType = BorderType.Dashed; Raise(DashedBorderClick); });
            Add(border, "DottedBorder", "Dotted", () => { _borderType = BorderType.Dotted; Raise(DottedBorderClick); });
            Add(border, "DoubleBorder", "Double", () => { _borderType = BorderType.Double; Raise(DoubleBorderClick); });
            Add(border, "GrooveBorder", "Groove", () => { _borderType = BorderType.Groove; Raise(GrooveBorderClick); });
            Add(border, "RidgeBorder", "Ridge", () => { _borderType = BorderType.Ridge; Raise(RidgeBorderClick); });
            Add(border, "InsetBorder", "Inset", () => { _borderType = BorderType.Inset; Raise(InsetBorderClick); });
            Add(border, "WindowInsetBorder", "Window Inset", () => { _borderType = BorderType.WindowInset; Raise(WindowInsetBorderClick); });
            Add(border, "OutsetBorder", "Outset", () => { _borderType = BorderType.Outset; Raise(OutsetBorderClick); });
            ToolStripMenuItem weight = Sub(format, "Outline &Weight");
            // For example, 3 pt stores 3 in _borderWeight. The numbers 1 to 5 in the names
            // OutlineWeight1 to OutlineWeight5 are what BorderWidthProperty matches against, so
            // these names must keep that form.
            Add(weight, "OutlineWeight1", "1 pt", () => { _borderWeight = 1; Raise(OutlineWeight1Click); });
            Add(weight, "OutlineWeight2", "2 pt", () => { _borderWeight = 2; Raise(OutlineWeight2Click); });
            Add(weight, "OutlineWeight3", "3 pt", () => { _borderWeight = 3; Raise(OutlineWeight3Click); });
            Add(weight, "OutlineWeight4", "4 pt", () => { _borderWeight = 4; Raise(OutlineWeight4Click); });
            Add(weight, "OutlineWeight5", "5 pt", () => { _borderWeight = 5; Raise(OutlineWeight5Click); });
            // HeightProperty and WidthProperty are shared with Cell Height and Cell Width in the
            // Table menu. Each dialog opens with whatever value was set last by the presenter or
            // by either dialog.
            Add(format, "Height", "&Height...", () => { if (AskNumber("Height (in)", HeightProperty, v => HeightProperty = v)) Raise(HeightChange, TypeArgs()); });
            Add(format, "Width", "W&idth...", () => { if (AskNumber("Width (in)", WidthProperty, v => WidthProperty = v)) Raise(WidthChange, TypeArgs()); });
            Add(format, "SizeDialog", "Size and Position...", () => Raise(LaunchSizeDialog, TypeArgs()));

            // Kept in a field so TBPropsRibbonBarVisible can show or hide it. It is also a report
            // menu, so UpdateMenus resets its visibility whenever the mode or report state
            // changes.
            _textboxMenu = Menu("Te&xt Box", true);
            Add(_textboxMenu, "TBCanGrow", "Can Grow", () => Raise(TBCanGrowClick));
            Add(_textboxMenu, "TBCanShrink", "Can Shrink", () => Raise(TBCanShrinkClick));
            Add(_textboxMenu, "TBAuto", "Data Output: Auto", () => Raise(TBAutoClick));
            Add(_textboxMenu, "TBAttribute", "Data Output: Attribute", () => Raise(TBAttributeClick));
            Add(_textboxMenu, "TBElement", "Data Output: Element", () => Raise(TBElementClick));

            ToolStripMenuItem table = Menu("T&able", true);
            Add(table, "TableLabel", "Rename Table...", () => { if (AskText("Name", TableLabel, v => TableLabel = v)) Raise(TableLabelChanged); });
            // Table and matrix size items always send their own object type, Table or Matrix,
            // whatever the selection is.
            Add(table, "TableHeight", "Table Height...", () => { if (AskNumber("Height (in)", TableHeightProperty, v => TableHeightProperty = v)) Raise(TableHeightChange, new ReportItemTypeEventArgs(Constants.RdlObjectType.Table)); });
            Add(table, "TableWidth", "Table Width...", () => { if (AskNumber("Width (in)", TableWidthProperty, v => TableWidthProperty = v)) Raise(TableWidthChange, new ReportItemTypeEventArgs(Constants.RdlObjectType.Table)); });
            Add(table, "TableEditGrouping", "Table Grouping...", () => Raise(TableEditGroupingClick));
            Add(table, "MatrixLabel", "Rename Matrix...", () => { if (AskText("Name", MatrixLabel, v => MatrixLabel = v)) Raise(MatrixLabelChanged); });
            Add(table, "MatrixHeight", "Matrix Height...", () => { if (AskNumber("Height (in)", MatrixHeightProperty, v => MatrixHeightProperty = v)) Raise(MatrixHeightChange, new ReportItemTypeEventArgs(Constants.RdlObjectType.Matrix)); });
            Add(table, "MatrixWidth", "Matrix Width...", () => { if (AskNumber("Width (in)", MatrixWidthProperty, v => MatrixWidthProperty = v)) Raise(MatrixWidthChange, new ReportItemTypeEventArgs(Constants.RdlObjectType.Matrix)); });
            Add(table, "MatrixEditGrouping", "Matrix Grouping...", () => Raise(MatrixEditGroupingClick));
            // Row, column, sort, filter, border and subtotal items send HostArgs, so a selected
            // cell resolves to the table or matrix that holds it.
            Add(table, "InsertRowToAbove", "Insert Row Above", () => Raise(InsertRowToAboveClick, HostArgs()));
            Add(table, "InsertRowToBelow", "Insert Row Below", () => Raise(InsertRowToBelowClick, HostArgs()));
            Add(table, "InsertColumnToLeft", "Insert Column Left", () => Raise(InsertColumnToLeftClick, HostArgs()));
            Add(table, "InsertColumnToRight", "Insert Column Right", () => Raise(InsertColumnToRightClick, HostArgs()));
            Add(table, "DeleteRow", "Delete Row", () => Raise(DeleteRowClick, HostArgs()));
            Add(table, "DeleteColumn", "Delete Column", () => Raise(DeleteColumnClick, HostArgs()));
            Add(table, "DeleteTable", "Delete Table", () => Raise(DeleteTableClick));
            Add(table, "Merge", "Merge Cells", () => Raise(MergeClick));
            Add(table, "Split", "Split Cells", () => Raise(SplitClick));
            Add(table, "CellHeight", "Cell Height...", () => { if (AskNumber("Height (in)", HeightProperty, v => HeightProperty = v)) Raise(CellHeightChange); });
            Add(table, "CellWidth", "Cell Width...", () => { if (AskNumber("Width (in)", WidthProperty, v => WidthProperty = v)) Raise(CellWidthChange); });
            Add(table, "TableSortAscending", "Sort Ascending", () => Raise(TableSortAscendingClick, HostArgs()));
            Add(table, "TableSortDescending", "Sort Descending", () => Raise(TableSortDescendingClick, HostArgs()));
            Add(table, "DataRegionFilter", "Filter...", () => Raise(DataRegionFilterClick, HostArgs()));
            ToolStripMenuItem borders = Sub(table, "Borders");
            Add(borders, "NoBorders", "None", () => Raise(NoBordersClick, HostArgs()));
            Add(borders, "AllBorders", "All", () => Raise(AllBordersClick, HostArgs()));
            Add(borders, "OutsideBorders", "Outside", () => Raise(OutsideBordersClick, HostArgs()));
            Add(borders, "InsideBorders", "Inside", () => Raise(InsideBordersClick, HostArgs()));
            Add(borders, "TopBorder", "Top", () => Raise(TopBorderClick, HostArgs()));
            Add(borders, "BottomBorder", "Bottom", () => Raise(BottomBorderClick, HostArgs()));
            Add(borders, "LeftBorder", "Left", () => Raise(LeftBorderClick, HostArgs()));
            Add(borders, "RightBorder", "Right", () => Raise(RightBorderClick, HostArgs()));
            Add(borders, "InsideHorizontalBorder", "Inside Horizontal", () => Raise(InsideHorizontalBorderClick, HostArgs()));
            Add(borders, "InsideVerticalBorder", "Inside Vertical", () => Raise(InsideVerticalBorderClick, HostArgs()));
            ToolStripMenuItem subtotals = Sub(table, "Subtotals");
            Add(subtotals, "ColumnSubtotalsNone", "Columns: None", () => Raise(ColumnSubtotalsNoneClick, HostArgs()));
            Add(subtotals, "ColumnSubtotalsLeft", "Columns: Left", () => Raise(ColumnSubtotalsLeftClick, HostArgs()));
            Add(subtotals, "ColumnSubtotalsRight", "Columns: Right", () => Raise(ColumnSubtotalsRightClick, HostArgs()));
            Add(subtotals, "RowSubtotalsNone", "Rows: None", () => Raise(RowSubtotalsNoneClick, HostArgs()));
            Add(subtotals, "RowSubtotalsAbove", "Rows: Above", () => Raise(RowSubtotalsAboveClick, HostArgs()));
            Add(subtotals, "RowSubtotalsBelow", "Rows: Below", () => Raise(RowSubtotalsBelowClick, HostArgs()));

            ToolStripMenuItem chart = Menu("&Chart", true);
            Add(chart, "ChartType", "Chart Type...", () => Raise(ChartTypeClick));
            Add(chart, "ChangeDataSource", "Chart Data...", () => Raise(ChangeDataSourceClick));
            // Selected Element, Quick Layout and Quick Style start empty.
            // UpdateChartElementSelectionComboBox, UpdateChartQuickLayoutRibbonBar and
            // UpdateChartQuickStyleRibbonBar fill them.
            _chartElementMenu = Sub(chart, "Selected Element");
            Add(chart, "ChartFormatElement", "Format Selected Element...", () => Raise(ChartFormatElementClick));
            _chartLayoutMenu = Sub(chart, "Quick Layout");
            _chartStyleMenu = Sub(chart, "Quick Style");
            ToolStripMenuItem title = Sub(chart, "Title");
            // ResetToInitialChartLayoutRibbonLayout and EnablePieDoughnutChartLayoutRibbon pick
            // chart layout items by the name prefixes Title, Legend, Label and Gridlines, and
            // TitleAxis and LabelAxis for axes. A new chart item must follow these prefixes to be
            // included.
            Add(title, "TitleNone", "None", () => Raise(TitleNoneClick));
            Add(title, "TitleAbove", "Above Chart", () => Raise(TitleAboveClick));
            Add(title, "TitleOptions", "Options...", () => Raise(TitleOptionsClick));
            ToolStripMenuItem legend = Sub(chart, "Legend");
            Add(legend, "LegendNone", "None", () => Raise(LegendNoneClick));
            Add(legend, "LegendRight", "Right", () => Raise(LegendRightClick));
            Add(legend, "LegendTop", "Top", () => Raise(LegendTopClick));
            Add(legend, "LegendLeft", "Left", () => Raise(LegendLeftClick));
            Add(legend, "LegendBottom", "Bottom", () => Raise(LegendBottomClick));
            Add(legend, "LegendOverlay", "Overlay Right", () => Raise(LegendOverlayClick));
            Add(legend, "LegendOptions", "Options...", () => Raise(LegendOptionsClick));
            ToolStripMenuItem labels = Sub(chart, "Data Labels");
            Add(labels, "LabelNone", "None", () => Raise(LabelNoneClick));
            Add(labels, "LabelCenter", "Center", () => Raise(LabelCenterClick));
            Add(labels, "LabelLeft", "Left", () => Raise(LabelLeftClick));
            Add(labels, "LabelRight", "Right", () => Raise(LabelRightClick));
            Add(labels, "LabelAbove", "Above", () => Raise(LabelAboveClick));
            Add(labels, "LabelBelow", "Below", () => Raise(LabelBelowClick));
            Add(labels, "LabelOptions", "Options...", () => Raise(LabelOptionsClick));
            ToolStripMenuItem axisTitles = Sub(chart, "Axis Titles");
            Add(axisTitles, "TitleAxisHNone", "Horizontal: None", () => Raise(TitleAxisHNoneClick));
            Add(axisTitles, "TitleAxisHBelow", "Horizontal: Below Axis", () => Raise(TitleAxisHBelowClick));
            Add(axisTitles, "TitleAxisHOptions", "Horizontal: Options...", () => Raise(TitleAxisHOptionsClick));
            Add(axisTitles, "TitleAxisVNone", "Vertical: None", () => Raise(TitleAxisVNoneClick));
            Add(axisTitles, "TitleAxisVVertical", "Vertical: Rotated", () => Raise(TitleAxisVVerticalClick));
            Add(axisTitles, "TitleAxisVOptions", "Vertical: Options...", () => Raise(TitleAxisVOptionsClick));
            ToolStripMenuItem axes = Sub(chart, "Axes");
            Add(axes, "LabelAxisHNone", "Horizontal: None", () => Raise(LabelAxisHNoneClick));
            Add(axes, "LabelAxisHDefault", "Horizontal: Default", () => Raise(LabelAxisHDefaultClick));
            Add(axes, "LabelAxisHWithout", "Horizontal: Without Labels", () => Raise(LabelAxisHWithoutClick));
            Add(axes, "LabelAxisHReverse", "Horizontal: Reversed", () => Raise(LabelAxisHReverseClick));
            Add(axes, "LabelAxisHOptions", "Horizontal: Options...", () => Raise(LabelAxisHOptionsClick));
            Add(axes, "LabelAxisVNone", "Vertical: None", () => Raise(LabelAxisVNoneClick));
            Add(axes, "LabelAxisVDefault", "Vertical: Default", () => Raise(LabelAxisVDefaultClick));
            Add(axes, "LabelAxisVWithout", "Vertical: Without Labels", () => Raise(LabelAxisVWithoutClick));
            Add(axes, "LabelAxisVLog", "Vertical: Log Scale", () => Raise(LabelAxisVLogClick));
            Add(axes, "LabelAxisVOptions", "Vertical: Options...", () => Raise(LabelAxisVOptionsClick));
            ToolStripMenuItem gridlines = Sub(chart, "Gridlines");
            Add(gridlines, "GridlinesHNone", "Horizontal: None", () => Raise(GridlinesHNoneClick));
            Add(gridlines, "GridlinesHMajor", "Horizontal: Major", () => Raise(GridlinesHMajorClick));
            Add(gridlines, "GridlinesHMinor", "Horizontal: Minor", () => Raise(GridlinesHMinorClick));
            Add(gridlines, "GridlinesHBoth", "Horizontal: Major and Minor", () => Raise(GridlinesHBothClick));
            Add(gridlines, "GridlinesHInterlacedOn", "Horizontal: Interlaced", () => Raise(GridlinesHInterlacedOnClick));
            Add(gridlines, "GridlinesHInterlacedOff", "Horizontal: Not Interlaced", () => Raise(GridlinesHInterlacedOffClick));
            Add(gridlines, "GridlinesHOptions", "Horizontal: Options...", () => Raise(GridlinesHOptionsClick));
            Add(gridlines, "GridlinesVNone", "Vertical: None", () => Raise(GridlinesVNoneClick));
            Add(gridlines, "GridlinesVMajor", "Vertical: Major", () => Raise(GridlinesVMajorClick));
            Add(gridlines, "GridlinesVMinor", "Vertical: Minor", () => Raise(GridlinesVMinorClick));
            Add(gridlines, "GridlinesVBoth", "Vertical: Major and Minor", () => Raise(GridlinesVBothClick));
            Add(gridlines, "GridlinesVInterlacedOn", "Vertical: Interlaced", () => Raise(GridlinesVInterlacedOnClick));
            Add(gridlines, "GridlinesVInterlacedOff", "Vertical: Not Interlaced", () => Raise(GridlinesVInterlacedOffClick));
            Add(gridlines, "GridlinesVOptions", "Vertical: Options...", () => Raise(GridlinesVOptionsClick));

            ToolStripMenuItem data = Menu("&Data", true);
            // Each of these four items is enabled only while its provider is in
            // SupportedDataSourceType. Report state does not touch them, though the Data menu
            // around them is disabled with no report.
            Add(data, "SqlDataSource", "New SQL Server Data Source...", () => Raise(SqlDataSourceClick));
            Add(data, "OLEDBDataSource", "New OLE DB Data Source...", () => Raise(OLEDBDataSourceClick));
            Add(data, "OracleDataSource", "New Oracle Data Source...", () => Raise(OracleDataSourceClick));
            Add(data, "OdbcDataSource", "New ODBC Data Source...", () => Raise(OdbcDataSourceClick));
            Add(data, "DataSet", "New Data Set...", () => Raise(DataSetClick));
            // Filled by AddDataSourceToRibbon and AddDataSetToRibbon. Their children are found by
            // Name within the submenu, not through _items.
            _dataSourcesMenu = Sub(data, "Data Sources");
            _dataSetsMenu = Sub(data, "Data Sets");
            Add(data, "DatasetsPane", "Data Sets Pane", () => Raise(DataFieldPaneClick));

            _headerFooterMenu = Menu("&Header/Footer", true);
            Add(_headerFooterMenu, "RemoveHeader", "Remove Page Header", () => Raise(RemoveHeaderClick));
            Add(_headerFooterMenu, "RemoveFooter", "Remove Page Footer", () => Raise(RemoveFooterClick));
            Add(_headerFooterMenu, "HeaderHeight", "Header Height...", () => { if (AskNumber("Height (in)", HeaderHeight, v => HeaderHeight = v)) Raise(HeaderSizeChange); });
            Add(_headerFooterMenu, "FooterHeight", "Footer Height...", () => { if (AskNumber("Height (in)", FooterHeight, v => FooterHeight = v)) Raise(FooterSizeChange); });
            // These four items act as toggles. The check mark flips before the event is raised, so
            // a handler reads the new state from the matching Checked property.
            Add(_headerFooterMenu, "PrintHeaderFirstPage", "Header on First Page", () => { PrintHeaderFirstPageChecked = !PrintHeaderFirstPageChecked; Raise(PrintHeaderFirstPageClick); });
            Add(_headerFooterMenu, "PrintHeaderLastPage", "Header on Last Page", () => { PrintHeaderLastPageChecked = !PrintHeaderLastPageChecked; Raise(PrintHeaderLastPageClick); });
            Add(_headerFooterMenu, "PrintFooterFirstPage", "Footer on First Page", () => { PrintFooterFirstPageChecked = !PrintFooterFirstPageChecked; Raise(PrintFooterFirstPageClick); });
            Add(_headerFooterMenu, "PrintFooterLastPage", "Footer on Last Page", () => { PrintFooterLastPageChecked = !PrintFooterLastPageChecked; Raise(PrintFooterLastPageClick); });

            ToolStripMenuItem view = Menu("&View", false);
            // View items raise ViewChangeClick with the string Layout or Preview as sender instead
            // of this control, so handlers read the requested view from the sender. Both items
            // need a report.
            Add(view, "LayoutView", "&Layout", () => Raise(ViewChangeClick, "Layout"), true);
            Add(view, "Preview", "&Preview", () => Raise(ViewChangeClick, "Preview"), true).ShortcutKeys = Keys.F5;
            Add(view, "ContactListPane", "&Contacts", () => Raise(ShowHideContactPaneClick));
            Add(view, "RepositoryBrowserPane", "Library &Browser", () => Raise(ShowHideRepositoryBrowserPaneClick));

            // Not a report menu, so it stays enabled with no report loaded. UpdateMenus still
            // hides it in design view.
            _previewMenu = Menu("&Preview", false);
            Add(_previewMenu, "ReportPreviewFirstPage", "First Page", () => Raise(ReportPreviewFirstPageClick));
            Add(_previewMenu, "ReportPreviewPreviousPage", "Previous Page", () => Raise(ReportPreviewPreviousPageClick));
            Add(_previewMenu, "ReportPreviewNextPage", "Next Page", () => Raise(ReportPreviewNextPageClick));
            Add(_previewMenu, "ReportPreviewLastPage", "Last Page", () => Raise(ReportPreviewLastPageClick));
            // The page box goes straight into the drop-down, not through Add, so it has no state
            // name. CurrentPage and CurrentPageTextBoxEnabled reach it through the field.
            _currentPageBox.KeyDown += HandleCurrentPageKeyDown;
            _previewMenu.DropDownItems.Add(_currentPageBox);
            Add(_previewMenu, "ReportPreviewFind", "Find...", () => Raise(ReportPreviewSearchClick));
            Add(_previewMenu, "ReportPreviewZoom", "Zoom...", () => Raise(ReportPreviewZoomClick));
            Add(_previewMenu, "ReportPreviewFitToWindow", "Fit to Window", () => Raise(ReportPreviewFitToWindowClick));
            Add(_previewMenu, "ReportPreviewDocumentMap", "Document Map", () => Raise(ReportPreviewDocumentMapClick));
            Add(_previewMenu, "ReportPreviewParametersPane", "Parameters", () => Raise(ReportPreviewParameterPaneClick));
            Add(_previewMenu, "ReportPreviewPrintPreview", "Print Layout", () => Raise(ReportPreviewPrintPreviewClick));
            Add(_previewMenu, "ReportPreviewPageSetup", "Page Setup...", () => Raise(ReportPreviewPageSetupClick));
            Add(_previewMenu, "ReportPreviewPrint", "Print...", () => Raise(ReportPreviewPrintClick));
            Add(_previewMenu, "ReportPreviewRefresh", "Refresh", () => Raise(ReportPreviewRefreshClick));

            // Starts hidden. UpdateMenus skips this menu's visibility, so only
            // InitializeAddInRibbonBar and RemoveAddInRibbonBar show or hide it. Its enabled state
            // still follows the loaded report.
            _addInMenu = Menu("Add-&In", true);
            _addInMenu.Visible = false;

            ToolStripMenuItem help = Menu("&Help", false);
            Add(help, "Help", "&Help", () => Raise(HelpClick)).ShortcutKeys = Keys.F1;
            Add(help, "AboutBox", "&About...", () => Raise(AboutBoxClick));
        }

        private ToolStripMenuItem Menu(string text, bool needsReport)
        {
            ToolStripMenuItem menu = new ToolStripMenuItem(text);
            // Top menus go on this strip, so their Owner is this control. UpdateMenus relies on
            // that to tell them apart from items inside drop-downs.
            Items.Add(menu);
            if (needsReport)
                _reportMenus.Add(menu);
            return menu;
        }

        private static ToolStripMenuItem Sub(ToolStripMenuItem parent, string text)
        {
            // The child is unnamed. Callers that need to find it later set Name themselves, as the
            // data source and data set methods do.
            ToolStripMenuItem menu = new ToolStripMenuItem(text);
            parent.DropDownItems.Add(menu);
            return menu;
        }

        private ToolStripMenuItem Add(ToolStripMenuItem parent, string name, string text, Action click)
        {
            // Short form for items that stay usable with no report loaded.
            return Add(parent, name, text, click, false);
        }

        /// <summary>
        /// Adds an item under its state name. Items marked needsReport are usable only while a
        /// report is loaded.
        /// </summary>
        private ToolStripMenuItem Add(ToolStripMenuItem parent, string name, string text, Action click, bool needsReport)
        {
            // Name is both the _items key and the key ToolStripItemCollection lookups use. The
            // click handler drops sender and arguments and just runs the given action.
            ToolStripMenuItem item = new ToolStripMenuItem(text);
            item.Name = name;
            item.Click += (sender, e) => click();
            parent.DropDownItems.Add(item);
            // Indexer assignment replaces an existing entry rather than throwing on a repeated
            // name.
            _items[name] = item;
            // Single items are tracked next to top menus, so UpdateMenus enables or disables them
            // too. It changes their visibility only if they sit directly on this strip.
            if (needsReport)
                _reportMenus.Add(item);
            return item;
        }

        private bool Checked(string name)
        {
            // The state helpers below look up an item by name and read or write its Checked or
            // Enabled flag. Nothing is cached, so a property getter always reflects the item as it
            // is now.
            return _items[name].Checked;
        }

        private void SetChecked(string name, bool value)
        {
            _items[name].Checked = value;
        }

        private bool Enabled(string name)
        {
            return _items[name].Enabled;
        }

        private void SetEnabled(string name, bool value)
        {
            _items[name].Enabled = value;
        }

        private void Raise(EventHandler handler)
        {
            // Raise overloads fill in this control as sender and EventArgs.Empty as arguments when
            // these are not given.
            Raise(handler, this, EventArgs.Empty);
        }

        private void Raise(EventHandler handler, EventArgs e)
        {
            Raise(handler, this, e);
        }

        private void Raise(EventHandler handler, object sender)
        {
            Raise(handler, sender, EventArgs.Empty);
        }

        private static void Raise(EventHandler handler, object sender, EventArgs e)
        {
            // When no handler is attached, nothing is called, so clicks on unused items are
            // no-ops.
            if (handler != null)
                handler(sender, e);
        }

        /// <summary>
        /// Arguments naming the selection's container when it is a table or matrix, else the
        /// selected item.
        /// </summary>
        private ReportItemTypeEventArgs HostArgs()
        {
            // For example, a text box in a table cell has SelectedHostItemType Table, so the
            // arguments carry Table. A free-standing text box has host type None, so its own type
            // is sent.
            return new ReportItemTypeEventArgs(SelectedHostItemType != Constants.RdlObjectType.None ? SelectedHostItemType : SelectedReportItemType);
        }

        private ReportItemTypeEventArgs TypeArgs()
        {
            // Always the selected item's own type, even when it sits inside a table or matrix.
            return new ReportItemTypeEventArgs(SelectedReportItemType);
        }

        private void ChooseFont()
        {
            using (FontDialog dialog = new FontDialog())
            {
                // Seeds the dialog from the properties. An empty or null FontName falls back to
                // the default control font's family, and a FontSize of 0 or less falls back to 10
                // points.
                dialog.Font = new Font(string.IsNullOrEmpty(FontName) ? Control.DefaultFont.FontFamily.Name : FontName, FontSize > 0 ? FontSize : 10);
                if (dialog.ShowDialog(FindForm()) == DialogResult.OK)
                {
                    FontName = dialog.Font.FontFamily.Name;
                    // FontSize is an int, so points are rounded with Math.Round, which rounds
                    // halves to even: 10.5 gives 10 and 11.5 gives 12.
                    FontSize = (int)Math.Round(dialog.Font.SizeInPoints);
                    // Both properties are stored before either event fires, and the font event
                    // comes before the size event. Cancel raises neither.
                    Raise(FontSelectionChange);
                    Raise(FontSizeSelectionChange);
                }
            }
        }

        private bool AskColor(Color current, Action<Color> store)
        {
            using (ColorDialog dialog = new ColorDialog())
            {
                // Starts from the current colour. The picked colour is stored only on OK, and the
                // result tells the caller whether to raise its event.
                dialog.Color = current;
                if (dialog.ShowDialog(FindForm()) != DialogResult.OK)
                    return false;
                store(dialog.Color);
                return true;
            }
        }

        private bool AskNumber(string caption, double current, Action<double> store)
        {
            // value is shared by the two lambdas. AskText calls the validator first, which parses
            // into value, and then store, which ignores its string and passes the parsed value on.
            // This only works because AskText validates before it stores.
            double value = 0;
            // Shown and parsed in the current culture with NumberStyles.Float, which allows a
            // sign, a decimal point and an exponent but no group separators. In an English culture
            // "1.5" gives 1.5, while "1,000" fails, so nothing is stored and no event fires.
            return AskText(caption, current.ToString(System.Globalization.CultureInfo.CurrentCulture),
                v => store(value), v => double.TryParse(v, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.CurrentCulture, out value));
        }

        private bool AskText(string caption, string current, Action<string> store)
        {
            // Accepts any text, including an empty string, which is then stored as is.
            return AskText(caption, current, store, v => true);
        }

        /// <summary>
        /// Asks for one value in a small dialog; the value is stored only when it is accepted.
        /// </summary>
        private bool AskText(string caption, string current, Action<string> store, Func<string, bool> isValid)
        {
            // The dialog is built fresh for each call and disposed at the end. No value carries
            // over between calls.
            using (Form form = new Form())
            using (TextBox box = new TextBox())
            using (Button ok = new Button())
            using (Button cancel = new Button())
            {
                form.Text = caption;
                form.FormBorderStyle = FormBorderStyle.FixedDialog;
                form.MinimizeBox = false;
                form.MaximizeBox = false;
                form.StartPosition = FormStartPosition.CenterParent;
                // Fixed 260 by 64 client area. The text box spans the top row, and OK and Cancel
                // sit at the bottom right.
                form.ClientSize = new Size(260, 64);
                box.SetBounds(8, 8, 244, 20);
                // A null current value shows as an empty box.
                box.Text = current ?? string.Empty;
                ok.Text = "OK";
                ok.DialogResult = DialogResult.OK;
                ok.SetBounds(96, 36, 75, 23);
                cancel.Text = "Cancel";
                cancel.DialogResult = DialogResult.Cancel;
                cancel.SetBounds(177, 36, 75, 23);
                form.Controls.AddRange(new Control[] { box, ok, cancel });
                // AcceptButton and CancelButton map Enter to OK and Escape to Cancel. Each
                // button's DialogResult closes the modal dialog with that result.
                form.AcceptButton = ok;
                form.CancelButton = cancel;
                // FindForm gives the window holding this strip as owner, so the dialog centres on
                // it. A value the validator rejects returns false exactly like Cancel, with no
                // message, and store is never called.
                if (form.ShowDialog(FindForm()) != DialogResult.OK || !isValid(box.Text))
                    return false;
                store(box.Text);
                return true;
            }
        }

        private string AskFile(FileDialog dialog, string filter)
        {
            // Takes ownership of the dialog and disposes it. It returns an empty string rather
            // than null when the user cancels.
            using (dialog)
            {
                // The filter is description|patterns pairs joined by |, with patterns separated by
                // semicolons.
                dialog.Filter = filter;
                return dialog.ShowDialog(FindForm()) == DialogResult.OK ? dialog.FileName : string.Empty;
            }
        }

        private void HandleCurrentPageKeyDown(object sender, KeyEventArgs e)
        {
            int page;
            // Only Enter on integer text does anything. Other keys, or text such as "abc", leave
            // the box as typed and raise nothing.
            if (e.KeyCode == Keys.Enter && int.TryParse(_currentPageBox.Text, out page))
            {
                Raise(ReportPreviewPageNumberChanged, new PageNumberChangeEventArgs(page));
                // Resets the box to _currentPage after the event. For example, with page 3 shown
                // the user types 7: if the handler sets CurrentPage to 7 the box shows 7, and if
                // it does not, the box goes back to 3.
                _currentPageBox.Text = _currentPage.ToString();
            }
        }

        private void HandleSupportedDataSourceTypeChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Re-evaluates all four items on any change. Adding only DataProviderType.SQL enables
            // New SQL Server Data Source and leaves the other three disabled, and clearing the
            // collection disables all four.
            SetEnabled("SqlDataSource", _supportedDataSourceType.Contains(DataProviderType.SQL));
            SetEnabled("OLEDBDataSource", _supportedDataSourceType.Contains(DataProviderType.OLEDB));
            SetEnabled("OracleDataSource", _supportedDataSourceType.Contains(DataProviderType.ORACLE));
            SetEnabled("OdbcDataSource", _supportedDataSourceType.Contains(DataProviderType.ODBC));
        }

        /// <summary>
        /// Design menus are shown in design view, the preview menu in preview.
        /// </summary>
        private void UpdateMenus()
        {
            // Every mode other than ReportPreview counts as design.
            bool design = _displayMode != Constants.RibbonControlDisplayMode.ReportPreview;
            foreach (ToolStripMenuItem menu in _reportMenus)
            {
                // Items and menus share one rule: usable only while a report is loaded.
                menu.Enabled = _reportLoaded;
                // Only menus that sit on this strip change visibility, so report-only File items
                // keep their place and just follow _reportLoaded. Header/Footer and Text Box are
                // included, so any visibility set through HeaderFooterTabVisible or
                // TBPropsRibbonBarVisible is reset on each mode or report change.
                if (menu.Owner == this && menu != _addInMenu)
                    menu.Visible = design;
            }
            // The Preview menu is not in _reportMenus, so it is switched here, opposite to the
            // design menus.
            _previewMenu.Visible = !design;
            // The two View items act as a radio pair tied to the mode.
            SetChecked("LayoutView", design);
            SetChecked("Preview", !design);
        }

        #endregion

        #region Properties

        /// <summary>
        /// Write-only. Each set re-applies UpdateMenus.
        /// </summary>
        public bool ReportLoaded
        {
            set
            {
                _reportLoaded = value;
                UpdateMenus();
            }
        }

        /// <summary>
        /// Plain values that the presenter fills from the selection and the dialogs edit. Setting
        /// them changes no menu item.
        /// </summary>
        public Color EndColor { get; set; }
        public Color FillColor { get; set; }
        public Color FontColor { get; set; }
        public Color OutlineColor { get; set; }
        /// <summary>
        /// The presenter should set FontSize and FontName before Font... is clicked. Otherwise the
        /// dialog falls back to 10 points and the default control font.
        /// </summary>
        public int FontSize { get; set; }
        public double HeightProperty { get; set; }
        public double WidthProperty { get; set; }
        public double MatrixHeightProperty { get; set; }
        public double MatrixWidthProperty { get; set; }
        public double TableHeightProperty { get; set; }
        public double TableWidthProperty { get; set; }
        public string FontName { get; set; }
        public string ReportItemLabel { get; set; }
        public string MatrixLabel { get; set; }
        public string TableLabel { get; set; }

        /// <summary>
        /// Each read opens a modal file dialog and returns the chosen path, or an empty string on
        /// Cancel. Read these properties once per command.
        /// </summary>
        public string OpenPictureFileName
        {
            get { return AskFile(new OpenFileDialog(), "Images|*.bmp;*.gif;*.jpg;*.jpeg;*.png|All files|*.*"); }
        }

        public string OpenReportFileName
        {
            get { return AskFile(new OpenFileDialog(), "Reports (*.rdl)|*.rdl|All files|*.*"); }
        }

        public string ImportAddInFileName
        {
            get { return AskFile(new OpenFileDialog(), "Add-in packages|*.zip|All files|*.*"); }
        }

        public bool ReportItemLabelEnabled
        {
            // Enabled-state properties read the item's own Enabled flag, so they also reflect
            // changes made by UpdateMenus or the chart methods.
            get { return Enabled("ReportItemLabel"); }
            set { SetEnabled("ReportItemLabel", value); }
        }

        /// <summary>
        /// Set when a Selected Element child is clicked, just before ChartSelectedSubPartChange
        /// fires.
        /// </summary>
        public object CurrentSelectedChartSubPart { get; set; }

        public bool IsFormatToElementButtonEnable
        {
            get { return Enabled("ChartFormatElement"); }
            set { SetEnabled("ChartFormatElement", value); }
        }

        /// <summary>
        /// Read by HostArgs and TypeArgs to tag events with the selection's object type.
        /// </summary>
        public Constants.RdlObjectType SelectedReportItemType { get; set; }
        public Constants.RdlObjectType SelectedHostItemType { get; set; }

        public Constants.RibbonControlDisplayMode DisplayMode
        {
            get { return _displayMode; }
            set
            {
                // The field is set before UpdateMenus runs, so UpdateMenus sees the new mode when
                // it swaps design menus and the Preview menu and sets the Layout/Preview checks.
                _displayMode = value;
                UpdateMenus();
            }
        }

        public bool ReportPreviewTabVisible
        {
            // Direct visibility. The next UpdateMenus sets the Preview menu back to match the
            // display mode.
            get { return _previewMenu.Visible; }
            set { _previewMenu.Visible = value; }
        }

        public bool HeaderFooterTabVisible
        {
            get { return _headerFooterMenu.Visible; }
            set { _headerFooterMenu.Visible = value; }
        }

        public ObservableCollection<DataProviderType> SupportedDataSourceType
        {
            // Get-only. The presenter edits the collection in place, and each edit updates the
            // four New ... Data Source items.
            get { return _supportedDataSourceType; }
        }

        /// <summary>
        /// Checks the weight item that matches the selection's border; an expression matches none.
        /// </summary>
        public TorriRa.RDL.BorderWidth BorderWidthProperty
        {
            set
            {
                // A Source starting with "=" is an expression, and an expression maps to 0 points,
                // which checks no item.
                bool isExpression = value.Default.Source != null && value.Default.Source.StartsWith("=");
                // Points are rounded to the nearest whole number with halves to even. For example,
                // 2.4 pt and 2.5 pt both give 2, 0.5 pt gives 0, and 6 pt gives 6, which checks
                // nothing.
                double points = isExpression ? 0 : Math.Round(value.Default.Value.Points);
                // Each weight item is set, so the matching one is checked and every other is
                // cleared.
                for (int weight = 1; weight <= 5; weight++)
                    SetChecked("OutlineWeight" + weight, points == weight);
            }
        }

        public TorriRa.RDL.BorderStyle BorderStyleProperty
        {
            set
            {
                // A null Source becomes empty text, which matches no item, so every style item
                // ends up unchecked.
                string style = value.Default.Source ?? string.Empty;
                // Walks every item in the Outline Style drop-down, which is the owner of the None
                // item, including any item without a state name.
                foreach (ToolStripItem item in _items["NoOutline"].Owner.Items)
                {
                    ToolStripMenuItem menuItem = item as ToolStripMenuItem;
                    if (menuItem != null)
                        menuItem.Checked = string.Equals(menuItem.Text.Replace(" ", string.Empty), style, StringComparison.OrdinalIgnoreCase);
                }
            }
        }

        /// <summary>
        /// Table and matrix share the last style and weight picked in the Format menu.
        /// </summary>
        public double TableBorderWeight { get { return _borderWeight; } }
        public double MatrixBorderWeight { get { return _borderWeight; } }
        public BorderType TableBorderType { get { return _borderType; } }
        public BorderType MatrixBorderType { get { return _borderType; } }

        public bool ReportHeaderEnabled
        {
            get { return _reportHeaderEnabled; }
            set
            {
                _reportHeaderEnabled = value;
                // Add Page Header and Remove Page Header are kept opposite, and the height and
                // first/last page items need a header. Setting true disables Add and enables the
                // other four.
                SetEnabled("AddHeader", !value);
                SetEnabled("RemoveHeader", value);
                SetEnabled("HeaderHeight", value);
                SetEnabled("PrintHeaderFirstPage", value);
                SetEnabled("PrintHeaderLastPage", value);
            }
        }

        public bool ReportFooterEnabled
        {
            get { return _reportFooterEnabled; }
            set
            {
                // Same pattern as the header: with a footer present only Remove, Footer Height and
                // the first/last page toggles are usable.
                _reportFooterEnabled = value;
                SetEnabled("AddFooter", !value);
                SetEnabled("RemoveFooter", value);
                SetEnabled("FooterHeight", value);
                SetEnabled("PrintFooterFirstPage", value);
                SetEnabled("PrintFooterLastPage", value);
            }
        }

        /// <summary>
        /// Hides or shows only the None style item. Its siblings stay as they are.
        /// </summary>
        public bool NoOutlineButtonVisible { set { _items["NoOutline"].Visible = value; } }

        /// <summary>
        /// Check-state properties for single items. Setting them only moves the check mark and
        /// raises no event.
        /// </summary>
        public bool AlignLeftChecked { get { return Checked("AlignLeft"); } set { SetChecked("AlignLeft", value); } }
        public bool AlignCenterChecked { get { return Checked("AlignCenter"); } set { SetChecked("AlignCenter", value); } }
        public bool AlignRightChecked { get { return Checked("AlignRight"); } set { SetChecked("AlignRight", value); } }
        public bool AlignGeneralChecked { get { return Checked("AlignGeneral"); } set { SetChecked("AlignGeneral", value); } }
        public bool AlignTopChecked { get { return Checked("AlignTop"); } set { SetChecked("AlignTop", value); } }
        public bool AlignMiddleChecked { get { return Checked("AlignMiddle"); } set { SetChecked("AlignMiddle", value); } }
        public bool AlignBottomChecked { get { return Checked("AlignBottom"); } set { SetChecked("AlignBottom", value); } }
        public bool LTRChecked { get { return Checked("LTR"); } set { SetChecked("LTR", value); } }
        public bool RTLChecked { get { return Checked("RTL"); } set { SetChecked("RTL", value); } }
        public bool LRTBChecked { get { return Checked("LRTB"); } set { SetChecked("LRTB", value); } }
        public bool TBRLChecked { get { return Checked("TBRL"); } set { SetChecked("TBRL", value); } }
        public bool WrapTextChecked { get { return Checked("WrapText"); } set { SetChecked("WrapText", value); } }
        public bool ShrinkToTextChecked { get { return Checked("ShrinkToText"); } set { SetChecked("ShrinkToText", value); } }
        /// <summary>
        /// Edited by Format String.... TextboxFormatSelectionChange follows only when the dialog
        /// was accepted.
        /// </summary>
        public string TextFormat { get; set; }

        public bool CutButtonEnabled { get { return Enabled("Cut"); } set { SetEnabled("Cut", value); } }
        public bool CopyButtonEnabled { get { return Enabled("Copy"); } set { SetEnabled("Copy", value); } }
        public bool PasteButtonEnabled { get { return Enabled("Paste"); } set { SetEnabled("Paste", value); } }
        public bool DatasetsPaneChecked { get { return Checked("DatasetsPane"); } set { SetChecked("DatasetsPane", value); } }
        /// <summary>
        /// Names of the data source or data set whose item was clicked last. The click handlers set
        /// them before raising the edit events, and the Text properties below use them as lookup
        /// keys.
        /// </summary>
        public string SelectedDataSourceButtonName { get; set; }
        public string SelectedDataSetButtonName { get; set; }

        public string SelectedDataSourceButtonText
        {
            // With a null name, or a name no child has, the getter returns null and the setter
            // does nothing.
            get { return ItemText(_dataSourcesMenu, SelectedDataSourceButtonName); }
            set { SetItemText(_dataSourcesMenu, SelectedDataSourceButtonName, value); }
        }

        public string SelectedDataSetButtonText
        {
            get { return ItemText(_dataSetsMenu, SelectedDataSetButtonName); }
            set { SetItemText(_dataSetsMenu, SelectedDataSetButtonName, value); }
        }

        /// <summary>
        /// Edited by Header Height... and Footer Height...; the size events follow only an accepted
        /// value.
        /// </summary>
        public double FooterHeight { get; set; }
        public double HeaderHeight { get; set; }
        public bool PrintHeaderFirstPageChecked { get { return Checked("PrintHeaderFirstPage"); } set { SetChecked("PrintHeaderFirstPage", value); } }
        public bool PrintHeaderLastPageChecked { get { return Checked("PrintHeaderLastPage"); } set { SetChecked("PrintHeaderLastPage", value); } }
        public bool PrintFooterFirstPageChecked { get { return Checked("PrintFooterFirstPage"); } set { SetChecked("PrintFooterFirstPage", value); } }
        public bool PrintFooterLastPageChecked { get { return Checked("PrintFooterLastPage"); } set { SetChecked("PrintFooterLastPage", value); } }

        public bool BoldChecked { get { return Checked("Bold"); } set { SetChecked("Bold", value); } }
        public bool ItalicChecked { get { return Checked("Italic"); } set { SetChecked("Italic", value); } }
        public bool UnderlineChecked { get { return Checked("Underline"); } set { SetChecked("Underline", value); } }
        public bool StrikethroughChecked { get { return Checked("Strikethrough"); } set { SetChecked("Strikethrough", value); } }
        public bool OverlineChecked { get { return Checked("Overline"); } set { SetChecked("Overline", value); } }

        public bool GroupButtonEnabled { get { return Enabled("Group"); } set { SetEnabled("Group", value); } }
        public bool GroupWithDataButtonEnabled { get { return Enabled("GroupWithData"); } set { SetEnabled("GroupWithData", value); } }
        public bool UngroupButtonEnabled { get { return Enabled("Ungroup"); } set { SetEnabled("Ungroup", value); } }
        public bool RegroupButtonEnabled { get { return Enabled("Regroup"); } set { SetEnabled("Regroup", value); } }
        /// <summary>
        /// Tooltips are read from and written to the Undo and Redo items directly.
        /// </summary>
        public string RedoToolTip { get { return _items["Redo"].ToolTipText; } set { _items["Redo"].ToolTipText = value; } }
        public string UndoToolTip { get { return _items["Undo"].ToolTipText; } set { _items["Undo"].ToolTipText = value; } }
        public bool RedoButtonEnabled { get { return Enabled("Redo"); } set { SetEnabled("Redo", value); } }
        public bool UndoButtonEnabled { get { return Enabled("Undo"); } set { SetEnabled("Undo", value); } }
        public bool PreviewButtonEnabled { get { return Enabled("Preview"); } set { SetEnabled("Preview", value); } }
        public bool NewRectangleGroupEnabled { get { return Enabled("NewRectangleGroup"); } set { SetEnabled("NewRectangleGroup", value); } }
        public bool RectangleRemoveEnabled { get { return Enabled("RectangleRemove"); } set { SetEnabled("RectangleRemove", value); } }

        public bool ReportPreviewDocumentMapChecked { get { return Checked("ReportPreviewDocumentMap"); } set { SetChecked("ReportPreviewDocumentMap", value); } }
        public bool ReportPreviewParametersPaneChecked { get { return Checked("ReportPreviewParametersPane"); } set { SetChecked("ReportPreviewParametersPane", value); } }
        public bool ReportPreviewPrintPreviewChecked { get { return Checked("ReportPreviewPrintPreview"); } set { SetChecked("ReportPreviewPrintPreview", value); } }
        public bool ReportPreviewPreviousPageEnabled { get { return Enabled("ReportPreviewPreviousPage"); } set { SetEnabled("ReportPreviewPreviousPage", value); } }
        public bool ReportPreviewNextPageEnabled { get { return Enabled("ReportPreviewNextPage"); } set { SetEnabled("ReportPreviewNextPage", value); } }
        public bool ReportPreviewFirstPageEnabled { get { return Enabled("ReportPreviewFirstPage"); } set { SetEnabled("ReportPreviewFirstPage", value); } }
        public bool ReportPreviewLastPageEnabled { get { return Enabled("ReportPreviewLastPage"); } set { SetEnabled("ReportPreviewLastPage", value); } }
        public bool ReportPreviewFindEnabled { get { return Enabled("ReportPreviewFind"); } set { SetEnabled("ReportPreviewFind", value); } }
        public bool ReportPreviewFitToWindowEnabled { get { return Enabled("ReportPreviewFitToWindow"); } set { SetEnabled("ReportPreviewFitToWindow", value); } }
        public bool ReportPreviewPrintEnabled { get { return Enabled("ReportPreviewPrint"); } set { SetEnabled("ReportPreviewPrint", value); } }
        public bool ReportPreviewPrintPreviewEnabled { get { return Enabled("ReportPreviewPrintPreview"); } set { SetEnabled("ReportPreviewPrintPreview", value); } }
        public bool ReportPreviewRefreshEnabled { get { return Enabled("ReportPreviewRefresh"); } set { SetEnabled("ReportPreviewRefresh", value); } }
        public bool ReportPreviewZoomEnabled { get { return Enabled("ReportPreviewZoom"); } set { SetEnabled("ReportPreviewZoom", value); } }
        /// <summary>
        /// The page box is not in _items, so its enabled state goes through the field.
        /// </summary>
        public bool CurrentPageTextBoxEnabled { get { return _currentPageBox.Enabled; } set { _currentPageBox.Enabled = value; } }
        public bool ReportPreviewDocumentMapEnabled { get { return Enabled("ReportPreviewDocumentMap"); } set { SetEnabled("ReportPreviewDocumentMap", value); } }
        public bool ReportPreviewParametersPaneEnabled { get { return Enabled("ReportPreviewParametersPane"); } set { SetEnabled("ReportPreviewParametersPane", value); } }

        public int CurrentPage
        {
            get { return _currentPage; }
            set
            {
                // The box text is rewritten too, so any partly typed number is replaced. For
                // example, setting 4 shows 4 in the box.
                _currentPage = value;
                _currentPageBox.Text = value.ToString();
            }
        }

        /// <summary>
        /// UpdateMenus also writes these two checks on every mode or report change.
        /// </summary>
        public bool LayoutViewChecked { get { return Checked("LayoutView"); } set { SetChecked("LayoutView", value); } }
        public bool PreviewViewChecked { get { return Checked("Preview"); } set { SetChecked("Preview", value); } }

        public bool DeleteRowEnabled { get { return Enabled("DeleteRow"); } set { SetEnabled("DeleteRow", value); } }
        public bool DeleteColumnEnabled { get { return Enabled("DeleteColumn"); } set { SetEnabled("DeleteColumn", value); } }
        public bool InsertRowToAboveEnabled { get { return Enabled("InsertRowToAbove"); } set { SetEnabled("InsertRowToAbove", value); } }
        public bool InsertRowToBelowEnabled { get { return Enabled("InsertRowToBelow"); } set { SetEnabled("InsertRowToBelow", value); } }
        public bool InsertColumnToLeftEnabled { get { return Enabled("InsertColumnToLeft"); } set { SetEnabled("InsertColumnToLeft", value); } }
        public bool InsertColumnToRightEnabled { get { return Enabled("InsertColumnToRight"); } set { SetEnabled("InsertColumnToRight", value); } }

        public bool ContactListPaneChecked { get { return Checked("ContactListPane"); } set { SetChecked("ContactListPane", value); } }
        public bool RepositoryBrowserPaneChecked { get { return Checked("RepositoryBrowserPane"); } set { SetChecked("RepositoryBrowserPane", value); } }

        /// <summary>
        /// Direct visibility of the Text Box menu. UpdateMenus overrides it on the next mode or
        /// report change.
        /// </summary>
        public bool TBPropsRibbonBarVisible { get { return _textboxMenu.Visible; } set { _textboxMenu.Visible = value; } }
        public bool TBCanGrowChecked { get { return Checked("TBCanGrow"); } set { SetChecked("TBCanGrow", value); } }
        public bool TBCanShrinkChecked { get { return Checked("TBCanShrink"); } set { SetChecked("TBCanShrink", value); } }
        public bool TBAutoChecked { get { return Checked("TBAuto"); } set { SetChecked("TBAuto", value); } }
        public bool TBAttributeChecked { get { return Checked("TBAttribute"); } set { SetChecked("TBAttribute", value); } }
        public bool TBElementChecked { get { return Checked("TBElement"); } set { SetChecked("TBElement", value); } }

        /// <summary>
        /// Enabled flags of the two sort items in the Table menu.
        /// </summary>
        public bool TableSortAscendingButtonEnabled { get { return Enabled("TableSortAscending"); } set { SetEnabled("TableSortAscending", value); } }
        public bool TableSortDescendingButtonEnabled { get { return Enabled("TableSortDescending"); } set { SetEnabled("TableSortDescending", value); } }

        #endregion

        #region Events

        /// <summary>
        /// Each event is raised by a menu item with this control as sender and EventArgs.Empty,
        /// unless its item passes something else. With no handler attached, a click does nothing.
        /// </summary>
        public event EventHandler AlignLeftClick;
        public event EventHandler AlignCenterClick;
        public event EventHandler AlignRightClick;
        public event EventHandler AlignGeneralClick;
        public event EventHandler AlignTopClick;
        public event EventHandler AlignMiddleClick;
        public event EventHandler AlignBottomClick;
        public event EventHandler LTRClick;
        public event EventHandler RTLClick;
        public event EventHandler LRTBClick;
        public event EventHandler TBRLClick;
        public event EventHandler ShrinkToFitClick;
        public event EventHandler WrapTextClick;
        public event EventHandler TextboxFormatSelectionChange;
        public event EventHandler ButtonAccountingClick;
        public event EventHandler ButtonPercentClick;
        public event EventHandler ButtonCommaClick;
        public event EventHandler ButtonExpressionClick;
        public event EventHandler ButtonIncreaseDecimalClick;
        public event EventHandler ButtonDecreaseDecimalClick;
        public event EventHandler BringForwardClick;
        public event EventHandler BringToFrontClick;
        /// <summary>
        /// Raised right after GroupClick by the same Group item.
        /// </summary>
        public event EventHandler GrpClick;
        public event EventHandler GroupClick;
        public event EventHandler GroupWithDataClick;
        public event EventHandler RegroupClick;
        public event EventHandler UngroupClick;
        public event EventHandler SelectionPaneClick;
        public event EventHandler SendBackwardClick;
        public event EventHandler SendToBackClick;
        public event EventHandler CellHeightChange;
        public event EventHandler CellWidthChange;
        public event EventHandler TitleNoneClick;
        public event EventHandler TitleAboveClick;
        public event EventHandler TitleOptionsClick;
        public event EventHandler LegendNoneClick;
        public event EventHandler LegendRightClick;
        public event EventHandler LegendTopClick;
        public event EventHandler LegendLeftClick;
        public event EventHandler LegendBottomClick;
        public event EventHandler LegendOverlayClick;
        public event EventHandler LegendOptionsClick;
        public event EventHandler LabelNoneClick;
        public event EventHandler LabelCenterClick;
        public event EventHandler LabelLeftClick;
        public event EventHandler LabelRightClick;
        public event EventHandler LabelAboveClick;
        public event EventHandler LabelBelowClick;
        public event EventHandler LabelOptionsClick;
        public event EventHandler TitleAxisHNoneClick;
        public event EventHandler TitleAxisHBelowClick;
        public event EventHandler TitleAxisHOptionsClick;
        public event EventHandler TitleAxisVNoneClick;
        public event EventHandler TitleAxisVVerticalClick;
        public event EventHandler TitleAxisVOptionsClick;
        public event EventHandler LabelAxisHNoneClick;
        public event EventHandler LabelAxisHDefaultClick;
        public event EventHandler LabelAxisHWithoutClick;
        public event EventHandler LabelAxisHReverseClick;
        public event EventHandler LabelAxisHOptionsClick;
        public event EventHandler LabelAxisVNoneClick;
        public event EventHandler LabelAxisVDefaultClick;
        public event EventHandler LabelAxisVWithoutClick;
        public event EventHandler LabelAxisVLogClick;
        public event EventHandler LabelAxisVOptionsClick;
        public event EventHandler GridlinesHNoneClick;
        public event EventHandler GridlinesHMajorClick;
        public event EventHandler GridlinesHMinorClick;
        public event EventHandler GridlinesHBothClick;
        public event EventHandler GridlinesHInterlacedOnClick;
        public event EventHandler GridlinesHInterlacedOffClick;
        public event EventHandler GridlinesHOptionsClick;
        public event EventHandler GridlinesVNoneClick;
        public event EventHandler GridlinesVMajorClick;
        public event EventHandler GridlinesVMinorClick;
        public event EventHandler GridlinesVBothClick;
        public event EventHandler GridlinesVInterlacedOnClick;
        public event EventHandler GridlinesVInterlacedOffClick;
        public event EventHandler GridlinesVOptionsClick;
        /// <summary>
        /// Raised by Selected Element children, which UpdateChartElementSelectionComboBox builds at
        /// run time.
        /// </summary>
        public event EventHandler ChartSelectedSubPartChange;
        public event EventHandler ChartFormatElementClick;
        /// <summary>
        /// Raised by the Quick Layout and Quick Style children with their own argument types. These
        /// carry the 1-based number, and for layouts also the chart type.
        /// </summary>
        public event ChangeChartQuickLayoutEventHandler ChangeChartQuickLayoutClick;
        public event ChangeChartQuickStyleEventHandler ChangeChartQuickStyleClick;
        public event EventHandler CopyClick;
        public event EventHandler CutClick;
        public event EventHandler PasteClick;
        public event EventHandler ChangeDataSourceClick;
        public event EventHandler SqlDataSourceClick;
        public event EventHandler OLEDBDataSourceClick;
        public event EventHandler OracleDataSourceClick;
        public event EventHandler OdbcDataSourceClick;
        public event EventHandler DataSetClick;
        /// <summary>
        /// These three come from items that AddDataSourceToRibbon and AddDataSetToRibbon build at
        /// run time. The matching Selected...ButtonName is set first.
        /// </summary>
        public event EventHandler EditDataSourceClick;
        public event EventHandler EditDataSetClick;
        public event EventHandler EditFilterClick;
        public event EventHandler DataFieldPaneClick;
        public event EventHandler FooterSizeChange;
        public event EventHandler HeaderSizeChange;
        public event EventHandler PrintFooterFirstPageClick;
        public event EventHandler PrintFooterLastPageClick;
        public event EventHandler PrintHeaderFirstPageClick;
        public event EventHandler PrintHeaderLastPageClick;
        public event EventHandler FindClick;
        public event EventHandler RedoClick;
        public event EventHandler UndoClick;
        public event EventHandler CloseFileClick;
        public event EventHandler AboutBoxClick;
        public event EventHandler ExitClick;
        public event EventHandler NewClick;
        public event EventHandler OpenClick;
        public event EventHandler OpenFromReportServerClick;
        public event EventHandler OpenFromRepositoryClick;
        public event EventHandler SaveAsReportToLibraryClick;
        public event EventHandler PublishToReportServerClick;
        public event EventHandler SaveAsClick;
        public event EventHandler SaveClick;
        public event EventHandler ShareEveryoneClick;
        public event EventHandler ReuseByMeClick;
        public event EventHandler ShareMyContactsClick;
        public event EventHandler ImportAddInClick;
        public event EventHandler FontColourClick;
        public event EventHandler FontSelectionChange;
        public event EventHandler FontSizeSelectionChange;
        public event EventHandler IncreaseFontSizeClick;
        public event EventHandler DecreaseFontSizeClick;
        public event EventHandler BoldClick;
        public event EventHandler ItalicClick;
        public event EventHandler NoDecorationClick;
        public event EventHandler UnderlineClick;
        public event EventHandler StrikethroughClick;
        public event EventHandler OverlineClick;
        public event EventHandler ChartClick;
        public event EventHandler ImageDatabaseClick;
        public event EventHandler ImageExternalClick;
        public event EventHandler AddFooterClick;
        public event EventHandler AddHeaderClick;
        public event EventHandler RemoveFooterClick;
        public event EventHandler RemoveHeaderClick;
        public event EventHandler LineClick;
        public event EventHandler ListClick;
        public event EventHandler MatrixClick;
        public event EventHandler ParameterClick;
        public event EventHandler RectangleClick;
        public event EventHandler NewRectangleGroupClick;
        public event EventHandler TableClick;
        public event EventHandler TextBoxClick;
        public event EventHandler BookmarkClick;
        public event EventHandler HyperlinkClick;
        public event EventHandler MatrixEditGroupingClick;
        public event EventHandler MatrixHeightChange;
        public event EventHandler MatrixWidthChange;
        public event EventHandler MergeClick;
        public event EventHandler SplitClick;
        public event EventHandler NoneBorderClick;
        public event EventHandler DashedBorderClick;
        public event EventHandler DottedBorderClick;
        public event EventHandler DoubleBorderClick;
        public event EventHandler GrooveBorderClick;
        public event EventHandler InsetBorderClick;
        public event EventHandler OutsetBorderClick;
        public event EventHandler RidgeBorderClick;
        public event EventHandler SolidBorderClick;
        public event EventHandler WindowInsetBorderClick;
        public event EventHandler OutlineWeight1Click;
        public event EventHandler OutlineWeight2Click;
        public event EventHandler OutlineWeight3Click;
        public event EventHandler OutlineWeight4Click;
        public event EventHandler OutlineWeight5Click;
        public event EventHandler NoneGradientClick;
        public event EventHandler LeftRightGradientClick;
        public event EventHandler TopBottomGradientClick;
        public event EventHandler DiagonalLeftGradientClick;
        public event EventHandler DiagonalRightGradientClick;
        public event EventHandler HorizontalCenterGradientClick;
        public event EventHandler VerticalCenterGradientClick;
        public event EventHandler FillColorClick;
        public event EventHandler GradientColorClick;
        public event EventHandler OutlineColorClick;
        public event EventHandler ReportItemLabelChanged;
        public event EventHandler TableLabelChanged;
        public event EventHandler MatrixLabelChanged;
        public event EventHandler TableSortAscendingClick;
        public event EventHandler TableSortDescendingClick;
        public event EventHandler DataRegionFilterClick;
        public event EventHandler RectangleRemoveClick;
        public event EventHandler ReportPreviewDocumentMapClick;
        public event EventHandler ReportPreviewFirstPageClick;
        public event EventHandler ReportPreviewFitToWindowClick;
        public event EventHandler ReportPreviewLastPageClick;
        public event EventHandler ReportPreviewNextPageClick;
        /// <summary>
        /// Carries a PageNumberChangeEventArgs with the page typed into the box.
        /// </summary>
        public event EventHandler ReportPreviewPageNumberChanged;
        public event EventHandler ReportPreviewPageSetupClick;
        public event EventHandler ReportPreviewParameterPaneClick;
        public event EventHandler ReportPreviewPreviousPageClick;
        public event EventHandler ReportPreviewPrintClick;
        public event EventHandler ReportPreviewPrintPreviewClick;
        public event EventHandler ReportPreviewRefreshClick;
        public event EventHandler ReportPreviewSearchClick;
        public event EventHandler ReportPreviewZoomClick;
        /// <summary>
        /// The sender is the string Layout or Preview, not this control.
        /// </summary>
        public event EventHandler ViewChangeClick;
        public event EventHandler ColumnSubtotalsNoneClick;
        public event EventHandler ColumnSubtotalsLeftClick;
        public event EventHandler ColumnSubtotalsRightClick;
        public event EventHandler RowSubtotalsNoneClick;
        public event EventHandler RowSubtotalsAboveClick;
        public event EventHandler RowSubtotalsBelowClick;
        public event EventHandler DeleteTableClick;
        public event EventHandler DeleteRowClick;
        public event EventHandler DeleteColumnClick;
        public event EventHandler InsertRowToAboveClick;
        public event EventHandler InsertRowToBelowClick;
        public event EventHandler InsertColumnToLeftClick;
        public event EventHandler InsertColumnToRightClick;
        public event EventHandler ShowHideContactPaneClick;
        public event EventHandler ShowHideRepositoryBrowserPaneClick;
        public event EventHandler HeightChange;
        public event EventHandler WidthChange;
        public event EventHandler LaunchSizeDialog;
        public event EventHandler TableEditGroupingClick;
        public event EventHandler TableHeightChange;
        public event EventHandler TableWidthChange;
        public event EventHandler NoBordersClick;
        public event EventHandler AllBordersClick;
        public event EventHandler OutsideBordersClick;
        public event EventHandler InsideBordersClick;
        public event EventHandler TopBorderClick;
        public event EventHandler BottomBorderClick;
        public event EventHandler LeftBorderClick;
        public event EventHandler RightBorderClick;
        public event EventHandler InsideHorizontalBorderClick;
        public event EventHandler InsideVerticalBorderClick;
        public event EventHandler TBCanGrowClick;
        public event EventHandler TBCanShrinkClick;
        public event EventHandler TBAutoClick;
        public event EventHandler TBAttributeClick;
        public event EventHandler TBElementClick;
        public event EventHandler HelpClick;
        public event EventHandler ChartTypeClick;
        public event EventHandler AddExistingClick;

        #endregion

        #region Methods

        public void AddDataSourceToRibbon(string dataSourceName, string dataSourceLabel)
        {
            // The label is only the shown text.
            ToolStripMenuItem item = Sub(_dataSourcesMenu, dataSourceLabel);
            // Name is the key that RemoveDataSourceFromRibbon, UpdateDataSourceSetDisplayName and
            // SelectedDataSourceButtonText use. Two sources may share a label but need distinct
            // names to be found apart.
            item.Name = dataSourceName;
            item.Click += (sender, e) =>
            {
                // Set before raising so the handler can tell which source was clicked.
                SelectedDataSourceButtonName = dataSourceName;
                Raise(EditDataSourceClick);
            };
        }

        public void ClearDataSourceFromRibbon()
        {
            // Removes every source item at once, for example before the list is rebuilt.
            _dataSourcesMenu.DropDownItems.Clear();
        }

        public void RemoveDataSourceFromRibbon(string dataSourceName)
        {
            // RemoveByKey does nothing when no child has that name.
            _dataSourcesMenu.DropDownItems.RemoveByKey(dataSourceName);
        }

        public void AddDataSetToRibbon(string dataSetName, string dataSetLabel)
        {
            ToolStripMenuItem item = Sub(_dataSetsMenu, dataSetLabel);
            // Like data sources, the name is the lookup key and the label is only the shown text.
            item.Name = dataSetName;
            // Each data set gets its own Edit and Filter children. Both record the set's name
            // before raising their event.
            ToolStripMenuItem editItem = Sub(item, "Edit...");
            editItem.Click += (sender, e) =>
            {
                SelectedDataSetButtonName = dataSetName;
                Raise(EditDataSetClick);
            };
            ToolStripMenuItem filterItem = Sub(item, "Filter...");
            filterItem.Click += (sender, e) =>
            {
                SelectedDataSetButtonName = dataSetName;
                Raise(EditFilterClick);
            };
        }

        public void ClearDataSetFromRibbon()
        {
            _dataSetsMenu.DropDownItems.Clear();
        }

        public void RemoveDataSetFromRibbon(string dataSetName)
        {
            _dataSetsMenu.DropDownItems.RemoveByKey(dataSetName);
        }

        private static string ItemText(ToolStripMenuItem menu, string name)
        {
            // The string indexer returns null for a missing name. A null name is checked first so
            // it is never used as a key.
            ToolStripItem item = name != null ? menu.DropDownItems[name] : null;
            return item != null ? item.Text : null;
        }

        private static void SetItemText(ToolStripMenuItem menu, string name, string text)
        {
            ToolStripItem item = name != null ? menu.DropDownItems[name] : null;
            if (item != null)
                item.Text = text;
        }

        public void EnableTextboxFormatButtons()
        {
            SetNumberFormatEnabled(true);
        }

        public void DisableTextboxFormatButtons()
        {
            SetNumberFormatEnabled(false);
        }

        private void SetNumberFormatEnabled(bool enabled)
        {
            // The seven Number submenu items switch together.
            foreach (string name in new[] { "TextboxFormat", "ButtonAccounting", "ButtonPercent", "ButtonComma", "ButtonIncreaseDecimal", "ButtonDecreaseDecimal", "ButtonExpression" })
                SetEnabled(name, enabled);
        }

        public string SaveAsFileDialog(string fileName)
        {
            // The dialog is disposed inside AskFile. DefaultExt adds .rdl when the typed name has
            // no extension. The result is the full path, or an empty string on Cancel.
            SaveFileDialog dialog = new SaveFileDialog();
            dialog.FileName = fileName;
            dialog.DefaultExt = "rdl";
            return AskFile(dialog, "Reports (*.rdl)|*.rdl|All files|*.*");
        }

        public void UpdateDataSourceSetDisplayName(string dataSourceSetName, string dataSourceSetLabel, bool isDataSource)
        {
            // Renames by key in the source or data set submenu. An unknown name changes nothing.
            SetItemText(isDataSource ? _dataSourcesMenu : _dataSetsMenu, dataSourceSetName, dataSourceSetLabel);
        }

        /// <summary>
        /// ChartQuickLayout and ChartQuickStyle define the numbers 1 to 5.
        /// </summary>
        private const int QuickLayoutCount = 5;
        /// <summary>
        /// Quick Style uses the same count, 5.
        /// </summary>
        private const int QuickStyleCount = 5;

        public void UpdateChartQuickLayoutRibbonBar(string chartType)
        {
            // Rebuilds from scratch on each call, dropping the previous items and their handlers.
            _chartLayoutMenu.DropDownItems.Clear();
            for (int layout = 1; layout <= QuickLayoutCount; layout++)
            {
                // Each pass copies the loop variable, because a for loop's variable is shared
                // across passes. Without the copy every item would send 6, the value after the
                // loop ends; with it, Layout 3 sends 3.
                int number = layout;
                Sub(_chartLayoutMenu, "Layout " + number).Click += (sender, e) =>
                {
                    // Raised directly rather than through Raise, since its delegate type is not
                    // EventHandler. chartType is the value given to this rebuild, so the items
                    // must be rebuilt when the chart type changes.
                    if (ChangeChartQuickLayoutClick != null)
                        ChangeChartQuickLayoutClick(this, new ChartQuickLayoutEventArgs(chartType, number));
                };
            }
        }

        public void UpdateChartQuickStyleRibbonBar(string chartType)
        {
            _chartStyleMenu.DropDownItems.Clear();
            for (int style = 1; style <= QuickStyleCount; style++)
            {
                // Same copy as for layouts, so Style 2 sends 2.
                int number = style;
                Sub(_chartStyleMenu, "Style " + number).Click += (sender, e) =>
                {
                    if (ChangeChartQuickStyleClick != null)
                        ChangeChartQuickStyleClick(this, new ChartQuickStyleEventArgs(number));
                };
            }
        }

        public void UpdateChartElementSelectionComboBox(ICollection collection)
        {
            // Replaces the previous element list.
            _chartElementMenu.DropDownItems.Clear();
            foreach (object subPart in collection)
            {
                // A local copy keeps each handler bound to its own sub part.
                object part = subPart;
                // The shown text comes from ToString, and the object itself is kept in Tag and in
                // the handler. A null entry in the collection would throw here.
                ToolStripMenuItem item = Sub(_chartElementMenu, part.ToString());
                item.Tag = part;
                item.Click += (sender, e) =>
                {
                    CurrentSelectedChartSubPart = part;
                    Raise(ChartSelectedSubPartChange);
                };
            }
        }

        public void ResetToInitialChartStyleRibbonLayout()
        {
            // Re-enables the text decoration, alignment, fill, gradient, outline and None outline
            // items that the chart methods may have disabled. The other font items are left as
            // they are.
            foreach (string name in new[] { "Bold", "Italic", "Underline", "Strikethrough", "Overline", "NoDecoration", "AlignLeft", "AlignCenter", "AlignRight", "AlignGeneral", "FillColor", "GradientColor", "OutlineColor", "NoOutline" })
                SetEnabled(name, true);
        }

        public void ResetToInitialChartLayoutRibbonLayout()
        {
            foreach (ToolStripMenuItem item in _items.Values)
            {
                // Matches by prefix. Title also covers TitleAxis items and Label also covers
                // LabelAxis items, so axis and gridline items come back after
                // EnablePieDoughnutChartLayoutRibbon. Enabling is all this method does; nothing
                // gets disabled.
                if (item.Name.StartsWith("Title") || item.Name.StartsWith("Legend") || item.Name.StartsWith("Label") || item.Name.StartsWith("Gridlines"))
                    item.Enabled = true;
            }
        }

        /// <summary>
        /// Pies and doughnuts have no axes and no gridlines.
        /// </summary>
        public void EnablePieDoughnutChartLayoutRibbon()
        {
            // Disables only axis titles, axis labels and gridlines. Chart titles, legends and data
            // labels keep their state.
            foreach (ToolStripMenuItem item in _items.Values)
            {
                if (item.Name.StartsWith("TitleAxis") || item.Name.StartsWith("LabelAxis") || item.Name.StartsWith("Gridlines"))
                    item.Enabled = false;
            }
        }

        public void EnableChartTextEditingStyleRibbon(bool allowAlignment)
        {
            // Text editing enables all font items. Alignment follows allowAlignment, and fill and
            // outline are left as they were.
            SetTextFormatEnabled(true);
            foreach (string name in new[] { "AlignLeft", "AlignCenter", "AlignRight", "AlignGeneral" })
                SetEnabled(name, allowAlignment);
        }

        public void EnableChartLegendStyleRibbon()
        {
            // Legends allow both the font items and the fill, gradient and outline colours.
            SetTextFormatEnabled(true);
            SetFillEnabled(true);
        }

        public void EnableChartSeriesStyleRibbon()
        {
            // For series, only the fill, gradient and outline colours are enabled; the font items
            // are disabled.
            SetTextFormatEnabled(false);
            SetFillEnabled(true);
        }

        public void EnableChartLineTypeSeriesStyleRibbon()
        {
            // Same enabled set as for series.
            SetTextFormatEnabled(false);
            SetFillEnabled(true);
        }

        public void EnableChartPieDoughnutSeriesStyleRibbon()
        {
            // Same enabled set as for series.
            SetTextFormatEnabled(false);
            SetFillEnabled(true);
        }

        public void EnableChartPlotAreaStyleRibbon()
        {
            // Same enabled set as for series.
            SetTextFormatEnabled(false);
            SetFillEnabled(true);
        }

        public void EnableChartGridLineStyleRibbon()
        {
            // The order matters: the fill group is disabled first and then Outline Colour alone is
            // re-enabled, so gridlines allow only an outline colour.
            SetTextFormatEnabled(false);
            SetFillEnabled(false);
            SetEnabled("OutlineColor", true);
        }

        private void SetTextFormatEnabled(bool enabled)
        {
            // The ten font and decoration items in the Format menu switch together.
            foreach (string name in new[] { "Font", "FontColour", "IncreaseFontSize", "DecreaseFontSize", "Bold", "Italic", "Underline", "Strikethrough", "Overline", "NoDecoration" })
                SetEnabled(name, enabled);
        }

        private void SetFillEnabled(bool enabled)
        {
            // Fill, gradient and outline colour items switch together.
            foreach (string name in new[] { "FillColor", "GradientColor", "OutlineColor" })
                SetEnabled(name, enabled);
        }

        /// <summary>
        /// The add-in's controls are WinForms controls, hosted in its own menu.
        /// </summary>
        public void InitializeAddInRibbonBar(string addInName, UserControl[] addInChunks)
        {
            // Clears any earlier add-in first, so calling this twice replaces the controls rather
            // than stacking them.
            RemoveAddInRibbonBar();
            // The add-in's name replaces the menu text.
            _addInMenu.Text = addInName;
            foreach (UserControl chunk in addInChunks)
                _addInMenu.DropDownItems.Add(new ToolStripControlHost(chunk));
            // Shown here explicitly because UpdateMenus never sets this menu's visibility.
            _addInMenu.Visible = true;
        }

        public void RemoveAddInRibbonBar()
        {
            // Empties and hides the add-in menu. The menu itself stays on the strip for the next
            // add-in.
            _addInMenu.DropDownItems.Clear();
            _addInMenu.Visible = false;
        }

        public void SelectHeaderFooterTab()
        {
            // Made visible first, since a hidden menu cannot open its drop-down.
            _headerFooterMenu.Visible = true;
            // ShowDropDown opens the menu's list at once.
            _headerFooterMenu.ShowDropDown();
        }

        /// <summary>
        /// The only access type is unrestricted, which allows every command.
        /// </summary>
        public void ConfigureRestrictionStateType(Constants.ReportAccessType accessType)
        {
            // For Unrestricted, every report menu and item gets back the loaded-report state. Any
            // other access type leaves the current enabled states unchanged.
            if (accessType == Constants.ReportAccessType.Unrestricted)
            {
                foreach (ToolStripMenuItem menu in _reportMenus)
                    menu.Enabled = _reportLoaded;
            }
        }

        #endregion
    }
}
