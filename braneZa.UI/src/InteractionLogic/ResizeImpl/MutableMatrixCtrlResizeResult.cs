/*
 * Turns the result of dragging a matrix control's resize handle into one undoable command, or into
 * null when nothing changes. CreateCommandFromResult picks the path. A bottom-right drag sets the
 * whole RDL matrix's height and width through the command factory. Any other handle changes the
 * outermost grid row or column by a delta in device-independent units, measured against the
 * control's ActualHeight and ActualWidth. Top and left drags also move the matrix so that its
 * bottom and right edges stay in place, and one move command serves both axes.
 */
namespace TorriRa.UI.InteractionLogic.ResizeImpl {
    using System.Windows;

    using TorriRa.BusinessLayer;
    using TorriRa.Logging;
    using TorriRa.RDL;
    using TorriRa.Sdk;
    using TorriRa.Sdk.Commands;
    using static TorriRa.Sdk.Constants;
    using TorriRa.UI.ReportControls;
    using TorriRa.UI.ReportControls.Primatives;
    using TorriRa.UI.ValueConverters;


    /// <summary>
    /// The two nullable flags say which side of each axis is dragged: true for bottom or right,
    /// false for top or left, and null when that axis is not part of the drag.
    /// </summary>
    internal class MutableMatrixCtrlResizeResult : MutableReportItemCtrlResizeResult {
        public MutableMatrixCtrlResizeResult(MatrixControl matrixCtrl, bool? isResizingOnBottomHalf, bool? isResizingOnRightHalf)
            : base(matrixCtrl, isResizingOnBottomHalf, isResizingOnRightHalf) {
        }


        /// <summary>
        /// An invalid operation yields null. Only a drag with both flags true takes the
        /// bottom-right path. Bottom-only, right-only and every top or left handle go through the
        /// row and column adjustment.
        /// </summary>
        public override IUndoableCommand CreateCommandFromResult() {
            if (!IsInvalidOperation) {
                if (!IsResizingOnBottomRight) {
                    return TryMatrixCtrlResizeHack(this);
                }
                else {
                    return CreateResizeOnBottomRightCommand(this);
                }
            }
            else {
                return null;
            }
        }


        private MatrixControl ResizedMatrixCtrl {
            get { return (MatrixControl)ResizedReportItemCtrl; }
        }


        private bool IsResizingOnBottomRight {
            get {
                // A null flag is not true, so a bottom-only drag, whose right flag is null, is not
                // treated as bottom-right.
                return IsResizingOnBottomHalf == true && IsResizingOnRightHalf == true;
            }
        }


        /// <summary>
        /// Passes only the dimensions that differ from the stored RDL size by more than the
        /// IsAlmostEqual tolerance. An unchanged dimension is passed as null.
        /// </summary>
        private static IUndoableCommand CreateResizeOnBottomRightCommand(MutableMatrixCtrlResizeResult effectiveNewDimensions) {
            Matrix matrix = effectiveNewDimensions.ResizedMatrixCtrl.RdlMatrix;

            double? newHeight = null;
            double? newWidth = null;

            if (!ReportItemCtrlResizeMath.IsAlmostEqual(matrix.Height.Inches, effectiveNewDimensions.HeightInInches)) {
                newHeight  = effectiveNewDimensions.HeightInInches;
            }

            if (!ReportItemCtrlResizeMath.IsAlmostEqual(matrix.Width.Inches, effectiveNewDimensions.WidthInInches)) {
                newWidth = effectiveNewDimensions.WidthInInches;
            }

            // Neither dimension changed, so the caller gets null instead of a resize.
            if (newHeight == null && newWidth == null) {
                return null;
            }
            else {
                return ReportItemCommandFactory.Instance.CreateResizeCommand(matrix, newHeight, newWidth);
            }
        }


