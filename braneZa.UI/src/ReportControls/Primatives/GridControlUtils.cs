/*
 * Static helpers for a GridControl that measure column and row offsets, find neighbouring or
 * boundary columns and rows, and keep the grid's SelectedItems in step with a SelectionManager
 * when cells are removed, when a whole row or column is selected, or when one child becomes the
 * sole selection. The selection helpers all read and change the same two pieces of state,
 * gridCtrl.SelectedItems and the SelectionManager passed in, so their order of calls decides what
 * ends up selected. The last helper turns an existing selection of styled cells into a border
 * command, or returns null when there is nothing to act on.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using System.Windows;
using TorriRa.Logging;
using TorriRa.RDL;
using TorriRa.BusinessLayer.Report;
using TorriRa.BusinessLayer;
using TorriRa.Sdk.Commands;

namespace TorriRa.UI.ReportControls.Primatives
{
    internal static class GridControlUtils
    {
        private static readonly TorriRa.Logging.ILogger Logger = TorriRa.BusinessLayer.SDK.GetLogger(typeof(GridControlUtils));

        public delegate RDLOneItemContainer UICellItemToRdlCellConverter(DependencyObject uiCellItem);

        /// <summary>
        /// Sums the widths of the columns from the first up to and including the given one, so the
        /// result is the offset of that column's far edge. Example: widths 10, 20 and 30 with the
        /// third column as the target give 10 + 20 + 30 = 60. Null entries are logged and skipped.
        /// </summary>
        public static double GetColumnWidthRelativeToGrid(GridControl ownerGrid, System.Windows.Controls.ColumnDefinition columnDefinition)
        {
            double width = 0.0;
            foreach (System.Windows.Controls.ColumnDefinition column in ownerGrid.ColumnDefinitions)
            {
                if (null == column)
                {
                    Logger.Error("GetWidthRelativeToGrid() ownerGrid.ColumnDefinitions containes null!!!");
                }
                else
                {
                    // A non-absolute width is only logged; its Value (a star factor, or 1 for
                    // Auto) is still added, so the sum is a true pixel offset only when every
                    // column is absolute.
                    if (false == column.Width.IsAbsolute)
                    {
                        Logger.Error("GetColumnWidthRelativeToGrid() unexpected width type: " + column.Width.GridUnitType);
                    }
                    width += column.Width.Value;

                    if (column == columnDefinition)
                    {
                        return width;
                    }
                }
            }
            // Reached when the column is not in the grid or is null; the caller then gets the
            // total width of all columns, not an error.
            Logger.Error("GetWidthRelativeToGrid() parameter columnDefinition is not in the grid?!");
            return width;
        }


        /// <summary>
        /// Same accumulation as the column version, over row heights. Example: heights 15 and 25
        /// with the second row as the target give 40. A row that is not in the grid yields the
        /// total height.
        /// </summary>
        public static double GetRowHeightRelativeToGrid(GridControl ownerGrid, System.Windows.Controls.RowDefinition rowDefinition)
        {
            double height = 0.0;
            foreach (System.Windows.Controls.RowDefinition row in ownerGrid.RowDefinitions)
            {
                if (null == row)
                {
                    Logger.Error("GetHeightRelativeToGrid() ownerGrid.RowDefinitions contains null!!!");
                }
                else
                {
                    if (false == row.Height.IsAbsolute)
                    {
                        Logger.Error("GetRowHeightRelativeToGrid() unexpected height type: " + row.Height.GridUnitType);
                    }
                    height += row.Height.Value;

                    if (row == rowDefinition)
                    {
                        return height;
                    }
                }
            }
            Logger.Error("GetHeightRelativeToGrid() parameter rowDefinition is not in the grid?!");
            return height;
        }


        /// <summary>
        /// Returns null when the column is not in the grid (IndexOf gives -1) or is the last one.
        /// Example: with 3 columns, index 2 gives 3 &gt;= 3, so null. The index comes from
        /// ColumnDefinitions but is used on GridColumns, so both lists must stay in the same order.
        /// </summary>
        public static GridColumn GetNextColumn(GridControl ownerGrid, System.Windows.Controls.ColumnDefinition columnDefinition)
        {
            int index = ownerGrid.ColumnDefinitions.IndexOf(columnDefinition);
            if (index < 0)
            {
                return null;
            }

            if ((index + 1) >= ownerGrid.ColumnDefinitions.Count)
            {
                return null;
            }
            return ownerGrid.GridColumns[index + 1];
        }


        /// <summary>
        /// Row counterpart of GetNextColumn; RowDefinitions and GridRows must likewise share the
        /// same order.
        /// </summary>
        public static GridRow GetNextRow(GridControl ownerGrid, System.Windows.Controls.RowDefinition rowDefinition)
        {
            int index = ownerGrid.RowDefinitions.IndexOf(rowDefinition);
            if (index < 0)
            {
                return null;
            }

            if ((index + 1) >= ownerGrid.RowDefinitions.Count)
            {
                return null;
            }
            return ownerGrid.GridRows[index + 1];
        }


        /// <summary>
        /// An empty grid returns false instead of throwing on index 0.
        /// </summary>
        public static bool IsFirstColumn(GridControl gridCtrl, System.Windows.Controls.ColumnDefinition columnDefinition)
        {
            if (gridCtrl.ColumnDefinitions.Count <= 0)
            {
                Logger.Warn("IsFirstColumn() gridCtrl does not have any columns");
                return false;
            }
            return gridCtrl.ColumnDefinitions[0] == columnDefinition;
        }


        public static bool IsFirstRow(GridControl gridCtrl, System.Windows.Controls.RowDefinition rowDefinition)
        {
            if (gridCtrl.RowDefinitions.Count <= 0)
            {
                Logger.Warn("IsFirstRow() gridCtrl does not have any rows");
                return false;
            }
            return gridCtrl.RowDefinitions[0] == rowDefinition;
        }


        /// <summary>
        /// Compares against the element at Count - 1; an empty grid returns false.
        /// </summary>
        public static bool IsLastColumn(GridControl gridCtrl, System.Windows.Controls.ColumnDefinition columnDefinition)
        {
            if (gridCtrl.ColumnDefinitions.Count <= 0)
            {
                Logger.Warn("IsLastColumn() gridCtrl does not have any columns");
                return false;
            }
            return (gridCtrl.ColumnDefinitions[gridCtrl.ColumnDefinitions.Count - 1] == columnDefinition);
        }


        public static bool IsLastRow(GridControl gridCtrl, System.Windows.Controls.RowDefinition rowDefinition)
        {
            if (gridCtrl.RowDefinitions.Count <= 0)
            {
                Logger.Warn("IsLastRow() gridCtrl does not have any rows");
                return false;
            }
            return (gridCtrl.RowDefinitions[gridCtrl.RowDefinitions.Count - 1] == rowDefinition);
        }


        /// <summary>
        /// More than one selected item clears the whole selection whichever cell was removed. A
        /// single selected item is cleared only when it is the element hosted by the removed cell;
        /// otherwise the selection is kept.
        /// </summary>
        public static void UpdateSelectedCellsAfterRemoveUICell(GridControl gridCtrl, ReportItemsHost uiCell)
        {
            if(1 < gridCtrl.SelectedItems.Count)
            {
                gridCtrl.SelectedItems.Clear();
            }
            else if (1 == gridCtrl.SelectedItems.Count)
            {
                if (gridCtrl.SelectedItems[0] == uiCell.SingleItemHostChildUIElement)
                {
                    gridCtrl.SelectedItems.Clear();
                }
            }
        }


        /// <summary>
        /// Hosts whose child is not an ISelectableControl, or not a FrameworkElement, are skipped.
        /// Children already selected are skipped too, so each one is hit in MultiSelection mode
        /// only while still unselected.
        /// </summary>
        public static void AddUIElementsToSelectedItems(IEnumerable<ReportItemsHost> uiCellHosts, SelectionManager selectionManager)
        {
            foreach (ReportItemsHost itemHost in uiCellHosts)
            {
                ISelectableControl selectableCtrl = itemHost.SingleItemHostChildUIElement as ISelectableControl;
                if ((null != selectableCtrl) &&
                    (false == selectableCtrl.SelectionState))
                {
                    var ctrl = itemHost.SingleItemHostChildUIElement as FrameworkElement;
                    if (null != ctrl)
                    {
                        selectionManager.ElementIsHit(ctrl, SelectionManager.Mode.MultiSelection);
                    }
                }
            }
        }


        /// <summary>
        /// This method will do the actually job to select a single row but also all the child elements
        /// in the row.
        /// 
        /// In case one of the child elements is already selected then the method will remove the child from the selection.
        /// 
        /// The method will not work on child elements that are not editable.
        /// </summary>
        public static void DoSelectRowWithReportItemsHostAsUiCell(GridControl gridCtrl, GridRow rowToSelect, SelectionManager selectionManager)
        {
            // The first non-null child in the row is removed from the grid's SelectedItems and hit
            // in the default mode; singleItem then turns false, and every later child that is
            // still unselected is added with MultiSelection.
            bool singleItem = true;

            int numColumns = gridCtrl.GridColumns.Count;
            for (int index = 0; index < numColumns; index++)
            {
                // Cells is read by position from 0 to the number of columns minus one, so it must
                // hold at least that many entries. A non-null cell that is not a ReportItemsHost
                // throws on the cast.
                UIElement child = ((IList<UIElement>)rowToSelect.Cells)[index];
                if (null != child)
                {
                    ReportItemsHost itemHost = (ReportItemsHost)child;
                    var ctrl = itemHost.SingleItemHostChildUIElement as FrameworkElement; 
                    if (null != ctrl)
                    {
                        if (true == singleItem)
                        {
                            singleItem = false;
                            gridCtrl.SelectedItems.Remove(ctrl);
                            selectionManager.ElementIsHit(ctrl);
                        }
                        else
                        {
                            ISelectableControl selectableCtrl = ctrl as ISelectableControl;
                            if ((null != selectableCtrl) &&
                                (false == selectableCtrl.SelectionState))
                            {
                                selectionManager.ElementIsHit(ctrl, SelectionManager.Mode.MultiSelection);
                            }
                        }
                    }
                }
            }
        }


        /// <summary>
        /// This method will do the actually job to select a single column but also all the child elements
        /// in the column.
        /// 
        /// In case one of the child elements is already selected then the method will remove the child from the selection.
        /// 
        /// The method will not work on child elements that are not editable.
        /// </summary>
        public static void DoSelectColumnWithReportItemsHostAsUiCell(GridControl gridCtrl, GridColumn columnToSelect, SelectionManager selectionManager)
        {
            // Same pattern as the row version, but walks every row and reads the cell keyed by the
            // column object rather than by position.
            bool singleItem = true;

            foreach (var gridRow in gridCtrl.GridRows)
            {
                var child = gridRow.Cells[columnToSelect];
                if (null != child)
                {
                    ReportItemsHost itemHost = (ReportItemsHost)child;
                    var ctrl = itemHost.SingleItemHostChildUIElement as FrameworkElement;
                    if (null != ctrl)
                    {
                        if (true == singleItem)
                        {
                            singleItem = false;
                            gridCtrl.SelectedItems.Remove(ctrl);
                            selectionManager.ElementIsHit(ctrl);
                        }
                        else
                        {
                            ISelectableControl selectableCtrl = ctrl as ISelectableControl;
                            if ((null != selectableCtrl) &&
                                (false == selectableCtrl.SelectionState))
                            {
                                selectionManager.ElementIsHit(ctrl, SelectionManager.Mode.MultiSelection);
                            }
                        }
                    }
                }
            }
        }


        /// <summary>
        /// With an empty selection the child is simply added. Otherwise every item other than the
        /// child is removed, walking backwards so that RemoveAt does not shift indexes not yet
        /// visited.
        /// </summary>
        public static void DoSelectChildForSingleSelect(GridControl gridCtrl, DependencyObject childItem)
        {
            if (0 >= gridCtrl.SelectedItems.Count)
            {
                gridCtrl.SelectedItems.Add(childItem);
            }
            else
            {
                for (int index = gridCtrl.SelectedItems.Count-1; index >= 0; index--)
                {
                    if (gridCtrl.SelectedItems[index] != childItem)
                    {
                        gridCtrl.SelectedItems.RemoveAt(index);
                    }
                }

                // Empty here means the child was not selected before, so it becomes the only
                // selection. If it was already selected it survives; a TextboxControl is then
                // switched to text input. Example: selection [A, B] with child B leaves [B], and
                // B, if a textbox, accepts typing.
                if (0 >= gridCtrl.SelectedItems.Count)
                {
                    gridCtrl.SelectedItems.Add(childItem);
                }
                else
                {
                    TextboxControl textbox = childItem as TextboxControl;
                    if (null != textbox)
                    {
                        textbox.TextboxOperationMode = TextboxControl.TextboxOperationModeType.TextInput;
                    }
                }
            }
        }

        /// <summary>
        /// Returns null when nothing is selected, and logs and returns null when items are selected
        /// but no styled cells were given. Otherwise the border, type, colour and width are passed
        /// straight to a new BorderAddRemoveCommand for the caller to run.
        /// </summary>
        public static IUndoableCommand CreateChangeBorderOnSelectedGridRegionCommandImpl(
            GridControl gridCtrl,
            TorriRa.RDL.UIStyledCells rdlCellsSelection,
            UICellItemToRdlCellConverter cellItemConverter,
            TorriRa.BusinessLayer.Report.Border border,
            BorderType borderType,
            string borderColor,
            string borderWidth)
        {
            if (0 >= gridCtrl.SelectedItems.Count)
            {
                return null;
            }
            if (null == rdlCellsSelection)
            {
                Logger.Error("CreateChangeBorderOnSelectedGridRegionCommandImpl() Unable to proceed because ((gridCtrl.SelectedItems.Count >= 1) && (null == rdlCellsSelection))");
                return null;
            }
            return new BorderAddRemoveCommand(rdlCellsSelection, border, borderType, borderColor, borderWidth);
        }
    }
}
