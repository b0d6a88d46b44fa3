/*
 * Turns the result of dragging a table control's resize handle into one undoable command, or into
 * null when nothing changes. A bottom-right drag resizes the whole RDL table. Every other handle
 * changes the first or last RDL row or column. Unlike the matrix resize result, the difference is
 * computed in inches, with the control's rendered size converted from DI. Rows and columns receive
 * absolute new sizes through TableResizeRowCommand and TableResizeColumnCommand. Top and left
 * drags also move the table so that its bottom and right edges stay in place.
 */
using System;

namespace TorriRa.UI.InteractionLogic.ResizeImpl {
    using System;
    using System.Windows;

    using TorriRa.BusinessLayer;
    using TorriRa.Logging;
    using TorriRa.RDL;
    using TorriRa.Sdk;
    using TorriRa.Sdk.Commands;
    using static TorriRa.Sdk.Constants;
    using TorriRa.UI.ReportControls;
    using TorriRa.UI.ValueConverters;


    internal class MutableTableCtrlResizeResult : MutableReportItemCtrlResizeResult {
        public MutableTableCtrlResizeResult(TableControl tableCtrl, bool? isResizingOnBottomHalf, bool? isResizingOnRightHalf)
            : base(tableCtrl, isResizingOnBottomHalf, isResizingOnRightHalf) {
        }


        /// <summary>
        /// An invalid operation yields null. Only a drag with both flags true takes the whole-table
        /// path.
        /// </summary>
        public override IUndoableCommand CreateCommandFromResult() {
            if (!IsInvalidOperation) {
                if (!IsResizingOnBottomRight) {
                    return TryTableCtrlResizeHack(this);
                }
                else {
                    return CreateResizeOnBottomRightCommand(this);
                }
            }
            else {
                return null;
            }
        }


        private TableControl ResizedTableCtrl {
            get { return (TableControl)ResizedReportItemCtrl; }
        }


        private bool IsResizingOnBottomRight {
            get {
                // A null flag counts as not true, so a single-edge drag never takes the
                // whole-table path.
                return IsResizingOnBottomHalf == true && IsResizingOnRightHalf == true;
            }
        }


        /// <summary>
        /// Passes only the dimensions that differ from the stored RDL size by more than the
        /// IsAlmostEqual tolerance. An unchanged dimension is passed as null.
        /// </summary>
        private static IUndoableCommand CreateResizeOnBottomRightCommand(MutableTableCtrlResizeResult effectiveNewDimensions) {
            Table table = effectiveNewDimensions.ResizedTableCtrl.RdlTable;

            double? newHeight = null;
            double? newWidth = null;

            if (!ReportItemCtrlResizeMath.IsAlmostEqual(table.Height.Inches, effectiveNewDimensions.HeightInInches)) {
                newHeight  = effectiveNewDimensions.HeightInInches;
            }

            if (!ReportItemCtrlResizeMath.IsAlmostEqual(table.Width.Inches, effectiveNewDimensions.WidthInInches)) {
                newWidth = effectiveNewDimensions.WidthInInches;
            }

            if (newHeight == null && newWidth == null) {
                return null;    // No real action to take
            }
            else {
                return ReportItemCommandFactory.Instance.CreateResizeCommand(table, newHeight, newWidth);
            }
        }


