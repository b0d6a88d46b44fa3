/*
 * Builds a WPF grid that mirrors an RDL Matrix, and keeps it in step with that matrix. Grid
 * columns stand for row groupings and matrix columns, grid rows stand for column groupings and
 * matrix rows, and each RDL cell container is hosted in a ReportItemsHost. The constructor wraps
 * the matrix in a MatrixRDLWrapper that has an events handler, so later RDL changes reach the
 * UpdateUIGrid, RemoveUI and AddUICell methods. InitializeMatrixUI creates every grid row and
 * column first, and InitializeMatrixUICells then places the cells into them. Three dictionaries
 * map RDL objects to UI objects and are shared by every add, remove, resize and selection path.
 * Edits are returned to callers as undoable commands.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

using TorriRa.Logging;
using TorriRa.RDL;
using TorriRa.BusinessLayer;
using TorriRa.BusinessLayer.Report;

using TorriRa.Common;

using TorriRa.Sdk;
using TorriRa.Sdk.Commands;
using static TorriRa.Sdk.Constants;

using TorriRa.UI.Adorners;
using TorriRa.UI.ReportContextMenus;
using TorriRa.UI.ReportControls.Primatives;
using System.Windows.Documents;
using TorriRa.UI.ValueConverters;
using TorriRa.UI.Controls;

namespace TorriRa.UI.ReportControls
{
    /// <summary>
    /// <para>The UI control for RDL's Matrix report item.</para>
    /// <para>Because of the dynamic nature of Matrix, a fair bit of the UI control is dynamic too because it mimics
    /// CHANGES in the RDL report item. The UI updates automatically while the RDL Matrix can notify the UI
    /// via events on its object model.</para>
    /// </summary>
    public partial class MatrixControl : GridControl, IDraggableReportItemControl, IHasStyle, IRdlReportItemControl, ISelectableControl, IRdlReportChildControl
    {
        /// <summary>
        /// Runs once for the type. It sets the shared logger and overrides the Top and Left
        /// property metadata for MatrixControl, so position changes go through ReportItemHelper's
        /// typed handlers.
        /// </summary>
        static MatrixControl()
        {
            Logger = SDK.GetLogger(typeof(MatrixControl));

            ReportItemHelper.UpdateFrameworkPropertyMetadata(ReportItemHelper.TopProperty, typeof(MatrixControl), new FrameworkPropertyMetadata(
                new PropertyChangedCallback(ReportItemHelper.UpdateTopHandler<MatrixControl>)));

            ReportItemHelper.UpdateFrameworkPropertyMetadata(ReportItemHelper.LeftProperty, typeof(MatrixControl), new FrameworkPropertyMetadata(
                new PropertyChangedCallback(ReportItemHelper.UpdateLeftHandler<MatrixControl>)));
        }

        #region Constructor
        /// <summary>
        /// The wrapper, DataContext and bindings are set up before InitializeMatrixUI runs, because
        /// building the grid reads RdlWrapper and RdlMatrix. The wrapper made here is closed on
        /// Unloaded and replaced on the next Loaded.
        /// </summary>
        public MatrixControl(Matrix matrix, ReportControl ownerReportControl)
            : base(ownerReportControl.SelectionManager)
        {
            _OwnerReportControl = ownerReportControl;
            _RdlMatrix = matrix;
            _RdlMatrixWrapper = new MatrixRDLWrapper(matrix, new MatrixRDLEventsHandler(this));

            DataContext = _RdlMatrix;
            ContextMenu = new MatrixCM(this);
            // Paired with UnregisterContextMenuEventHandlers in MatrixControl_Unloaded.
            // MatrixControl_Loaded registers again only after an unload has closed the wrapper, so
            // the first load does not register a second time.
            OwnerReportControl.RegisterContextMenuEventHandlers(ContextMenu);

            ReportItemHelper.AddReportItemBindings(RdlReportItem, this);
            ReportItemHelper.AddStyleBindings(RdlStyle, this);

            Width = double.NaN; //No width is needed because I'll let the UI layout decides
            Loaded += new RoutedEventHandler(MatrixControl_Loaded);
            Unloaded += new RoutedEventHandler(MatrixControl_Unloaded);
            InitializeMatrixUI();    
        }


        /// <summary>
        /// Passing null makes the other overload bind the new matrix to the report's first dataset.
        /// </summary>
        static internal Matrix CreateDefaultRdlMatrix(Report ownerRdlReport, ICommandManager cmdManager)
        {
            return CreateDefaultRdlMatrix(ownerRdlReport, cmdManager, null);
        }

        /// <summary>
        /// Creates a matrix with its corner shown and binds it to dataSetForMatrix, or to
        /// DataSets[0] when that is null. It attaches the matrix to the report body through
        /// cmdManager, so the attach is undoable. Throws ArgumentException when the report has no
        /// datasets or the given dataset is not among them. Throws a plain Exception when the
        /// parent-change command leaves the matrix without a parent.
        /// </summary>
        static internal Matrix CreateDefaultRdlMatrix(Report ownerRdlReport, ICommandManager cmdManager, DataSet dataSetForMatrix)
        {
            // Checked before anything else because the null-dataset path below indexes
            // DataSets[0].
            if (ownerRdlReport.DataSets.Count <= 0)
            {
                Logger.Error("CreateDefaultRdlMatrix() ownerRdlReport does not have any queries.");
                throw new ArgumentException("RDL report does not have any queries.");
            }

            if (null != dataSetForMatrix)
            {
                if (!ownerRdlReport.DataSets.Contains(dataSetForMatrix))
                {
                    Logger.Error("CreateDefaultRdlMatrix() dataSetForMatrix is not in ownerRdlReport!");
                    throw new ArgumentException("Specified dataset is not found in report!");
                }
            }

            // The factory's result is cast straight to Matrix, so it must hand back a Matrix for
            // ReportItemType.Matrix.
            Matrix retRdlMatrix = (Matrix)(TorriRa.RDL.ReportItemFactory.CreateReportItem(ReportItemType.Matrix));
            retRdlMatrix.ShowCorner(true); //By default, the corner is shown
            
            if (null != dataSetForMatrix)
            {
                retRdlMatrix.DataSetName = dataSetForMatrix.Name;
            }
            else
            {
                // Only the first dataset is used; any other datasets in the report are ignored for
                // a default matrix.
                retRdlMatrix.DataSetName = ownerRdlReport.DataSets[0].Name;
            }

            //Set the height of the MatrixRow so the user sees a single row matrix instead of a column grouping - from the beginning
            retRdlMatrix.MatrixRows[0].Height.Inches = MatrixDefaults.RowSizeInches;

            cmdManager.DoCommand(ReportItemCommandFactory.Instance.CreateChangeParentCommand(retRdlMatrix, ownerRdlReport.Body));
            // A null ParentElement after the command means the matrix did not join the body, so
            // the caller gets an exception instead of a detached matrix.
            if (null == retRdlMatrix.ParentElement)
            {
                throw new Exception("Failed to load RDL matrix into report.");
            }

            return retRdlMatrix;
        }

        #endregion

        #region Public Properties
        /// <summary>
        /// Compares counts only, not which items are selected. For example, 6 mapped RDL cells and
        /// 6 entries in SelectedItems gives true.
        /// </summary>
        public override bool IsAllChildrenSelected
        {
            get { return (_CellMap.Count <= SelectedItems.Count); }
        }

        public RDL.Style RdlStyle
        {
            get { return RdlReportItem.Style; }
        }

        public Matrix RdlMatrix
        {
            get { return _RdlMatrix; }
        }

        public ReportControl OwnerReportControl
        {
            get { return _OwnerReportControl; }
        }
        #endregion


        #region Internal Properties
        internal override GridRow SelectedGridRow
        {
            get
            {
                //Get method is not implemented.  A Get version is currently not needed by anyone at this time.
                return null;
            }
            // Null clears both forms of the selection. Otherwise the row's position in GridRows is
            // handed to RdlMatrix.GetRowCells, and the returned region goes through
            // ApplyRdlCellSelection. A row that is not in GridRows, or a null region, is logged
            // and leaves the current selection as it was.
            set
            {
                if (null == value)
                {
                    ClearSelection();
                    return;
                }

                // The index is the absolute grid position, so header rows and the subtotal row
                // count toward it.
                int selectedRowIndex = GridRows.IndexOf(value);
                if (selectedRowIndex < 0)
                {
                    Logger.Error("set_SelectedGridRow() failed to get row index; " + selectedRowIndex);
                    return;
                }

                UIStyledCells selectedCells = RdlMatrix.GetRowCells(selectedRowIndex);
                if (null == selectedCells)
                {
                    Logger.Error("set_SelectedGridRow() GetRowCells(int) returned null; " + selectedRowIndex);
                    return;
                }

                ApplyRdlCellSelection(selectedCells);
            }
        }

        /// <summary>
        /// Set-only. It mirrors SelectedGridRow, but uses the column's index in GridColumns and
        /// RdlMatrix.GetColumnCells.
        /// </summary>
        internal override GridColumn SelectedGridColumn
        {
            set
            {
                if (null == value)
                {
                    ClearSelection();
                    return;
                }

                int selectedColIndex = GridColumns.IndexOf(value);
                if (selectedColIndex < 0)
                {
                    Logger.Error("set_SelectedGridColumn() failed to get column index; " + selectedColIndex);
                    return;
                }

                UIStyledCells selectedCells = RdlMatrix.GetColumnCells(selectedColIndex);
                if (null == selectedCells)
                {
                    Logger.Error("set_SelectedGridColumn() GetColumnCells(int) returned null; " + selectedColIndex);
                    return;
                }

                ApplyRdlCellSelection(selectedCells);
            }
        }
        #endregion

        #region Private Properties
        /// <summary>
        /// True while the one shared grid column for dynamic-column subtotals exists.
        /// UpdateUIDynamicColumnsSubtotal creates it, and RemoveUICellFromDynamicColumnsSubtotal
        /// removes it once its subtotal count reaches 0.
        /// </summary>
        internal bool HasDynaimcColumnsSubtotalGridColumn
        {
            get { return null != _DynaimcColumnsSubtotalGridColumn; }
        }

        /// <summary>
        /// True while the shared subtotal row exists. UpdateUIDynamicRowsSubtotal creates it, and
        /// RemoveUICellFromDynamicRowsSubtotal removes it when its last cell goes.
        /// </summary>
        internal bool HasDynamicRowsSubtotalGridRow
        {
            get { return null != _DynamicRowsSubtotalGridRow; }
        }

        /// <summary>
        /// Reads the field on every call, so callers see the wrapper that MatrixControl_Loaded
        /// recreates after an unload.
        /// </summary>
        private MatrixRDLWrapper RdlWrapper
        {
            get { return _RdlMatrixWrapper; }
        }
        #endregion


        #region IRdlReportItemControl Implementation
        public ReportItem RdlReportItem
        {
            get { return _RdlMatrix; }
        }
        #endregion


        #region IDraggableReportItemControl Implementation
        /// <summary>
        /// Returns the larger of the RDL matrix's own minimum height and a floor per grid row. For
        /// example, with 4 grid rows the floor is 4 × MatrixDefaults.MinCellHeightInDiUnits, and
        /// the floor wins whenever the RDL minimum in pixels is smaller. GridRows.Count includes
        /// the subtotal row when it exists.
        /// </summary>
        public double? MinHeightInDiUnits
        {
            get
            {
                double rdlMinHeightInDiUnit = RdlMatrix.MinHeight().Pixels;
                double numRows = GridRows.Count;
                double minHeightUIRequiresInDiUnits = MatrixDefaults.MinCellHeightInDiUnits * numRows;

                return Math.Max(rdlMinHeightInDiUnit, minHeightUIRequiresInDiUnits);
            }
        }

        /// <summary>
        /// Uses only the floor per column, with no minimum taken from the RDL. The count includes
        /// the subtotal column when it exists.
        /// </summary>
        public double? MinWidthInDiUnits
        {
            get 
            {
                return MatrixDefaults.MinCellWidthInDiUnits * GridColumns.Count;
            }
        }
        #endregion

        #region Public Methods
        #region Static Method(s)
        /// <summary>
        /// These four getters read the Tag that CreateGridColumn and CreateGridRow set. Each
        /// returns null when the Tag holds the other kind, such as a row-grouping column asked for
        /// its MatrixColumn. They also return null for the subtotal column or row, which are
        /// created without a Tag.
        /// </summary>
        public static RDL.MatrixColumn GetMatrixColumnFromUIColumn(ColumnDefinition columnDefinition)
        {
            return (columnDefinition.Tag as RDL.MatrixColumn);
        }

        public static RowGrouping GetRowGroupingFromUIColumn(ColumnDefinition columnDefinition)
        {
            return (columnDefinition.Tag as RowGrouping);
        }

        public static RDL.MatrixRow GetMatrixRowFromUIRow(RowDefinition rowDefinition)
        {
            return (rowDefinition.Tag as RDL.MatrixRow);
        }

        public static ColumnGrouping GetColumnGroupingFromUIRow(RowDefinition rowDefinition)
        {
            return (rowDefinition.Tag as ColumnGrouping);
        }

        /// <summary>
        /// Discards the out value of the two-argument overload.
        /// </summary>
        public static bool IsItemInDynamicRowsOrColumns(ReportItem rdlItem)
        {
            BaseRowsColumnsGrouping dynamicRowsOrColumns;
            return IsItemInDynamicRowsOrColumns(rdlItem, out dynamicRowsOrColumns);
        }

        /// <summary>
        /// Test whether the specified item is located in a DynamicRows or a DynamicColumns
        /// </summary>
        public static bool IsItemInDynamicRowsOrColumns(ReportItem rdlItem, out BaseRowsColumnsGrouping parentDynamicRowsOrColumns)
        {
            parentDynamicRowsOrColumns = null;
            // Looks two levels up from the item, the same depth at which GetRdlCellFromUIChildItem
            // finds the cell container. The result is true when that container is a
            // BaseRowsColumnsGrouping; an item with no parent gives false and a null out value.
            if(null != rdlItem.ParentElement)
            {
                parentDynamicRowsOrColumns = rdlItem.ParentElement.ParentElement as BaseRowsColumnsGrouping;
            }

            return (null != parentDynamicRowsOrColumns);
        }

        public static bool IsItemInSubtotal(ReportItem rdlItem)
        {
            Subtotal subtotal;
            return IsItemInSubtotal(rdlItem, out subtotal);
        }

        /// <summary>
        /// Same lookup two levels up as IsItemInDynamicRowsOrColumns, but testing for a Subtotal
        /// container instead.
        /// </summary>
        public static bool IsItemInSubtotal(ReportItem rdlItem, out Subtotal parentSubtotal)
        {
            parentSubtotal = null;
            if (null != rdlItem.ParentElement)
            {
                parentSubtotal = rdlItem.ParentElement.ParentElement as Subtotal;
            }

            return (null != parentSubtotal);
        }
        #endregion

        #region SelectionMethods
        /// <summary>
        /// Builds the adorner selector on the first call and reuses it afterwards. The two non-null
        /// arrays hold separate instances of the same three adorner kinds, and both grid-lines
        /// adorners draw through the shared MatrixGridLineInfoProvider.
        /// </summary>
        public override IEnumerable<AdornerBase> GetSelectionStateAdorner()
        {
            if (null == _AdornerSelector)
            {
                _AdornerSelector = new ReportItemCtrlAdornerSelector(
                    this,
                    null,
                    new AdornerBase[] { 
                        new GridLinesAdorner(this, MatrixGridLineInfoProvider.Instance),
                        ReportItemCtrlAdornerFactory.CreateGridCtrlResizingAdorner(this),
                        new GridCtrlCornerAdorner(this),
                    },
                    null,
                    new AdornerBase[] {
                        new GridLinesAdorner(this, MatrixGridLineInfoProvider.Instance),
                        ReportItemCtrlAdornerFactory.CreateGridCtrlResizingAdorner(this), 
                        new GridCtrlCornerAdorner(this),
                    }
                );
            }

            return _AdornerSelector.SelectAdorners();
        }

        /// <summary>
        /// Returns early when IsAllChildrenSelected is true. Otherwise it clears both selection
        /// forms and selects the region from RdlMatrix.GetAllCells; a null region is logged and
        /// leaves the selection empty.
        /// </summary>
        public override void SelectAllChildren()
        {
            if (IsAllChildrenSelected)
            {
                return;
            }

            ClearSelection();
            UIStyledCells allCells = RdlMatrix.GetAllCells();
            if (null == allCells)
            {
                Logger.Error("SelectAllChildren() GetAllCells(int) returned null");
                return;
            }

            ApplyRdlCellSelection(allCells);
        }

        /// <summary>
        /// Resets the UI list and the RDL region together, so a stale region is not extended by the
        /// next multi-select or reused by CreateChangeBorderOnSelectedGridRegionCommand.
        /// </summary>
        public override void ClearSelection()
        {
            SelectedItems.Clear();
            _RdlCellsSelection = null;
        }

        /// <summary>
        /// Single selection goes through the shared grid helper and drops any RDL region, so a
        /// later multi-selection starts from the newly clicked cell. Multi-selection builds or
        /// extends an RDL region in DoSelectChildForMultiSelect.
        /// </summary>
        public override void SelectChild(DependencyObject childItem, SelectionManager.Mode selectionMode)
        {
            switch (selectionMode)
            {
                case SelectionManager.Mode.SingleSelection:
                    GridControlUtils.DoSelectChildForSingleSelect(this, childItem);
                    _RdlCellsSelection = null;
                    break;
                case SelectionManager.Mode.MultiSelection:
                    DoSelectChildForMultiSelect(childItem);
                    break;
                default:
                    Logger.Error("SelectChild(2) unhandled selection mode: " + selectionMode);
                    break;
            }
        }

        #endregion SelectionMethods

        #region Drag & Drop APIs
        /// <summary>
        /// Create a DropPreviewAdorner object as the drop data preview tool
        /// </summary>
        public IDropPreviewAdorner GetDropPreviewAdorner()
        {
            return new DropPreviewAdorner(this, _OwnerReportControl);
        }

        #endregion

        #region Dialog APIs
        /// <summary>
        /// Opens the matrix editor modally, passing the owner's command manager, so the call blocks
        /// until the dialog closes.
        /// </summary>
        public void ShowEditMatrixDialog()
        {
            Window view = MatrixEditorControlPresenter.CreateMatrixEditorDialog(_RdlMatrix, _OwnerReportControl.UIEngine, _OwnerReportControl.GetCommandManager());
            view.ShowDialog();
        }
        #endregion

        #region Create Commands
        /// <summary>
        /// Collects the RDL styles to recolor from SelectedItems. A selected report-item control
        /// adds its own style unless arg names the matrix itself. A selected GridRow adds the style
        /// of every mapped cell in that row, and a selected GridColumn does the same for its
        /// column. When nothing is collected, the matrix's own style is recolored; otherwise each
        /// collected style gets its own BackgroundColorChangeCommand inside one CompositeCommand.
        /// </summary>
        public IUndoableCommand CreateChangeFillColorCommand(string fillColor, ReportItemTypeEventArgs arg)
        {
            List<RDL.Style> changedStyleList = new List<RDL.Style>();
            foreach (DependencyObject selectedItem in SelectedItems)
            {
                //If the Matrix is selected, we don't need to track individual styles
                if ((selectedItem is IRdlReportItemControl) && (selectedItem is IHasStyle) &&
                    ((null == arg) || (arg.Type != Sdk.Constants.RdlObjectType.Matrix)))
                {
                    changedStyleList.Add(((IHasStyle)selectedItem).RdlStyle);
                    continue;
                }

                //If we're here it's because the mouse is down in a grid row or column
                //The grid row here (and grid column below) is NOT data grid row (or column); it's the framework element that holds the data grid row (or column)
                GridRow gridRow = selectedItem as GridRow;
                if (null != gridRow)
                {
                    //Iterate all grid columns 
                    UIElement uiCell;
                    ReportItemsHost cell;
                    RDLOneItemContainer rdlCell;

                    // Walks the row by column position. Only hosts found among _CellMap's values
                    // count, so empty slots and other element types are skipped.
                    for (int cellIndex = 0; cellIndex < GridColumns.Count; cellIndex++)
                    {
                        uiCell = gridRow.Cells[cellIndex];
                        cell = uiCell as ReportItemsHost;
                        // ReverseDictionarySearch finds the host among the map's values. Only its
                        // success flag is used; the RDL key it returns is not read.
                        if ((null != cell) && CommonTools.ReverseDictionarySearch<RDLOneItemContainer, ReportItemsHost>(_CellMap, cell, out rdlCell))
                        {
                            changedStyleList.Add(cell.SingleReportItemParent.ReportItem.Style);
                        }

                    }//End loop - iterate all grid columns
                }

                //If we're here it's because the mouse is down in a grid column
                GridColumn gridColumn = selectedItem as GridColumn;
                if (null != gridColumn)
                {
                    //Iterate all grid rows 
                    ReportItemsHost cell;
                    RDLOneItemContainer rdlCell;

                    foreach (GridRow currGridRow in GridRows)
                    {
                        // Here the row's cell is looked up by the GridColumn itself rather than by
                        // its position.
                        object uiCell = currGridRow.Cells[gridColumn];
                        cell = uiCell as ReportItemsHost;
                        if ((null != cell) && CommonTools.ReverseDictionarySearch<RDLOneItemContainer, ReportItemsHost>(_CellMap, cell, out rdlCell))
                        {
                            changedStyleList.Add(cell.SingleReportItemParent.ReportItem.Style);
                        }

                    }//End loop - iterate all GridRows                    
                }
            }

            // For example, with arg.Type equal to Matrix and only cell text boxes selected, the
            // first branch is skipped and none of them is a GridRow or GridColumn. The list stays
            // empty, so the matrix's own background changes.
            if (changedStyleList.Count <= 0)
            {
                return BackgroundColorChangeCommand.CreateCommand(_RdlMatrix.Style, fillColor);
            }

            //else ...
            CompositeCommand retCmd = new CompositeCommand();
            foreach(RDL.Style currStyle in changedStyleList)
            {
                retCmd.Add(BackgroundColorChangeCommand.CreateCommand(currStyle, fillColor));
            }

            return retCmd;
        }

        /// <summary>
        /// For each column grouping that has DynamicColumns, adds an enable command when it has no
        /// subtotal, or a move command when its subtotal sits at another position. Groupings whose
        /// subtotal is already at position add nothing, and so do static groupings.
        /// </summary>
        public IUndoableCommand CreateEnableColumnSubtotalsCommand(SubtotalPosition position)
        {
            CompositeCommand retCmd = new CompositeCommand(RdlMatrix.ColumnGroupings.Count);
            foreach (ColumnGrouping currGroup in RdlMatrix.ColumnGroupings)
            {
                if (null == currGroup.DynamicColumns)
                {
                    continue;
                }

                if (!currGroup.DynamicColumns.HasSubtotal)
                {
                    retCmd.Add(MatrixCommandFactory.CreateEnableSubtotalCommand(currGroup.DynamicColumns, position));
                    continue;
                }

                if (position != currGroup.DynamicColumns.Subtotal.Position)
                {
                    retCmd.Add(MatrixCommandFactory.CreateChangeSubtotalPositionCommand(currGroup.DynamicColumns.Subtotal, position));
                }
            }

            // Returns null instead of an empty composite, for example when every dynamic grouping
            // already has its subtotal at position.
            return (retCmd.Count <= 0 ? null : retCmd);
        }

        /// <summary>
        /// Row counterpart of CreateEnableColumnSubtotalsCommand, walking RowGroupings and their
        /// DynamicRows.
        /// </summary>
        public IUndoableCommand CreateEnableRowSubtotalsCommand(SubtotalPosition position)
        {
            CompositeCommand retCmd = new CompositeCommand(RdlMatrix.RowGroupings.Count);
            foreach (RowGrouping currGroup in RdlMatrix.RowGroupings)
            {
                if (null == currGroup.DynamicRows)
                {
                    continue;
                }

                if (!currGroup.DynamicRows.HasSubtotal)
                {
                    retCmd.Add(MatrixCommandFactory.CreateEnableSubtotalCommand(currGroup.DynamicRows, position));
                    continue;
                }

                if (position != currGroup.DynamicRows.Subtotal.Position)
                {
                    retCmd.Add(MatrixCommandFactory.CreateChangeSubtotalPositionCommand(currGroup.DynamicRows.Subtotal, position));
                }
            }

            return (retCmd.Count <= 0 ? null : retCmd);
        }

        /// <summary>
        /// Turns off each existing dynamic-column subtotal with CreateEnableSubtotalCommand(...,
        /// false). Returns null when there is none to turn off.
        /// </summary>
        public IUndoableCommand CreateDisableColumnSubtotalsCommand()
        {
            CompositeCommand retCmd = new CompositeCommand(RdlMatrix.ColumnGroupings.Count);
            foreach (ColumnGrouping currGroup in RdlMatrix.ColumnGroupings)
            {
                if ((null != currGroup.DynamicColumns) && (currGroup.DynamicColumns.HasSubtotal))
                {
                    retCmd.Add(MatrixCommandFactory.CreateEnableSubtotalCommand(currGroup.DynamicColumns, false));
                }
            }

            return (retCmd.Count <= 0 ? null : retCmd);
        }

        /// <summary>
        /// Row counterpart of CreateDisableColumnSubtotalsCommand.
        /// </summary>
        public IUndoableCommand CreateDisableRowSubtotalsCommand()
        {
            CompositeCommand retCmd = new CompositeCommand(RdlMatrix.RowGroupings.Count);
            foreach (RowGrouping currGroup in RdlMatrix.RowGroupings)
            {
                if ((null != currGroup.DynamicRows) && (currGroup.DynamicRows.HasSubtotal))
                {
                    retCmd.Add(MatrixCommandFactory.CreateEnableSubtotalCommand(currGroup.DynamicRows, false));
                }
            }
                
            return (retCmd.Count <= 0? null : retCmd);
        }
        #endregion Public Methods
        #endregion

        #region Internal Methods


        /// <summary>
        /// Compares by identity against the one shared subtotal column, and gives false while that
        /// column does not exist.
        /// </summary>
        internal bool IsDynaimcColumnsSubtotalGridColumn(GridColumn gridColumn)
        {
            return HasDynaimcColumnsSubtotalGridColumn && (gridColumn == _DynaimcColumnsSubtotalGridColumn);
        }
 
        internal bool IsDynamicRowsSubtotalGridRow(GridRow gridRow)
        {
            return HasDynamicRowsSubtotalGridRow && (gridRow == _DynamicRowsSubtotalGridRow);
        }

        /// <summary>
        /// The row's Tag decides where its minimum comes from: a ColumnGrouping header row or a
        /// MatrixRow detail row. A row with neither, such as the untagged subtotal row, is logged
        /// and falls back to MatrixDefaults.MinCellHeightInDiUnits. Otherwise the result is the
        /// larger of the RDL minimum in pixels and that default.
        /// </summary>
        internal override double GetMinRowHeight(GridRow uiRow)
        {
            RDLSize minHeight = null;

            ColumnGrouping uiColGrouping = uiRow.Tag as ColumnGrouping;
            if (null != uiColGrouping)
            {
                minHeight = uiColGrouping.MinHeight();
            }
            else
            {
                RDL.MatrixRow uiMatrixRow = uiRow.Tag as RDL.MatrixRow;
                if (null != uiMatrixRow)
                {
                    minHeight = uiMatrixRow.MinHeight();
                }
                else
                {
                    Logger.Error("GetRowMinHeight() uiRow.Tag is neither a ColumnGrouping nor a MatrixRow!");
                }
            }

            if (null == minHeight)
            {
                return MatrixDefaults.MinCellHeightInDiUnits;
            }
            else
            {
                return Math.Max(minHeight.Pixels, MatrixDefaults.MinCellHeightInDiUnits);
            }
        }

        /// <summary>
        /// Converts the delta from device-independent units to inches and builds a resize command
        /// for the column's RowGrouping or MatrixColumn. With absorbDeltaInNextColumn, the next
        /// column gets the opposite delta so the combined width stays the same, and both commands
        /// go into one composite. For example, +0.25 in on one column pairs with −0.25 in on its
        /// neighbor.
        /// </summary>
        internal override BusinessLayer.IUndoableCommand CreateResizeColumnByDeltaCommand(GridColumn resizingColumnDefinition, double widthDeltaInDi, bool absorbDeltaInNextColumn)
        {
            if (0 == widthDeltaInDi)
            {
                return null;
            }

            // A zero delta has already returned null. An untagged column, such as the subtotal
            // column, also yields null from either branch below.
            double widthDeltaInInches = LengthUnitConverter.ConvertDiToInch(widthDeltaInDi);
            IUndoableCommand retCmd = CreateIndividualResizeCommand(this, resizingColumnDefinition, widthDeltaInInches);
            if (!absorbDeltaInNextColumn)
            {
                return retCmd;
            }
            else if (null == retCmd)
            {
                return null;
            }
            
            //Create command for a companion resising command on the next column
            ColumnDefinition nextColumnDefinition = GridControlUtils.GetNextColumn(this, resizingColumnDefinition);
            // With no next column, or a next column that cannot be resized, only the first command
            // is returned and the width is not balanced.
            if (null == nextColumnDefinition)
            {
                return retCmd;
            }

            IUndoableCommand nextColumnCmd = CreateIndividualResizeCommand(this, nextColumnDefinition, -widthDeltaInInches);
            if (null == nextColumnCmd)
            {
                return retCmd;
            }

            CompositeCommand retCompositeCmd = new CompositeCommand(2);
            retCompositeCmd.Add(retCmd);
            retCompositeCmd.Add(nextColumnCmd);
            return retCompositeCmd;            
        }

        /// <summary>
        /// Row counterpart of CreateResizeColumnByDeltaCommand, resizing the ColumnGrouping or
        /// MatrixRow that a grid row stands for and, on request, offsetting the next row.
        /// </summary>
        internal override BusinessLayer.IUndoableCommand CreateResizeRowByDeltaCommand(GridRow resizingRowDefinition, double heightDeltaInDi, bool absorbDeltaInNextRow)
        {
            if (0 == heightDeltaInDi)
            {
                return null;
            }

            double heightDeltaInInches = LengthUnitConverter.ConvertDiToInch(heightDeltaInDi);
            IUndoableCommand retCmd = CreateIndividualResizeCommand(this, resizingRowDefinition, heightDeltaInInches);
            if (!absorbDeltaInNextRow)
            {
                return retCmd;
            }
            else if (null == retCmd)
            {
                return null;
            }

            //Create command for a companion resising command on the next row
            RowDefinition nextRowDefinition = GridControlUtils.GetNextRow(this, resizingRowDefinition);
            if (null == nextRowDefinition)
            {
                return retCmd;
            }

            IUndoableCommand nextRowCmd = CreateIndividualResizeCommand(this, nextRowDefinition, -heightDeltaInInches);
            if (null == nextRowCmd)
            {
                return retCmd;
            }

            CompositeCommand retCompositeCmd = new CompositeCommand(2);
            retCompositeCmd.Add(retCmd);
            retCompositeCmd.Add(nextRowCmd);
            return retCompositeCmd; 
        }

        /// <summary>
        /// A single click selects through the single-selection path, which leaves no RDL region. In
        /// that case a one-cell region from the selected cell to itself is built and cached, so the
        /// shared helper still gets a region to apply the border to.
        /// </summary>
        internal override BusinessLayer.IUndoableCommand CreateChangeBorderOnSelectedGridRegionCommand(BusinessLayer.Report.Border border, BorderType borderType, string borderColor, string borderWidth)
        {
            if ((SelectedItems.Count == 1) && (null == _RdlCellsSelection))
            {
                RDLOneItemContainer matrixCell = GetRdlCellFromUIChildItem(SelectedItems[0]);
                _RdlCellsSelection = RdlMatrix.GetSelectedCells(matrixCell, matrixCell);
            }
            
            return GridControlUtils.CreateChangeBorderOnSelectedGridRegionCommandImpl(
                this,
                _RdlCellsSelection,
                GetRdlCellFromUIChildItem,
                border,
                borderType,
                borderColor,
                borderWidth);
        }

        /// <summary>
        /// Returns whether the column grouping of the specified row has a subtotal.
        /// </summary>
        internal bool IsColumnGroupingSubtotalEnabledInRow(GridRow uiRow)
        {
            ColumnGrouping columnGrouping = null;
            // Short-circuits, so only a row tagged with a ColumnGrouping that has DynamicColumns
            // can give true. Detail rows and the subtotal row give false.
            return (TryGetRdlColumnGrouping(uiRow, out columnGrouping)) && (null != columnGrouping.DynamicColumns) && (columnGrouping.DynamicColumns.HasSubtotal);
        }

        /// <summary>
        /// Returns whether the row grouping of the specified column has a subtotal.
        /// </summary>
        internal bool IsRowGroupingSubtotalEnabledInColumn(GridColumn uiColumn)
        {
            RowGrouping rowGrouping =  null;
            // Column counterpart: only a column tagged with a RowGrouping whose DynamicRows has a
            // subtotal gives true.
            return (TryGetRdlRowGrouping(uiColumn, out rowGrouping)) && (null != rowGrouping.DynamicRows) && (rowGrouping.DynamicRows.HasSubtotal);
        }
        #endregion

        #region Event Handlers

        /// <summary>
        /// After an unload has closed the wrapper, a new wrapper and events handler are built and
        /// the context menu handlers are registered again. On the first load the constructor's
        /// wrapper is kept. Each load then adds a pair of row and column selection adorners to the
        /// adorner layer and subscribes the drag preview handlers.
        /// </summary>
        private void MatrixControl_Loaded(object sender, RoutedEventArgs e)
        {
            if (_WrapperClosed)
            {
                _RdlMatrixWrapper = new MatrixRDLWrapper(_RdlMatrix, new MatrixRDLEventsHandler(this));
                OwnerReportControl.RegisterContextMenuEventHandlers(ContextMenu);
                _WrapperClosed = false;
            }

            AdornerLayer adornerLayer = AdornerLayer.GetAdornerLayer(this);
            if (null != adornerLayer)
            {
                adornerLayer.Add(new MatrixRowSelectionAdorner(this, AdornerType.Others));
                adornerLayer.Add(new MatrixColSelectionAdorner(this, AdornerType.Others));
            }
            else
            {
                Logger.Error("Unable to attach adorners to MatrixControl!");
            }

            // The enter handler writes its result into _ValidFieldDropFlag and the over handler
            // reads it, so the decision made on entry carries through the rest of the drag.
            PreviewDragEnter += delegate(object dragSender, DragEventArgs dragEvent)
            {
                DragAndDropUtils.Instance.HandlePreviewDragEnterForDataRegions(
                    dragSender,
                    dragEvent,
                    out _ValidFieldDropFlag);
            };
            PreviewDragOver += delegate(object dragSender, DragEventArgs dragEvent)
            {
                DragAndDropUtils.Instance.HandlePreviewDragOverForDataRegions(
                    dragEvent,
                    _ValidFieldDropFlag);
            };
        }

        private void MatrixControl_Unloaded(object sender, RoutedEventArgs e)
        {
            PreviewDragEnter -= delegate(object dragSender, DragEventArgs dragEvent)
            {
                DragAndDropUtils.Instance.HandlePreviewDragEnterForDataRegions(
                    dragSender,
                    dragEvent,
                    out _ValidFieldDropFlag);
            };
            PreviewDragOver -= delegate(object dragSender, DragEventArgs dragEvent)
            {
                DragAndDropUtils.Instance.HandlePreviewDragOverForDataRegions(
                    dragEvent,
                    _ValidFieldDropFlag);
            };

            // Unregisters the menu handlers and closes the wrapper, then sets _WrapperClosed so
            // the next Loaded rebuilds both.
            OwnerReportControl.UnregisterContextMenuEventHandlers(ContextMenu);
            RdlWrapper.Close();
            _WrapperClosed = true;
        }
        #endregion

        #region Helpers

        /// <summary>
        /// Handles three cases by how many items are already selected. With none, the item becomes
        /// the only selection and has no RDL region. With one, clicking the same item clears
        /// everything; otherwise the two cells become the ends of a region from
        /// RdlMatrix.GetSelectedCells, and every mapped cell in it is added. With more than one,
        /// the region's start cell is kept and the region is rebuilt up to the new cell.
        /// </summary>
        private void DoSelectChildForMultiSelect(DependencyObject childItemToSelect)
        {
            if (SelectedItems.Count <= 0)
            {
                SelectedItems.Add(childItemToSelect);
                _RdlCellsSelection = null;
                return;
            }

            // For example, clicking B2 after A1 builds the region from A1 to B2. Clicking C3 next
            // rebuilds it from A1 to C3, instead of adding C3 to the earlier region.
            if (SelectedItems.Count == 1) //Create a new RdlCell selection
            {
                if (SelectedItems[0] == childItemToSelect)
                {
                    SelectedItems.Clear();
                    _RdlCellsSelection = null;
                    return;
                }

                RDLOneItemContainer startMatrixCell = GetRdlCellFromUIChildItem(SelectedItems[0]);
                RDLOneItemContainer endMatrixCell = GetRdlCellFromUIChildItem(childItemToSelect);
                if (null == startMatrixCell)
                {
                    Logger.Error("DoSelectChildForMultiSelect() failed to get RDL cell for the first selected item!");
                    return;
                }

                if (null == endMatrixCell)
                {
                    Logger.Error("DoSelectChildForMultiSelect() failed to get RDL cell for the next selected item! (1)");
                    return;
                }

                _RdlCellsSelection = RdlMatrix.GetSelectedCells(startMatrixCell, endMatrixCell);
                foreach (StyledCell[] rdlRegion in _RdlCellsSelection.SelectedStyledCells)
                {
                    if (null == rdlRegion)
                    {
                        Logger.Warn("DoSelectChildForMultiSelect() styledCells is null... (1)");
                        continue;
                    }

                    foreach (StyledCell cell in rdlRegion)
                    {
                        if (null == cell.RDLOneItemContainer)
                        {
                            Logger.Info("DoSelectChildForMultiSelect() styledCell.RDLOneItemContainer is null... (1)");
                            continue;
                        }

                        ReportItemsHost uiCell = null;
                        if (!TryGetUICell(cell.RDLOneItemContainer, out uiCell))
                        {
                            Logger.Error("DoSelectChildForMultiSelect() table cell not in cell map (1)...");
                            continue;
                        }

                        // The first clicked item is already in SelectedItems, so it is skipped to
                        // avoid adding it twice.
                        if (SelectedItems[0] != uiCell.SingleItemHostChildUIElement)
                        {
                            SelectedItems.Add(uiCell.SingleItemHostChildUIElement);
                        }
                    }
                }

                return;
            }

            //Modify the existing RdlCell selection
            if(null == _RdlCellsSelection)
            {
                // A selection of several items with no region behind it cannot be extended, so the
                // click is ignored after logging.
                Logger.Error("DoSelectChildForMultiSelect() (SelectedItems.Count > 1) but (null == _RdlCellsSelection)");
                return;
            }
            RDLOneItemContainer endMatrixCell2 = GetRdlCellFromUIChildItem(childItemToSelect);
            if (null == endMatrixCell2)
            {
                Logger.Error("DoSelectChildForMultiSelect() failed to get RDL tabel cell for the next selected item! (2)");
                return;
            }

            // Clicking the current end cell again would rebuild the same region.
            if(_RdlCellsSelection.EndCell == endMatrixCell2)
            {
                return; //This is a no-op
            }

            UIStyledCells newRdlCellsSelection = RdlMatrix.GetSelectedCells(_RdlCellsSelection.StartCell, endMatrixCell2);
            // Cleared first so the rebuilt region replaces the previous items instead of adding to
            // them.
            SelectedItems.Clear();
            ApplyRdlCellSelection(newRdlCellsSelection);
        }

        /// <summary>
        /// This is a single item selection regardless of how many items are in the parameter object.  They are used as a selection region. 
        /// </summary>
        private void ApplyRdlCellSelection(UIStyledCells rdlCellSeletion)
        {
            // The first mapped cell goes to the selection manager as a single hit, and the later
            // cells are appended to SelectedItems. _RdlCellsSelection is set only when a first
            // mapped cell is found, so a region whose cells are all empty or unmapped leaves the
            // previous region in place.
            bool firstItem = true;
            //The following block arranges all affected cells into the selected cells collection

            foreach (StyledCell[] rdlRegion in rdlCellSeletion.SelectedStyledCells)
            {
                if (null == rdlRegion)
                {
                    Logger.Warn("ApplyRdlCellSelection() styledCells is null...");
                    continue;
                }

                foreach (StyledCell cell in rdlRegion)
                {
                    ReportItemsHost uiCell = null;
                    if (null == cell.RDLOneItemContainer)
                    {
                        Logger.Debug("ApplyRdlCellSelection() styledCell.RDLOneItemContainer is null...");
                        continue;
                    }

                    if (!TryGetUICell(cell.RDLOneItemContainer, out uiCell))
                    {
                        Logger.Error("ApplyRdlCellSelection() cell not in cell map...");
                        continue;
                    }

                    //Always highlights the first cell from the selection regardless
                    if (firstItem)
                    {
                        // Fires as a single selection, which can reach SelectChild's
                        // single-selection case and null _RdlCellsSelection.
                        _OwnerReportControl.SelectionManager.ElementIsHit(
                            (FrameworkElement)uiCell.SingleItemHostChildUIElement,
                            SelectionManager.Mode.SingleSelection);
                        // Assigned after the hit rather than before, so any reset made during the
                        // hit does not wipe the new region.
                        _RdlCellsSelection = rdlCellSeletion;
                        firstItem = false;
                    }
                    else
                    {
                        SelectedItems.Add(uiCell.SingleItemHostChildUIElement);
                    }

                    //The following block puts the enclosed TextBox into selection mode, if the enclosed ui element is a TextBox
                    TextboxControl textboxCtrl = uiCell.SingleItemHostChildUIElement as TextboxControl;
                    if ((null != textboxCtrl) && (textboxCtrl.TextboxOperationMode != TextboxControl.TextboxOperationModeType.Selection))
                    {
                        textboxCtrl.TextboxOperationMode = TextboxControl.TextboxOperationModeType.Selection;
                    }
                }
            }
        }

        /// <summary>
        /// Maps a selected UI child to its RDL cell by going up two parents from the control's
        /// report item. A child that is not a report-item control, an item with no parent, or a
        /// grandparent that is not an RDLOneItemContainer gives null.
        /// </summary>
        private RDLOneItemContainer GetRdlCellFromUIChildItem(DependencyObject childItem)
        {
            IRdlReportItemControl rdlItemCtrl = childItem as IRdlReportItemControl;
            if ((null == rdlItemCtrl) || (null == rdlItemCtrl.RdlReportItem.ParentElement))
            {
                return null;
            }
            else
            {
                return rdlItemCtrl.RdlReportItem.ParentElement.ParentElement as RDLOneItemContainer;
            }
        }

        private void UpdateSelectedCellsAfterRemoveUICell(ReportItemsHost uiCell)
        {
            GridControlUtils.UpdateSelectedCellsAfterRemoveUICell(this, uiCell);
        }

        /// <summary>
        /// Callers run this before removing the cell from _CellMap, so the host can still be found.
        /// A cell that is not mapped only logs a warning.
        /// </summary>
        private void UpdateSelectedCellsAfterRemoveCellContent(RDLOneItemContainer rdlCell)
        {
            ReportItemsHost uiCell;
            if (TryGetUICell(rdlCell, out uiCell))
            {
                UpdateSelectedCellsAfterRemoveUICell(uiCell);
                return;
            }

            Logger.Warn("UpdateSelectedCellsAfterRemoveCellContent() cannot find rdlCell from CellMap!");
        }

        /// <summary>
        /// Computes an absolute target width as the current width plus the delta. For example, 1.0
        /// in plus 0.25 in gives 1.25 in. A column tagged with a RowGrouping resizes that grouping,
        /// and one tagged with a MatrixColumn resizes that column. An untagged column returns null.
        /// </summary>
        private static IUndoableCommand CreateIndividualResizeCommand(GridControl gridCtrl, ColumnDefinition resizingColumnDefinition, double widthDeltaInInches)
        {
            RowGrouping rowGrouping = GetRowGroupingFromUIColumn(resizingColumnDefinition);
            if (null != rowGrouping)
            {
                return new ResizeRowGroupingCommand(rowGrouping, rowGrouping.Width.Inches + widthDeltaInInches);
            }

            RDL.MatrixColumn matrixColumn = GetMatrixColumnFromUIColumn(resizingColumnDefinition);
            if (null != matrixColumn)
            {
                return new ResizeMatrixColumnCommand(matrixColumn, matrixColumn.Width.Inches + widthDeltaInInches);
            }

            return null;
        }

        /// <summary>
        /// Row counterpart: a ColumnGrouping row resizes that grouping's Height, and a MatrixRow
        /// resizes the row's Height, each to the current height plus the delta.
        /// </summary>
        private static IUndoableCommand CreateIndividualResizeCommand(GridControl gridCtrl, RowDefinition resizingRowDefinition, double heightDeltaInInches)
        {
            ColumnGrouping columnGrouping = GetColumnGroupingFromUIRow(resizingRowDefinition);
            if (null != columnGrouping)
            {
                return new ResizeColumnGroupingCommand(columnGrouping, columnGrouping.Height.Inches + heightDeltaInInches);
            }

            RDL.MatrixRow matrixRow = GetMatrixRowFromUIRow(resizingRowDefinition);
            if (null != matrixRow)
            {
                return new ResizeMatrixRowCommand(matrixRow, matrixRow.Height.Inches + heightDeltaInInches);
            }

            return null;
        }
        #endregion

        #region Private Methods

        /// <summary>
        /// Creates grid columns and rows without cells, in this order: row groupings, matrix
        /// columns, column groupings, matrix rows. Each is inserted at the absolute index the
        /// wrapper computes. Passing false leaves all cell creation to InitializeMatrixUICells. A
        /// grouping that has a subtotal can still append the shared subtotal row or column here.
        /// </summary>
        private void InitializeMatrixUI()
        {
            //Add all row groupings and static rows in each row grouping (this will create grid row)
            for (int currHeaderIndex = 0; currHeaderIndex < RdlMatrix.RowGroupings.Count; currHeaderIndex++)
            {
                UpdateUIGrid(RdlMatrix.RowGroupings[currHeaderIndex], false);
            }

            //Add all matrix columns (this will create columnDefinition)
            for (int i = 0; i < RdlMatrix.MatrixColumns.Count; i++)
            {
                UpdateUIGrid(RdlMatrix.MatrixColumns[i]);
            }
            
            //Add all column groupings and static columns in each column grouping (this will create grid column)
            for (int currHeaderIndex = 0; currHeaderIndex < RdlMatrix.ColumnGroupings.Count; currHeaderIndex++)
            {
                UpdateUIGrid(RdlMatrix.ColumnGroupings[currHeaderIndex], false);
            }

            //Add all matrix rows (this will create gridRows)
            //After columns are added, add all cells in each row
            for (int rowIndex = 0; rowIndex < RdlMatrix.MatrixRows.Count; rowIndex++)
            {
                UpdateUIGrid(RdlMatrix.MatrixRows[rowIndex], false);
            }

            // The second pass places the corner, then row-grouping headers, then column-grouping
            // headers, then detail cells row by row.
            InitializeMatrixUICells();
        }

        //MUST BE CALLED AFTER CALLING InitializeMatrixUI() beaucse this method depends on that already added columns/rows
        private void InitializeMatrixUICells()
        {
            //Sanity check
            if ((GridRows.Count <= 0) || (GridColumns.Count <= 0))
            {
                // The corner and header inserts index GridRows[0] onward, so nothing is placed
                // when the build produced no rows or no columns.
                Logger.Warn("InitializeMatrixUICells() aborting because there's no grid rows or grid columns");
                return;
            }

            
            //Add corner
            AddUICellInCorner();

            //--- ADD CELLS FOLLOWING THE ROW, THEN THE COLUMN SEQUENCE
            
            //First the row groupings
            for (int checkHeaderIndex = 0; checkHeaderIndex < RdlMatrix.RowGroupings.Count; checkHeaderIndex++)
            {
                AddUICellInRowGroupings(checkHeaderIndex);
            }

            //Then the columnGroupings
            for (int checkHeaderIndex = 0; checkHeaderIndex < RdlMatrix.ColumnGroupings.Count; checkHeaderIndex++)
            {
                AddUICellInColumnGroupings(checkHeaderIndex);
            }

            //Finally the MatrixRows
            for (int rowIndex = 0; rowIndex < RdlMatrix.MatrixRows.Count; rowIndex++)
            {
                for (int columnIndex = 0; columnIndex < RdlMatrix.MatrixColumns.Count; columnIndex++)
                {
                    // Each detail cell goes into its own MatrixRow's grid row at an absolute
                    // column position. For example, a 2 × 3 body adds 6 hosts.
                    AddUICellInDetails(rowIndex, columnIndex);
                }
            }
        }



        #region Creators

        /// <summary>
        /// Creates the ui grid column to represent the specified rdl matrix column.
        /// </summary>
        private GridColumn CreateGridColumn(RDL.MatrixColumn matrixColumn)
        {
            GridColumn retUIColumn = new GridColumn();

            //Set the width of the UIColumn equals the Width of the RDL MatrixColumn.
            retUIColumn.Width = new GridLength(LengthUnitConverter.ConvertToDi(matrixColumn.Width));
            retUIColumn.Tag = matrixColumn;

            // Dictionary.Add throws on a duplicate key, so each RDL object can own only one grid
            // column. The UpdateUIGrid overloads check TryGetGridColumn before calling this.
            _GridColumnMap.Add(matrixColumn, retUIColumn);
            return retUIColumn;
        }

        private GridColumn CreateGridColumn(RowGrouping rowGrouping)
        {
            GridColumn retUIColumn = new GridColumn();

            //Set the width of the UIColumn equals the Width of the RowGrouping
            retUIColumn.Width = new GridLength(LengthUnitConverter.ConvertToDi(rowGrouping.Width));
            retUIColumn.Tag = rowGrouping;

            _GridColumnMap.Add(rowGrouping, retUIColumn);
            return retUIColumn;
        }

        /// <summary>
        /// Creates the ui grid row to represent the specified rdl matrix row.
        /// </summary>
        private GridRow CreateGridRow(RDL.MatrixRow matrixRow)
        {
            GridRow gridRow = new GridRow(this);

            //Set the Height of the GridRow equals the Height of the RDL MatrixRow.
            gridRow.Height = new GridLength(LengthUnitConverter.ConvertToDi(matrixRow.Height));
            gridRow.Tag = matrixRow;

            // Same uniqueness rule for rows: a MatrixRow or ColumnGrouping can be added to
            // _GridRowMap only once.
            _GridRowMap.Add(matrixRow, gridRow);
            return gridRow;
        }

        private GridRow CreateGridRow(ColumnGrouping columnGrouping)
        {
            GridRow gridRow= new GridRow(this);

            //Set the Height of the GridRow equals the Height of the ColumnGrouping
            gridRow.Height = new GridLength(LengthUnitConverter.ConvertToDi(columnGrouping.Height));
            gridRow.Tag = columnGrouping;

            _GridRowMap.Add(columnGrouping, gridRow);
            return gridRow;
        }
        #endregion

        #region Getters
        private bool TryGetGridColumn(RDL.MatrixColumn matrixColumn, out GridColumn gridColumn)
        {
            return _GridColumnMap.TryGetValue(matrixColumn, out gridColumn);
        }

        private bool TryGetGridColumn(RowGrouping rowGrouping, out GridColumn gridColumn)
        {
            return _GridColumnMap.TryGetValue(rowGrouping, out gridColumn);
        }

        private bool TryGetGridRow(RDL.MatrixRow matrixRow, out GridRow gridRow)
        {
            return _GridRowMap.TryGetValue(matrixRow, out gridRow);
        }

        private bool TryGetGridRow(ColumnGrouping columnGrouping, out GridRow gridRow)
        {
            return _GridRowMap.TryGetValue(columnGrouping, out gridRow);
        }

        /// <summary>
        /// Unlike the map lookups above, these two read the Tag, so they also work for grid rows
        /// and columns that are not in the maps.
        /// </summary>
        private bool TryGetRdlColumnGrouping(GridRow gridRow, out ColumnGrouping rdlColumnGrouping)
        {
            rdlColumnGrouping = gridRow.Tag as ColumnGrouping;
            return (null != rdlColumnGrouping);
        }

        private bool TryGetRdlRowGrouping(GridColumn gridColumn, out RowGrouping rdlRowGrouping)
        {
            rdlRowGrouping = gridColumn.Tag as RowGrouping;
            return (null != rdlRowGrouping);
        }

        /// <summary>
        /// Creates the UI to represent an RDL cell
        /// </summary>
        private ReportItemsHost CreateMatrixUICell(RDL.RDLOneItemContainer rdlItemHost)
        {
            // Every path that places a host in the grid goes through here, and the host is
            // registered in _CellMap before it is returned. _CellMap.Add throws if the same RDL
            // container is added twice.
            ReportItemsHost retUIElement = new ReportItemsHost(OwnerReportControl, rdlItemHost);
            _CellMap.Add(rdlItemHost, retUIElement);

            retUIElement.HorizontalAlignment = HorizontalAlignment.Stretch;
            retUIElement.VerticalAlignment = VerticalAlignment.Stretch;
            retUIElement.Margin = new Thickness(0);
            return retUIElement;
        }

        private bool TryGetUICell(RDL.RDLOneItemContainer rdlCell, out ReportItemsHost uiCell)
        {
            return _CellMap.TryGetValue(rdlCell, out uiCell);
        }
        #endregion
        #endregion

        #region Static helpers
        /// <summary>
        /// Updates the specified Grid.RowSpan and Grid.ColumnSpan of the cells appearing in the corner region.
        /// The cells in the corner are: [column header, column header][column header, row grouping header].
        /// </summary>
        private void UpdateUICornerSize(int? columnIndex, int? rowIndex, int? columnSpan, int? rowSpan)
        {
            if (null == RdlMatrix.Corner)
            {
                return; //There's no corner to update!
            }

            ReportItemsHost cornerCell = null;
            // Each null argument leaves that Grid property as it is, so a caller can move just the
            // row or just the column. For example, RemoveUI(RowGrouping) passes column 1 and a new
            // column span only.
            if (TryGetUICell(RdlMatrix.Corner, out cornerCell) && (null != cornerCell))
            {
                if (null != rowSpan)
                {
                    cornerCell.SetValue(Grid.RowSpanProperty, rowSpan);
                }

                if (null != columnSpan)
                {
                    cornerCell.SetValue(Grid.ColumnSpanProperty, columnSpan);
                }

                if (null != rowIndex)
                {
                    cornerCell.SetValue(Grid.RowProperty, rowIndex);
                }

                if (null != columnIndex)
                {
                    cornerCell.SetValue(Grid.ColumnProperty, columnIndex);
                }
            }
        }

        /// <summary>
        /// Reads the current span and starting row from the wrapper and applies them to the
        /// DynamicRows host of every row grouping.
        /// </summary>
        private void UpdateUIDynamicRowGroupingsSize()
        {
            int newRowSpan = RdlWrapper.RowGroupingDynamicRowsRowSpan;
            int newRowIndex = RdlWrapper.MatrixRowsSectionStartingAbsRowIndex;

            UpdateUIDynamicRowGroupingsSize(newRowSpan, newRowIndex);
        }

        /// <summary>
        /// Static row groupings are skipped. A dynamic grouping whose host is not mapped is logged,
        /// because that means the map and the RDL no longer match.
        /// </summary>
        private void UpdateUIDynamicRowGroupingsSize(int newRowSpan, int newRowIndex)
        {
            ReportItemsHost gridCell;
            foreach (RowGrouping rowGRouping in RdlMatrix.RowGroupings)
            {
                gridCell = null;
                if (null != rowGRouping.DynamicRows)
                {
                    if (TryGetUICell(rowGRouping.DynamicRows, out gridCell) 
                            && (null != gridCell))
                    {
                        gridCell.SetValue(Grid.RowSpanProperty, newRowSpan);
                        gridCell.SetValue(Grid.RowProperty, newRowIndex);
                    }
                    else
                    {
                        //To prevent the code fails silenetly
                        Logger.Error("UpdateUIDynamicRowGroupingsSize() failed because cell mapping is out of sync");
                    }
                }
            }
        }

        /// <summary>
        /// Column counterpart of UpdateUIDynamicRowGroupingsSize, using the wrapper's current
        /// column span and starting column.
        /// </summary>
        private void UpdateUIDynamicColumnGroupingsSize()
        {
            int newColumnSpan = RdlWrapper.ColumnGroupingDynamicColumnsColumnSpan;
            int newColumnStartingIndex = RdlWrapper.MatrixColumnsSectionStartingAbsColumnIndex;

            UpdateUIDynamicColumnGroupingsSize(newColumnSpan, newColumnStartingIndex);
        }

        /// <summary>
        /// Moves and resizes the DynamicColumns host of every column grouping. Static groupings are
        /// skipped, and an unmapped host is logged.
        /// </summary>
        private void UpdateUIDynamicColumnGroupingsSize(int newColumnSpan, int newColumnStartingIndex)
        {
            ReportItemsHost gridCell;
            foreach (ColumnGrouping columnGRouping in RdlMatrix.ColumnGroupings)
            {
                gridCell = null;
                if (null != columnGRouping.DynamicColumns)
                {
                    if (TryGetUICell(columnGRouping.DynamicColumns, out gridCell)   
                            && (null != gridCell))
                    {
                        gridCell.SetValue(Grid.ColumnSpanProperty, newColumnSpan);
                        gridCell.SetValue(Grid.ColumnProperty, newColumnStartingIndex);
                    }
                    else
                    {
                        //To prevent the code fails silenetly
                        Logger.Error("UpdateUIDynamicColumnGroupingsSize() failed because cell mapping is out of sync");
                    }
                }
            }
        }
        #endregion Static helpers

        #region Common Update functions

        //-- Updates
        #region AddUI
        private void UpdateUIGrid(RowGrouping rowGrouping, bool addGridCell)
        {
            // Creates and inserts the grouping's grid column the first time, and later only
            // refreshes its width, so the same method serves the initial build and later changes.
            // The index is counted within the grouping's own section of the RDL, and the wrapper
            // turns it into the absolute grid column index. The subtotal row is checked for a
            // dynamic grouping either way; addGridCell only decides whether cells are placed.
            GridColumn uiCol = null;
            //ColumnIndex equals to the actual index in XML, including the ones which are not represented in UI
            int colIndex = RdlWrapper.GetSectionalColumnIndex(rowGrouping);
            if (!TryGetGridColumn(rowGrouping, out uiCol))
            {
                uiCol = CreateGridColumn(rowGrouping);
                //Because we want XML syncs to the UI automatically (negleting some indexes are not represented in the UI), we need to find the absolute UI column index
                int uiColAbsoluteIndex = RdlWrapper.GetAbsoluteColumnIndexFromRowGroupingSectionalIndex(colIndex); 
                GridColumns.Insert(uiColAbsoluteIndex, uiCol);
            }
            else
            {
                //Dynamically updates the Column width                
                uiCol.Width = new GridLength(LengthUnitConverter.ConvertToDi(rowGrouping.Width));
            }

            if (addGridCell)
            {
                // AddUICellInRowGroupings uses this sectional index as the grouping's position in
                // RdlMatrix.RowGroupings.
                AddUICellInRowGroupings(colIndex);
            }

            if (null != rowGrouping.DynamicRows)
            {
                UpdateUIDynamicRowsSubtotal(rowGrouping.DynamicRows, addGridCell);
            }

        }

        /// <summary>
        /// Same create-or-resize pattern as the row-grouping overload, with the matrix-column
        /// section's index conversion.
        /// </summary>
        private void UpdateUIGrid(RDL.MatrixColumn matrixColumn)
        {
            GridColumn uiCol = null;
            if (!TryGetGridColumn(matrixColumn, out uiCol))
            {
                //ColumnIndex equals to the actual index in XML, including the ones which are not represented in UI
                uiCol = CreateGridColumn(matrixColumn);   
                int colIndex = RdlWrapper.GetSectionalColumnIndex(matrixColumn);
                //Because we want XML syncs to the UI automatically (negleting some indexes are not represented in the UI), we need to find the absolute UI column index
                int uiColAbsoluteIndex = RdlWrapper.GetAbsoluteColumnIndexFromMatrixColumnSectionalIndex(colIndex); 
                GridColumns.Insert(uiColAbsoluteIndex, uiCol);
            }
            else
            {
                //Dynamically updates the Column width                
                uiCol.Width = new GridLength(LengthUnitConverter.ConvertToDi(matrixColumn.Width));
            }

            //We don't add grid cell here, because grid cells will be added by each matrix row
        }

        /// <summary>
        /// Mirrors the row-grouping overload on the other axis: a column grouping owns a grid row,
        /// with its height, header cells and dynamic-columns subtotal.
        /// </summary>
        private void UpdateUIGrid(ColumnGrouping columnGrouping, bool addGridCell)
        {
            GridRow uiRow = null;
            //rowIndex equals to the actual index in XML, including the ones which are not represented in UI
            int rowIndex = RdlWrapper.GetSectionalRowIndex(columnGrouping);
            if (!TryGetGridRow(columnGrouping, out uiRow))
            {
                uiRow = CreateGridRow(columnGrouping);
                //Because we want XML syncs to the UI automatically (negleting some indexes are not represented in the UI), we need to find the absolute UI row index
                int uiRowAbsoluteIndex = RdlWrapper.GetAbsoluteRowIndexFromColumnGroupingSectionalIndex(rowIndex); 
                GridRows.Insert(uiRowAbsoluteIndex, uiRow);
            }
            else
            {
                //Dynamically updates the Row height                
                uiRow.Height = new GridLength(LengthUnitConverter.ConvertToDi(columnGrouping.Height));
            }

            if (addGridCell)
            {
                AddUICellInColumnGroupings(rowIndex);
            }

            if (null != columnGrouping.DynamicColumns)
            {
                UpdateUIDynamicColumnsSubtotal(columnGrouping.DynamicColumns, addGridCell);
            }
        }

        /// <summary>
        /// Creates or resizes the detail row. With addGridCells, one detail host is inserted for
        /// each RDL matrix column, and the sectional row index is used as the row's position in
        /// MatrixRows.
        /// </summary>
        private void UpdateUIGrid(RDL.MatrixRow matrixRow, bool addGridCells)
        {
            GridRow uiRow = null;
            //rowIndex equals to the actual index in XML, including the ones which are not represented in UI
            int rowIndex = RdlWrapper.GetSectionalRowIndex(matrixRow);
            if (!TryGetGridRow(matrixRow, out uiRow))
            {
                uiRow = CreateGridRow(matrixRow);   
                //Because we want XML syncs to the UI automatically (negleting some indexes are not represented in the UI), we need to find the absolute UI row index
                int uiRowAbsoluteIndex = RdlWrapper.GetAbsoluteRowIndexFromMatrixRowSectionalIndex(rowIndex); 
                GridRows.Insert(uiRowAbsoluteIndex, uiRow);
            }
            else
            {
                //Dynamically updates the Row height                
                uiRow.Height = new GridLength(LengthUnitConverter.ConvertToDi(matrixRow.Height));
            }

            if (addGridCells)
            {
                for (int matrixColIndex = 0; matrixColIndex < RdlMatrix.MatrixColumns.Count; matrixColIndex++)
                {
                    AddUICellInDetails(rowIndex, matrixColIndex);
                }
            }
        }

        /// <summary>
        /// One subtotal row is shared by all row groupings. The first grouping with a subtotal
        /// creates it and appends it to the end of GridRows. Each grouping's subtotal host then
        /// goes into that row at the grouping's absolute column. A host that is already mapped is
        /// not added again, so a repeated call adds nothing.
        /// </summary>
        private void UpdateUIDynamicRowsSubtotal(DynamicRows dynamicRows, bool addGridCell)
        {
            if (!dynamicRows.HasSubtotal)
            {
                Logger.Debug("UpdateUIDynamicRowsSubtotal() param dynamicRows does not have a subtotal, returning...");
                return;
            }

            if (null == _DynamicRowsSubtotalGridRow)
            {
                _DynamicRowsSubtotalGridRow = new GridRow(this);
                UpdateUIDynamicRowsSubtotalRowHeight();
                GridRows.Add(_DynamicRowsSubtotalGridRow);
            }

            if (addGridCell)
            {
                ReportItemsHost gridCell = null;
                if (!TryGetUICell(dynamicRows.Subtotal, out gridCell))
                {
                    int rowGroupingIndex = RdlWrapper.GetAbsoluteColumnIndex((RowGrouping)dynamicRows.ParentElement);
                    gridCell = CreateMatrixUICell(dynamicRows.Subtotal);
                    _DynamicRowsSubtotalGridRow.Cells.Insert(rowGroupingIndex, gridCell);
                }
            }
        }

        /// <summary>
        /// Copies the wrapper's subtotal row height onto the row, and assigns only when it changed.
        /// The value goes straight into the GridLength without conversion. Without a subtotal row
        /// this does nothing.
        /// </summary>
        private void UpdateUIDynamicRowsSubtotalRowHeight()
        {
            if (null != _DynamicRowsSubtotalGridRow)
            {
                double subtotalRowHeight = RdlWrapper.DynamicRowsSubtotalRowHeight;
                if (subtotalRowHeight != _DynamicRowsSubtotalGridRow.Height.Value)
                {
                    _DynamicRowsSubtotalGridRow.Height = new GridLength(subtotalRowHeight);
                }
            }
        }

        /// <summary>
        /// Column counterpart with one difference: _DynamicColumnsSubtotalCount counts the subtotal
        /// hosts in the shared column, and the removal path uses that count to decide when to drop
        /// the column. Each host goes into its own grouping's grid row at the subtotal column.
        /// </summary>
        private void UpdateUIDynamicColumnsSubtotal(DynamicColumns dynamicColumns, bool addGridCell)
        {
            if (!dynamicColumns.HasSubtotal)
            {
                Logger.Debug("UpdateUIDynamicColumnsSubtotal() param dynamicColumns does not have a subtotal, returning...");
                return;
            }

            if (null == _DynaimcColumnsSubtotalGridColumn)
            {
                _DynaimcColumnsSubtotalGridColumn = new GridColumn();
                UpdateUIDynamicColumnsSubtotalColumnWidth();
                GridColumns.Add(_DynaimcColumnsSubtotalGridColumn);
                // A new column must start with a count of 0. A leftover count is logged and reset
                // so later removals do not drop the column too early or too late.
                if (0 != _DynamicColumnsSubtotalCount)
                {
                    Logger.Error("UpdateUIDynamicColumnsSubtotal() _DynamicColumnsSubtotalCount out of sync at the time I'm creating a new column obj (" + _DynamicColumnsSubtotalCount + ")");
                    _DynamicColumnsSubtotalCount = 0;
                }
            }
            if (addGridCell)
            {
                ReportItemsHost gridCell = null;
                if (!TryGetUICell(dynamicColumns.Subtotal, out gridCell))
                {
                    // For example, a grouping at absolute row 1 puts its subtotal host in
                    // GridRows[1], under the subtotal column.
                    int absoluteRowIndex = RdlWrapper.GetAbsoluteRowIndex((ColumnGrouping)dynamicColumns.ParentElement);
                    gridCell = CreateMatrixUICell(dynamicColumns.Subtotal);
                    GridRows[absoluteRowIndex].Cells.Insert(_DynaimcColumnsSubtotalGridColumn, gridCell);
                    _DynamicColumnsSubtotalCount++;
                }
            }
        }

        /// <summary>
        /// Column counterpart of UpdateUIDynamicRowsSubtotalRowHeight. It copies the wrapper's
        /// width only when it changed, and does nothing without a subtotal column.
        /// </summary>
        private void UpdateUIDynamicColumnsSubtotalColumnWidth()
        {
            if (null != _DynaimcColumnsSubtotalGridColumn)
            {
                double subtotalColumnWidth = RdlWrapper.DynamicColumnsSubtotalColumnWidth;
                if (subtotalColumnWidth != _DynaimcColumnsSubtotalGridColumn.Width.Value)
                {
                    _DynaimcColumnsSubtotalGridColumn.Width = new GridLength(subtotalColumnWidth);
                }
            }
        }
        #endregion

        #region Remove UI
        /// <summary>
        /// Removes the grouping's grid column and its mapping, then removes the header hosts from
        /// _CellMap: the dynamic host and its subtotal, or every static row host.
        /// </summary>
        private void RemoveUI(RowGrouping rowGrouping)
        {
            GridColumn uiCol = null;
            if (TryGetGridColumn(rowGrouping, out uiCol))
            {
                if (GridColumns.IndexOf(uiCol) == 0)
                {
                    // Column 0 is about to go, so the corner is first moved to column 1 with the
                    // wrapper's span. RowGroupings_CollectionChanged then resets it to row 0,
                    // column 0 with UpdateUICornerSize().
                    UpdateUICornerSize(1, null, RdlWrapper.CornerColumnSpan, null);
                }
                _GridColumnMap.Remove(rowGrouping);
                if (null != uiCol)
                {
                    GridColumns.Remove(uiCol);
                }
            }

            if (null != rowGrouping.DynamicRows)
            {
                if (rowGrouping.DynamicRows.HasSubtotal)
                {
                    RemoveUICellFromDynamicRowsSubtotal(rowGrouping.DynamicRows.Subtotal);
                }
                // Selection is updated while the host is still in _CellMap, and only then is the
                // mapping dropped.
                UpdateSelectedCellsAfterRemoveCellContent(rowGrouping.DynamicRows);
                _CellMap.Remove(rowGrouping.DynamicRows);
            }
            else if (null != rowGrouping.StaticRows)
            {
                foreach (RDL.StaticRow staticRow in rowGrouping.StaticRows)
                {
                    UpdateSelectedCellsAfterRemoveCellContent(staticRow);
                    _CellMap.Remove(staticRow);
                }
            }
            
        }


        /// <summary>
        /// Removes the matrix column's grid column and mapping. The detail cells are handled by the
        /// MatrixCells events.
        /// </summary>
        private void RemoveUI(RDL.MatrixColumn matrixColumn)
        {
            GridColumn uiCol = null;
            if (TryGetGridColumn(matrixColumn, out uiCol))
            {
                if (GridColumns.IndexOf(uiCol) == RdlWrapper.MatrixColumnsSectionStartingAbsColumnIndex)
                {
                    // When the first matrix column goes, the dynamic-column header hosts are moved
                    // one column right, off the column being removed.
                    // MatrixColumns_CollectionChanged then recomputes their span and start.
                    UpdateUIDynamicColumnGroupingsSize(RdlWrapper.ColumnGroupingDynamicColumnsColumnSpan, RdlWrapper.MatrixColumnsSectionStartingAbsColumnIndex + 1);
                }
                _GridColumnMap.Remove(matrixColumn);
                if (null != uiCol)
                {
                    GridColumns.Remove(uiCol);
                }
            }

            // The matrixColumn's RDLOneItemContainer(RDL.MatrixCell) will be removed from CHILD COLUMNS by events implementation
        }

        /// <summary>
        /// Mirrors RemoveUI(RowGrouping) on the row axis, moving the corner to row 1 when row 0 is
        /// removed.
        /// </summary>
        private void RemoveUI(ColumnGrouping columnGrouping)
        {
            GridRow uiRow = null;
            if (TryGetGridRow(columnGrouping, out uiRow))
            {
                if (GridRows.IndexOf(uiRow) == 0)
                {
                    UpdateUICornerSize(null, 1, null, RdlWrapper.CornerRowSpan);
                }

                _GridRowMap.Remove(columnGrouping);
                if (null != uiRow)
                {
                    GridRows.Remove(uiRow);
                }
            }

            if (null != columnGrouping.DynamicColumns)
            {
                if (columnGrouping.DynamicColumns.HasSubtotal)
                {
                    // Passes false because the subtotal host lives in this grouping's grid row,
                    // which has just been removed.
                    RemoveUICellFromDynamicColumnsSubtotal(columnGrouping.DynamicColumns.Subtotal, false);
                }
                UpdateSelectedCellsAfterRemoveCellContent(columnGrouping.DynamicColumns);
                _CellMap.Remove(columnGrouping.DynamicColumns);
            }
            else if (null != columnGrouping.StaticColumns)
            {
                foreach (RDL.StaticColumn staticColumn in columnGrouping.StaticColumns)
                {
                    UpdateSelectedCellsAfterRemoveCellContent(staticColumn);
                    _CellMap.Remove(staticColumn);
                }
            }
        }

        /// <summary>
        /// Removes the detail row. When it was the first detail row, the dynamic row-grouping hosts
        /// are moved down one row first, and afterwards every detail cell of the row is removed
        /// from _CellMap.
        /// </summary>
        private void RemoveUI(RDL.MatrixRow matrixRow)
        {
            GridRow uiRow = null;
            if (TryGetGridRow(matrixRow, out uiRow))
            {
                if (GridRows.IndexOf(uiRow) == RdlWrapper.MatrixRowsSectionStartingAbsRowIndex)
                {
                    UpdateUIDynamicRowGroupingsSize(RdlWrapper.RowGroupingDynamicRowsRowSpan, RdlWrapper.MatrixRowsSectionStartingAbsRowIndex + 1);
                }
                _GridRowMap.Remove(matrixRow);
                if (null != uiRow)
                {
                    GridRows.Remove(uiRow);
                }
            }
            
            foreach (RDL.MatrixCell matrixCellInDetails in matrixRow.MatrixCells)
            {
                UpdateSelectedCellsAfterRemoveCellContent(matrixCellInDetails);
                _CellMap.Remove(matrixCellInDetails);
            }
        }

        /// <summary>
        /// Takes the old parent row explicitly. MatrixCells_CollectionChanged gets it from the
        /// sender collection, because the removed cell is no longer among that collection's items.
        /// </summary>
        private void RemoveUICellFromDetails(RDL.MatrixRow oldParentRow, RDL.MatrixCell matrixCellRemoved)
        {
            if (null == oldParentRow)
            {
                Logger.Error("RemoveUICellFromDetails() old parent row is null!!");
                return;
            }

            GridRow parentRow = null;
            if (TryGetGridRow(oldParentRow, out parentRow) && (null != parentRow))
            {
                ReportItemsHost uiCell = null;
                if (TryGetUICell(matrixCellRemoved, out uiCell) && (null != uiCell))
                {
                    UpdateSelectedCellsAfterRemoveUICell(uiCell);
                    parentRow.Cells.Remove(uiCell);
                    _CellMap.Remove(matrixCellRemoved);
                }
            }
        }

        private void RemoveUICellFromStaticRow(RDL.StaticRow staticRowRemoved)
        {
            UpdateSelectedCellsAfterRemoveCellContent(staticRowRemoved);
            _CellMap.Remove(staticRowRemoved);
        }

        private void RemoveUICellFromStaticColumn(RDL.StaticColumn staticColumnRemoved)
        {
            UpdateSelectedCellsAfterRemoveCellContent(staticColumnRemoved);
            _CellMap.Remove(staticColumnRemoved);
        }

        /// <summary>
        /// Removes the host from the shared subtotal row and drops the row once its last cell is
        /// gone, which makes HasDynamicRowsSubtotalGridRow false. Called without a subtotal row, it
        /// only logs.
        /// </summary>
        private void RemoveUICellFromDynamicRowsSubtotal(Subtotal removedSubtotal)
        {
            if (null == _DynamicRowsSubtotalGridRow)
            {
                Logger.Error("RemoveUICellFromDynamicRowsSubtotal() is called when _DynamicRowsSubtotalGridRow is null...");
                return;
            }

            ReportItemsHost gridCell = null;
            if (TryGetUICell(removedSubtotal, out gridCell))
            {
                UpdateSelectedCellsAfterRemoveCellContent(removedSubtotal);
                _DynamicRowsSubtotalGridRow.Cells.Remove(gridCell);
                _CellMap.Remove(removedSubtotal);
                if (_DynamicRowsSubtotalGridRow.Cells.Count <= 0)
                {
                    GridRows.Remove(_DynamicRowsSubtotalGridRow);
                    _DynamicRowsSubtotalGridRow = null;
                }
            }
        }

        /// <summary>
        /// The number of cells in a column cannot be read the way a row's Cells can, so the count
        /// is decremented and the shared column is dropped when it reaches 0. For example, two
        /// grouping subtotals give a count of 2, and the column goes with the second removal. The
        /// host is taken out of its grid row only when tryRemovingFromGridCellCollection is true.
        /// </summary>
        private void RemoveUICellFromDynamicColumnsSubtotal(Subtotal removedSubtotal, bool tryRemovingFromGridCellCollection)
        {
            if (null == _DynaimcColumnsSubtotalGridColumn)
            {
                Logger.Error("RemoveUICellFromDynamicColumnsSubtotal() is called when _DynaimcColumnsSubtotalGridColumn is null...");
                return;
            }

            ReportItemsHost gridCell = null;
            if (TryGetUICell(removedSubtotal, out gridCell))
            {
                UpdateSelectedCellsAfterRemoveCellContent(removedSubtotal);
                if (tryRemovingFromGridCellCollection)
                {
                    // The host's own Grid.Row value decides which row to search; a value that is
                    // not an int falls back to row 0.
                    int rowIndex = gridCell.GetValue(Grid.RowProperty) as int? ?? 0;


                    if ((rowIndex < GridRows.Count) && !GridRows[rowIndex].Cells.Remove(gridCell))
                    {
                        Logger.Error("RemoveUICellFromDynamicColumnsSubtotal() failed to remove cell from Grid; row index=" + rowIndex);
                    }
                }
                _CellMap.Remove(removedSubtotal);

                _DynamicColumnsSubtotalCount--;
                if (_DynamicColumnsSubtotalCount <= 0)
                {
                    GridColumns.Remove(_DynaimcColumnsSubtotalGridColumn);
                    _DynaimcColumnsSubtotalGridColumn = null;
                }
            }
        }
        #endregion RemoveUI

        #region Add UI
        /// <summary>
        /// Inserts the corner host at row 0, column 0, spanning the wrapper's corner row and column
        /// spans. A matrix without a corner gets no host.
        /// </summary>
        private void AddUICellInCorner()
        {
            if (null != RdlMatrix.Corner)
            {
                //Create the UIElement first
                ReportItemsHost uiCellInCorner = CreateMatrixUICell(RdlMatrix.Corner);

                //Add the UIElement to the grid
                GridRows[0].Cells.Insert(0, uiCellInCorner, RdlWrapper.CornerRowSpan, RdlWrapper.CornerColumnSpan);
            }        
        }

        /// <summary>
        /// A dynamic grouping gets one host in column rowGroupingIndex, starting at the wrapper's
        /// row-groupings start row and spanning RowGroupingDynamicRowsRowSpan rows, followed by its
        /// subtotal. A static grouping gets a 1 × 1 host for each static row, stacked downward from
        /// that start row.
        /// </summary>
        private void AddUICellInRowGroupings(int rowGroupingIndex)
        {
            RowGrouping rowGrouping = RdlMatrix.RowGroupings[rowGroupingIndex];
            if (null != rowGrouping.DynamicRows)
            {
                //Create the UIElement first
                ReportItemsHost uiLastHeader = CreateMatrixUICell(rowGrouping.DynamicRows);

                //Add the UIElement to the grid
                GridRows[RdlWrapper.RowGroupingsStartingAbsRowIndex].Cells.Insert(rowGroupingIndex, uiLastHeader, RdlWrapper.RowGroupingDynamicRowsRowSpan, 1);

                //Add subtotal
                UpdateUIDynamicRowsSubtotal(rowGrouping.DynamicRows, true);
            }
            else if (null != rowGrouping.StaticRows)
            {
                // For example, three static rows land in rows start, start + 1 and start + 2 of
                // the grouping's column.
                for (int staticRowIndex = 0; staticRowIndex < rowGrouping.StaticRows.Count; staticRowIndex++)
                {
                    AddUICellForStaticRow(rowGrouping.StaticRows[staticRowIndex], rowGrouping, staticRowIndex, rowGroupingIndex);
                }
            }
            else
            {
                Logger.Error("InitializeMatrixUICells() RowGroupings[" + rowGroupingIndex + "] has neither DynamicRows nor StaticRows...");
            }
        }

        /// <summary>
        /// Adds a static row. Should only be called when the RDL matrix node is already constructed.
        /// </summary>
        private void AddUICellForStaticRow(StaticRow staticRow)
        {
            // Goes up through StaticRows, RowGrouping and RowGroupings to recover both indexes.
            // The casts throw if the RDL tree is not shaped that way.
            StaticRows currStaticRows = (StaticRows)staticRow.ParentElement;
            RowGrouping parentRowGrouping = (RowGrouping)currStaticRows.ParentElement;
            RowGroupings parentBody = (RowGroupings)parentRowGrouping.ParentElement;
            
            AddUICellForStaticRow(staticRow, parentRowGrouping, currStaticRows.IndexOf(staticRow), parentBody.IndexOf(parentRowGrouping));
        }

        private void AddUICellForStaticRow(StaticRow staticRow, RowGrouping parentRowGrouping, int staticRowIndex, int parentRowGroupingIndex)
        {
            ReportItemsHost uiLastHeader = CreateMatrixUICell(staticRow);
            // The grouping index is used directly as the grid column. For example, static row 1 of
            // grouping 0 goes to row start + 1, column 0.
            GridRows[RdlWrapper.RowGroupingsStartingAbsRowIndex + staticRowIndex].Cells.Insert(parentRowGroupingIndex, uiLastHeader, 1, 1);
        }

        /// <summary>
        /// Transposed version of AddUICellInRowGroupings. The grouping's index is its grid row, and
        /// hosts start at ColumnGroupingsStartingAbsColumnIndex. The dynamic host spans
        /// ColumnGroupingDynamicColumnsColumnSpan columns, and static hosts sit one per column.
        /// </summary>
        private void AddUICellInColumnGroupings(int columnGroupingIndex)
        {
            ColumnGrouping columnGrouping = RdlMatrix.ColumnGroupings[columnGroupingIndex];
            if (null != columnGrouping.DynamicColumns)
            {
                //Create the UIElement first
                ReportItemsHost uiLastHeader = CreateMatrixUICell(columnGrouping.DynamicColumns);

                //Add the UIElement to the grid
                GridRows[columnGroupingIndex].Cells.Insert(RdlWrapper.ColumnGroupingsStartingAbsColumnIndex, uiLastHeader, 1, RdlWrapper.ColumnGroupingDynamicColumnsColumnSpan);

                //Add subtotal
                UpdateUIDynamicColumnsSubtotal(columnGrouping.DynamicColumns, true);
            }
            else if (null != columnGrouping.StaticColumns)
            {
                for (int staticColumnIndex = 0; staticColumnIndex < columnGrouping.StaticColumns.Count; staticColumnIndex++)
                {
                    AddUICellForStaticColumn(columnGrouping.StaticColumns[staticColumnIndex], columnGrouping, staticColumnIndex, columnGroupingIndex);
                }
            }
            else
            {
                Logger.Error("InitializeMatrixUICells() ColumnGroupings[" + columnGroupingIndex + "] has neither DynamicColumns nor StaticColumns...");
            }
        }

        /// <summary>
        /// Adds a static column. Should only be called when the RDL matrix node is already constructed.
        /// </summary>
        private void AddUICellForStaticColumn(StaticColumn staticColumn)
        {
            StaticColumns currStaticColumns = (StaticColumns)staticColumn.ParentElement;
            ColumnGrouping parentColumnGroping = (ColumnGrouping)currStaticColumns.ParentElement;
            ColumnGroupings parentBody = (ColumnGroupings)parentColumnGroping.ParentElement;
            
            AddUICellForStaticColumn(staticColumn, parentColumnGroping, currStaticColumns.IndexOf(staticColumn), parentBody.IndexOf(parentColumnGroping));
        }

        private void AddUICellForStaticColumn(StaticColumn staticColumn, ColumnGrouping parentColumnGrouping, int staticColumnIndex, int parentColumnGroupingIndex)
        {
            ReportItemsHost uiLastHeader = CreateMatrixUICell(staticColumn);
            GridRows[parentColumnGroupingIndex].Cells.Insert(RdlWrapper.ColumnGroupingsStartingAbsColumnIndex + staticColumnIndex, uiLastHeader, 1, 1);
        }

        private void AddUICellInDetails(int matrixRowIndex, int matrixColumnIndex)
        {
            AddUICellInDetails(RdlMatrix.MatrixRows[matrixRowIndex], matrixColumnIndex);
        }
        
        /// <summary>
        /// The cell is taken by position from the row's MatrixCells, so matrixColumnIndex must be
        /// within that row's cell count.
        /// </summary>
        private void AddUICellInDetails(RDL.MatrixRow matrixRow, int matrixColumnIndex)
        {
            RDL.MatrixCell matrixCell = matrixRow.MatrixCells[matrixColumnIndex];
            //Create the UIElement first
            ReportItemsHost uiCell = CreateMatrixUICell(matrixCell); 

            //Add the UIElement to the grid
            //matrixColumnIndex is not the index in grid.cells, because some cells are empty and also grid's first half is column grouping...
            GridRow gridRow = null;
            if (TryGetGridRow(matrixRow, out gridRow))
            {
                gridRow.Cells.Insert(RdlWrapper.GetAbsoluteColumnIndexFromMatrixColumnSectionalIndex(matrixColumnIndex), uiCell);
            }
            else if (Logger.IsErrorEnabled)
            {
                Logger.Error("InitializeMatrixUICells() grid row not found; matrix column index = " + matrixColumnIndex);
            }
        }

        /// <summary>
        /// Adds a matrix cell in details arena. Should only be called when the RDL matrix node is already constructed.
        /// </summary>
        private void AddUICellInDetails(RDL.MatrixCell matrixCellInDetails)
        {
            // Recovers the position from the cell's parents: IndexOf on the MatrixCells collection
            // gives the column, and its parent MatrixRow gives the row.
            RDL.MatrixCells currMatrixCells = matrixCellInDetails.ParentElement as RDL.MatrixCells;
            if (null == currMatrixCells)
            {
                if (Logger.IsErrorEnabled)
                {
                    Logger.Error("AddUICellInDetails(IMatrixCell) the parent of matrix cell is not the expected type; it's a " 
                        + (null != matrixCellInDetails.ParentElement ? matrixCellInDetails.ParentElement.GetType().ToString() : "null"));
                }
                return;
            }
            RDL.MatrixRow parentRow = currMatrixCells.ParentElement as RDL.MatrixRow;
            if ((null == parentRow) && Logger.IsErrorEnabled)
            {
                Logger.Error("AddUICellInDetails(IMatrixCell) the parent of matrix cell collection is not the expected type; it's a " 
                    + (null != currMatrixCells.ParentElement ? currMatrixCells.ParentElement.GetType().ToString() : "null"));
            }

            AddUICellInDetails(parentRow, currMatrixCells.IndexOf(matrixCellInDetails));
        }

        #endregion AddUI
        #endregion Update Method

        //-- UpdateUI flavors

        #region UpdateUI
        private void UpdateUICornerSize()
        {
            if (null == RdlMatrix.Corner)
            {
                return; //There's no corner to update!
            }

            // Puts the corner back at row 0, column 0 with the wrapper's spans, using 1 for any
            // span of 0 or less, because a WPF Grid span must be at least 1.
            UpdateUICornerSize(0, 0, RdlWrapper.CornerColumnSpan > 0 ? RdlWrapper.CornerColumnSpan : 1, RdlWrapper.CornerRowSpan > 0 ? RdlWrapper.CornerRowSpan : 1);
        }
        #endregion

        #region Variables
        private static ILogger Logger;
        private readonly Matrix _RdlMatrix;
        private readonly ReportControl _OwnerReportControl;
        private ReportItemCtrlAdornerSelector _AdornerSelector;
        private MatrixRDLWrapper _RdlMatrixWrapper;
        /// <summary>
        /// True between Unloaded and the next Loaded, and tells MatrixControl_Loaded to build a new
        /// wrapper.
        /// </summary>
        private bool _WrapperClosed;
        private GridRow _DynamicRowsSubtotalGridRow;
        private GridColumn _DynaimcColumnsSubtotalGridColumn;
        /// <summary>
        /// Number of subtotal hosts in the shared subtotal column; it decides when that column is
        /// removed.
        /// </summary>
        private int _DynamicColumnsSubtotalCount;
        /// <summary>
        /// The RDL region behind a selection of several cells. It is null after a single selection
        /// or ClearSelection.
        /// </summary>
        private UIStyledCells _RdlCellsSelection;
        /// <summary>
        /// Carries the PreviewDragEnter result to the PreviewDragOver handler.
        /// </summary>
        private bool _ValidFieldDropFlag;

        /// <summary>
        /// Maps each RDL cell container to its UI host. Entries are added only by
        /// CreateMatrixUICell, and the removal methods drop them after the selection has been
        /// updated.
        /// </summary>
        private readonly Dictionary<RDLOneItemContainer, ReportItemsHost> _CellMap = new Dictionary<RDLOneItemContainer, ReportItemsHost>();
        /// <summary>
        /// Keys are MatrixRow or ColumnGrouping objects, the same objects as the Tag of the grid
        /// row each one maps to. The subtotal row is not in this map.
        /// </summary>
        private readonly Dictionary<object, GridRow> _GridRowMap = new Dictionary<object, GridRow>();
        /// <summary>
        /// Keys are MatrixColumn or RowGrouping objects; the subtotal column is not in this map.
        /// </summary>
        private readonly Dictionary<object, GridColumn> _GridColumnMap = new Dictionary<object, GridColumn>();
        #endregion
    }
}