        private static IUndoableCommand TryMatrixCtrlResizeHack(MutableMatrixCtrlResizeResult effectiveNewDimensions) {
            MatrixControl matrixCtrl = effectiveNewDimensions.ResizedMatrixCtrl;

            // Signed change in DI for each axis. For bottom or right it is new minus current, so a
            // positive value means growth. For top or left it is current minus new, so a positive
            // value means the edge moved inward. Example: ActualHeight 200 with HeightInDi 230
            // gives Y = 30 on the bottom and Y = -30 on the top. An axis with a null flag stays 0.
            Point ptTopLeftDifference = new Point(0, 0);

            if (effectiveNewDimensions.IsResizingOnBottomHalf != null) {
                if (effectiveNewDimensions.IsResizingOnBottomHalf == true) {
                    ptTopLeftDifference.Y = effectiveNewDimensions.HeightInDi - matrixCtrl.ActualHeight;
                }
                else {
                    ptTopLeftDifference.Y = matrixCtrl.ActualHeight - effectiveNewDimensions.HeightInDi;
                }
            }


            if (effectiveNewDimensions.IsResizingOnRightHalf != null) {
                if (effectiveNewDimensions.IsResizingOnRightHalf == true) {
                    ptTopLeftDifference.X = effectiveNewDimensions.WidthInDi - matrixCtrl.ActualWidth;
                }
                else {
                    ptTopLeftDifference.X = matrixCtrl.ActualWidth - effectiveNewDimensions.WidthInDi;
                }
            }


            // At most three commands are added: one row resize, one column resize and one move
            // that the top and left branches share.
            CompositeCommand resizeMatrixCompositeCommand = new CompositeCommand(3);
            MoveReportItemCommand moveCommand = null;

            Matrix matrix = matrixCtrl.RdlMatrix;

            // Matrix doesn't support resizing the outer row/column to be as small as a cell.  So we'll use
            // inner rows and columns (but ultimately we will modify the top-left offset of the matrix).

            if (effectiveNewDimensions.IsResizingOnBottomHalf != null && matrixCtrl.GridRows.Count > 0) {
                if (effectiveNewDimensions.IsResizingOnBottomHalf == true) {
                    if (!ReportItemCtrlResizeMath.IsAlmostEqual(ptTopLeftDifference.Y, 0)) {
                        GridRow lastRow = matrixCtrl.GridRows[matrixCtrl.GridRows.Count - 1];

                        // Clamp example: a 30 DI last row with Y = -50 would end at -20. If that
                        // is under MatrixDefaults.MinCellHeightInDiUnits, the delta becomes the
                        // minimum minus 30 and the row ends exactly at the minimum. Otherwise the
                        // full Y is applied.
                        double newRowHeightInDi = 
                            (lastRow.Height.Value + ptTopLeftDifference.Y >= MatrixDefaults.MinCellHeightInDiUnits)
                            ? ptTopLeftDifference.Y 
                            : MatrixDefaults.MinCellHeightInDiUnits - lastRow.Height.Value;

                        IUndoableCommand command = matrixCtrl.CreateResizeRowByDeltaCommand(lastRow, newRowHeightInDi, false);

                        if (command != null) {
                            resizeMatrixCompositeCommand.Add(command);
                        }
                    }
                }
                else {
                    if (!ReportItemCtrlResizeMath.IsAlmostEqual(ptTopLeftDifference.Y, 0)) {
                        GridRow firstRow = matrixCtrl.GridRows[0];

                        // A positive Y shrinks the first row. With the row at 50 and Y = 20, the
                        // row is resized by -20 if 30 meets the minimum. Otherwise it shrinks only
                        // down to the minimum.
                        double newRowHeightInDi = 
                            (firstRow.Height.Value - ptTopLeftDifference.Y >= MatrixDefaults.MinCellHeightInDiUnits)
                            ? ptTopLeftDifference.Y
                            : firstRow.Height.Value - MatrixDefaults.MinCellHeightInDiUnits;

                        IUndoableCommand command = matrixCtrl.CreateResizeRowByDeltaCommand(firstRow, -newRowHeightInDi, false);

                        if (command != null) {
                            resizeMatrixCompositeCommand.Add(command);
                        }

                        // Created once and added before its properties are set. The column branch
                        // reuses it, so a top-left drag produces a single move.
                        if (moveCommand == null) {
                            moveCommand = new MoveReportItemCommand(matrix);
                            resizeMatrixCompositeCommand.Add(moveCommand);
                        }

                        // Shifts the top by the same amount the first row lost or gained, which
                        // keeps the bottom edge fixed. The amount is converted from DI to inches
                        // because the RDL position is stored in inches.
                        moveCommand.NewTop = matrix.Top.Inches + LengthUnitConverter.ConvertDiToInch(newRowHeightInDi);
                    }
                }
            }

            // The same steps for the horizontal axis, using column widths, MinCellWidthInDiUnits
            // and the left position.
            if (effectiveNewDimensions.IsResizingOnRightHalf != null && matrixCtrl.GridColumns.Count > 0) {
                if (effectiveNewDimensions.IsResizingOnRightHalf == true) {
                    if (!ReportItemCtrlResizeMath.IsAlmostEqual(ptTopLeftDifference.X, 0)) {
                        GridColumn lastColumn = matrixCtrl.GridColumns[matrixCtrl.GridColumns.Count - 1];

                        double newColWidthInDi = 
                            (lastColumn.Width.Value + ptTopLeftDifference.X >= MatrixDefaults.MinCellWidthInDiUnits)
                            ? ptTopLeftDifference.X 
                            : MatrixDefaults.MinCellWidthInDiUnits - lastColumn.Width.Value;

                        IUndoableCommand command = matrixCtrl.CreateResizeColumnByDeltaCommand(lastColumn, newColWidthInDi, false);

                        if (command != null) {
                            resizeMatrixCompositeCommand.Add(command);
                        }
                    }
                }
                else {
                    if (!ReportItemCtrlResizeMath.IsAlmostEqual(ptTopLeftDifference.X, 0)) {
                        GridColumn firstColumn = matrixCtrl.GridColumns[0];

                        double newColWidthInDi = 
                            (firstColumn.Width.Value - ptTopLeftDifference.X >= MatrixDefaults.MinCellWidthInDiUnits)
                            ? ptTopLeftDifference.X
                            : firstColumn.Width.Value - MatrixDefaults.MinCellWidthInDiUnits;

                        IUndoableCommand command = matrixCtrl.CreateResizeColumnByDeltaCommand(firstColumn, -newColWidthInDi, false);

                        if (command != null) {
                            resizeMatrixCompositeCommand.Add(command);
                        }


                        if (moveCommand == null) {
                            moveCommand = new MoveReportItemCommand(matrix);
                            resizeMatrixCompositeCommand.Add(moveCommand);
                        }

                        // Sets only NewLeft, so a NewTop already set by the row branch stays in
                        // the same command.
                        moveCommand.NewLeft = matrix.Left.Inches + LengthUnitConverter.ConvertDiToInch(newColWidthInDi);
                    }
                }
            }

            return (resizeMatrixCompositeCommand.Count > 0) ? resizeMatrixCompositeCommand : null;
        }


        private static ILogger Logger = BusinessLayer.SDK.GetLogger(typeof(MutableMatrixCtrlResizeResult));
    }
}