        private static IUndoableCommand TryTableCtrlResizeHack(MutableTableCtrlResizeResult effectiveNewDimensions) {
            TableControl tableCtrl = effectiveNewDimensions.ResizedTableCtrl;

            // The minimum cell sizes are defined in DI. They are converted once here so that every
            // comparison below is in inches.
            double minCellHeightInInches = LengthUnitConverter.ConvertDiToInch(TableDefaults.MinCellHeightInDiUnits);
            double minCellWidthInInches = LengthUnitConverter.ConvertDiToInch(TableDefaults.MinCellWidthInDiUnits);

            Table table = tableCtrl.RdlTable;

            // Signed inch change for each axis. For bottom or right it is new minus current, so a
            // positive value means growth. For top or left it is current minus new, so a positive
            // value means the edge moved inward. Example: a rendered height of 2.0 in with
            // HeightInInches 1.5 gives Y = 0.5 on the top and -0.5 on the bottom.
            Point ptTopLeftDifference = new Point(0, 0);

            if (effectiveNewDimensions.IsResizingOnBottomHalf != null) {
                if (effectiveNewDimensions.IsResizingOnBottomHalf == true) {
                    ptTopLeftDifference.Y = effectiveNewDimensions.HeightInInches 
                                          - LengthUnitConverter.ConvertDiToInch(tableCtrl.ActualHeight);
                }
                else {
                    ptTopLeftDifference.Y = LengthUnitConverter.ConvertDiToInch(tableCtrl.ActualHeight) 
                                          - effectiveNewDimensions.HeightInInches;
                }
            }

            if (effectiveNewDimensions.IsResizingOnRightHalf != null) {
                if (effectiveNewDimensions.IsResizingOnRightHalf == true) {
                    ptTopLeftDifference.X = effectiveNewDimensions.WidthInInches 
                                          - LengthUnitConverter.ConvertDiToInch(tableCtrl.ActualWidth);
                }
                else {
                    ptTopLeftDifference.X = LengthUnitConverter.ConvertDiToInch(tableCtrl.ActualWidth) 
                                          - effectiveNewDimensions.WidthInInches;
                }
            }


            CompositeCommand resizeTableCompositeCommand = new CompositeCommand(3);
            MoveReportItemCommand moveCommand = null;


            // The control's GridRows count guards the branch, but the rows changed belong to the
            // RDL table. A missing first or last row skips the axis.
            if (effectiveNewDimensions.IsResizingOnBottomHalf != null && tableCtrl.GridRows.Count > 0) {
                if (effectiveNewDimensions.IsResizingOnBottomHalf == true) {
                    TableRow lastRow = ReportItemCtrlSizeUtils.GetLastRow(table);

                    if (lastRow != null) {
                        // Absolute new height that never drops under the minimum. For example, a
                        // 0.5 in last row with Y = -0.5 would reach 0, so the minimum is used
                        // instead. No command is added when the height is unchanged.
                        double newRowHeightInInches = Math.Max(lastRow.Height.Inches + ptTopLeftDifference.Y, minCellHeightInInches);

                        if (!ReportItemCtrlResizeMath.IsAlmostEqual(newRowHeightInInches, lastRow.Height.Inches)) {
                            resizeTableCompositeCommand.Add(new TableResizeRowCommand(lastRow, newRowHeightInInches));
                        }
                    }
                }
                else {
                    TableRow firstRow = ReportItemCtrlSizeUtils.GetFirstRow(table);

                    if (firstRow != null) {
                        double firstRowHeightInInches = firstRow.Height.Inches;
                        // A positive Y shrinks the first row. With the row at 0.75 in and Y = 0.5,
                        // the row becomes 0.25 in if that meets the minimum. Otherwise the shrink
                        // is cut to 0.75 minus the minimum, and the row ends exactly at the
                        // minimum.
                        double newRowHeightInInches = (firstRowHeightInInches - ptTopLeftDifference.Y >= minCellHeightInInches)
                                                    ? ptTopLeftDifference.Y : firstRowHeightInInches - minCellHeightInInches;

                        // A zero shift would neither resize nor move anything, so both steps are
                        // skipped.
                        if (!ReportItemCtrlResizeMath.IsAlmostEqual(newRowHeightInInches, 0)) {
                            resizeTableCompositeCommand.Add(new TableResizeRowCommand(firstRow, firstRowHeightInInches - newRowHeightInInches));

                            // This move command is shared with the column branch, which sets
                            // NewLeft on the same object.
                            if (moveCommand == null) {
                                moveCommand = new MoveReportItemCommand(table);
                                resizeTableCompositeCommand.Add(moveCommand);
                            }

                            // Shifts the top by the inches the first row lost or gained, which
                            // keeps the bottom edge fixed.
                            moveCommand.NewTop = table.Top.Inches + newRowHeightInInches;
                        }
                    }
                }
            }

            // The same steps for the horizontal axis, using widths, the width minimum and the left
            // position.
            if (effectiveNewDimensions.IsResizingOnRightHalf != null && tableCtrl.GridColumns.Count > 0) {
                if (effectiveNewDimensions.IsResizingOnRightHalf == true) {
                    TableColumn lastColumn = ReportItemCtrlSizeUtils.GetLastColumn(table);

                    if (lastColumn != null) {
                        double newColumnWidthInInches = Math.Max(lastColumn.Width.Inches + ptTopLeftDifference.X, minCellWidthInInches);

                        if (!ReportItemCtrlResizeMath.IsAlmostEqual(lastColumn.Width.Inches, newColumnWidthInInches)) {
                            resizeTableCompositeCommand.Add(new TableResizeColumnCommand(lastColumn, newColumnWidthInInches));
                        }
                    }
                }
                else {
                    TableColumn firstColumn = ReportItemCtrlSizeUtils.GetFirstColumn(table);

                    if (firstColumn != null) {
                        double firstColumnWidthInInches = firstColumn.Width.Inches;
                        double newColWidthInInches = (firstColumnWidthInInches - ptTopLeftDifference.X >= minCellWidthInInches)
                                                   ? ptTopLeftDifference.X : firstColumnWidthInInches - minCellWidthInInches;

                        if (!ReportItemCtrlResizeMath.IsAlmostEqual(newColWidthInInches, 0)) {
                            resizeTableCompositeCommand.Add(new TableResizeColumnCommand(firstColumn, firstColumnWidthInInches - newColWidthInInches));

                            if (moveCommand == null) {
                                moveCommand = new MoveReportItemCommand(table);
                                resizeTableCompositeCommand.Add(moveCommand);
                            }

                            moveCommand.NewLeft = table.Left.Inches + newColWidthInInches;
                        }
                    }
                }
            }

            // Null when every axis was unchanged or had no row or column to adjust.
            return (resizeTableCompositeCommand.Count > 0) ? resizeTableCompositeCommand : null;
        }
    }
}
