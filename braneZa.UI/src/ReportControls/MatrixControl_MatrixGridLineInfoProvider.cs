/*
 * Decides, for each row or column boundary of a MatrixControl, which cells get a grid line. This
 * lets the lines follow the matrix's merged header and subtotal hosts instead of drawing a plain
 * lattice. Both queries split the grid at the index where the wrapper says the detail section
 * starts. The boundary just before it, the header boundaries above or left of it, and the
 * boundaries inside the detail area each get their own layout. The last row or column returns
 * null. A single instance holds no state and is reached through Instance.
 */
using System;
using TorriRa.UI.ReportControls.Primatives;
using TorriRa.UI.Adorners;
using TorriRa.RDL;

namespace TorriRa.UI.ReportControls
{
    public partial class MatrixControl
    {
        private class MatrixGridLineInfoProvider : IGridLineInfoProvider
        {
            /// <summary>
            /// Private, so s_instance is the only instance.
            /// </summary>
            private MatrixGridLineInfoProvider()
            {
            }

            public static MatrixGridLineInfoProvider Instance
            {
                get
                {
                    return s_instance;
                }
            }

            /// <summary>
            /// Returns null for the last row, where no line follows.
            /// </summary>
            public GridLineInfo QueryGridRowLineInfo(GridControl gridCtrl, GridRow gridRow)
            {
                if (GridControlUtils.IsLastRow(gridCtrl, gridRow))
                {
                    return null;
                }

                MatrixControl matrixCtrl = (MatrixControl)gridCtrl;
                // The detail section's first row marks where the header rows end. For example, if
                // it is 2, row 1 is the boundary row and row 0 is a header row.
                int rowGroupingSectionEndingAbsRowIndex = matrixCtrl.RdlWrapper.MatrixRowsSectionStartingAbsRowIndex;
                
                int rowIndex = matrixCtrl.GridRows.IndexOf(gridRow);
                if (rowIndex == rowGroupingSectionEndingAbsRowIndex - 1)
                {
                    //Drawing lines for row grouping header
                    GridLineInfo retGridLineInfo = new GridLineInfo(matrixCtrl, gridRow, true);

                    // On the boundary row, the line in the last grid column, where the subtotal
                    // column is appended, is turned off unless this row's column grouping has a
                    // subtotal.
                    if (matrixCtrl.HasDynaimcColumnsSubtotalGridColumn)
                    {
                        if (!matrixCtrl.IsColumnGroupingSubtotalEnabledInRow(gridRow))
                        {
                            retGridLineInfo.SetLineInCell(matrixCtrl.GridColumns.Count - 1, false);
                        }
                    }
                    return retGridLineInfo;
                }
                else if ((rowGroupingSectionEndingAbsRowIndex > 0) && (rowIndex < rowGroupingSectionEndingAbsRowIndex - 1))
                {
                    //Drawing lines for column grouping header
                    GridLineInfo retGridLineInfo = new GridLineInfo(matrixCtrl, gridRow, false);

                    // A header row starts with lines off and turns them on only across the
                    // dynamic-column span, from MatrixColumnsSectionStartingAbsColumnIndex for
                    // ColumnGroupingDynamicColumnsColumnSpan cells.
                    retGridLineInfo.SetLineInCells(
                        matrixCtrl.RdlWrapper.MatrixColumnsSectionStartingAbsColumnIndex, 
                        matrixCtrl.RdlWrapper.ColumnGroupingDynamicColumnsColumnSpan, 
                        true);

                    if (matrixCtrl.HasDynaimcColumnsSubtotalGridColumn)
                    {
                        GridRow nextGridRow = null;
                        // The last column's line is drawn when this row or the next one carries a
                        // column-grouping subtotal, so each subtotal host is bordered on both
                        // sides.
                        if (matrixCtrl.IsColumnGroupingSubtotalEnabledInRow(gridRow) 
                                || ((null != (nextGridRow = GridControlUtils.GetNextRow(matrixCtrl, gridRow))) && matrixCtrl.IsColumnGroupingSubtotalEnabledInRow(nextGridRow)))
                        {
                            retGridLineInfo.SetLineInCell(matrixCtrl.GridColumns.Count - 1, true);
                        }
                    }
                    return retGridLineInfo;
                }
                else
                {
                    GridLineInfo retGridLineInfo = new GridLineInfo(matrixCtrl, gridRow, true);

                    //in the lower part of the row grouping
                    if ((rowIndex >= rowGroupingSectionEndingAbsRowIndex) && (rowIndex < matrixCtrl.RdlWrapper.DynamicRowsSubtotalStartingAbsRowIndex - 1))
                    {
                        // Inside the detail section, the line is turned off in each dynamic
                        // row-grouping column, because that grouping's header host spans these
                        // rows. The upper bound stops one row before the subtotal section starts.
                        RowGroupings currRowGroupings = matrixCtrl.RdlMatrix.RowGroupings;
                        for (int currGroupingIndex = 0; currGroupingIndex < currRowGroupings.Count; currGroupingIndex++)
                        {
                            if (null != currRowGroupings[currGroupingIndex].DynamicRows)
                            {
                                retGridLineInfo.SetLineInCell(matrixCtrl.RdlWrapper.GetAbsoluteColumnIndexFromRowGroupingSectionalIndex(currGroupingIndex), false);
                            }
                        }
                    }

                    // Outside the header rows, the last column's line is off whenever a subtotal
                    // column exists.
                    if (matrixCtrl.HasDynaimcColumnsSubtotalGridColumn)
                    {
                        retGridLineInfo.SetLineInCell(matrixCtrl.GridColumns.Count - 1, false);
                    }
                    return retGridLineInfo;
                }
            }

            /// <summary>
            /// Transposes QueryGridRowLineInfo: columns split at the detail section's first column,
            /// header columns turn lines on only across the dynamic-row span, and the last grid
            /// row, where the subtotal row is appended, plays the role of the subtotal column.
            /// </summary>
            public GridLineInfo QueryGridColumnLineInfo(GridControl gridCtrl, GridColumn gridColumn)
            {
                if (GridControlUtils.IsLastColumn(gridCtrl, gridColumn))
                {
                    return null;
                }

                MatrixControl matrixCtrl = (MatrixControl)gridCtrl;
                int colGroupingSectionEndingAbsColIndex = matrixCtrl.RdlWrapper.MatrixColumnsSectionStartingAbsColumnIndex;

                GridLineInfo gridLineInfo;

                int colIndex = matrixCtrl.GridColumns.IndexOf(gridColumn);
                // For example, if the detail section starts at column 2, column 1 is the boundary
                // and column 0 is a header column.
                if (colIndex == colGroupingSectionEndingAbsColIndex - 1)
                {
                    //Drawing lines for row grouping header
                    gridLineInfo = new GridLineInfo(matrixCtrl, gridColumn, true);

                    if (matrixCtrl.HasDynamicRowsSubtotalGridRow)
                    {
                        if (!matrixCtrl.IsRowGroupingSubtotalEnabledInColumn(gridColumn))
                        {
                            gridLineInfo.SetLineInCell(matrixCtrl.GridRows.Count - 1, false);
                        }
                    }
                    return gridLineInfo;
                }
                else if ((colGroupingSectionEndingAbsColIndex > 0) && (colIndex < colGroupingSectionEndingAbsColIndex - 1))
                {
                    //Drawing lines for column grouping header
                    gridLineInfo = new GridLineInfo(matrixCtrl, gridColumn, false);

                    // Turns lines on from the detail section's first row for
                    // RowGroupingDynamicRowsRowSpan rows, matching the span of the dynamic
                    // row-grouping host.
                    gridLineInfo.SetLineInCells(
                        matrixCtrl.RdlWrapper.MatrixRowsSectionStartingAbsRowIndex, 
                        matrixCtrl.RdlWrapper.RowGroupingDynamicRowsRowSpan, 
                        true);

                    if (matrixCtrl.HasDynamicRowsSubtotalGridRow)
                    {
                        GridColumn nextGridColumn = null;
                        if (matrixCtrl.IsRowGroupingSubtotalEnabledInColumn(gridColumn) 
                                || ((null != (nextGridColumn = GridControlUtils.GetNextColumn(matrixCtrl, gridColumn))) && matrixCtrl.IsRowGroupingSubtotalEnabledInColumn(nextGridColumn)))
                        {
                            gridLineInfo.SetLineInCell(matrixCtrl.GridRows.Count - 1, true);
                        }
                    }
                    return gridLineInfo;
                }
                else
                {
                    GridLineInfo retGridLineInfo = new GridLineInfo(matrixCtrl, gridColumn, true);

                    //in the right part of the column grouping
                    if ((colIndex >= colGroupingSectionEndingAbsColIndex) && (colIndex < matrixCtrl.RdlWrapper.DynamicColumnsSubtotalStartingAbsColumnIndex - 1))
                    {
                        // Turns the line off at each dynamic column grouping's header row, because
                        // that host spans these columns.
                        ColumnGroupings currColumnGroupings = matrixCtrl.RdlMatrix.ColumnGroupings;
                        for (int currGroupingIndex = 0; currGroupingIndex < currColumnGroupings.Count; currGroupingIndex++)
                        {
                            if (null != currColumnGroupings[currGroupingIndex].DynamicColumns)
                            {
                                retGridLineInfo.SetLineInCell(matrixCtrl.RdlWrapper.GetAbsoluteRowIndexFromColumnGroupingSectionalIndex(currGroupingIndex), false);
                            }
                        }
                    }

                    if (matrixCtrl.HasDynamicRowsSubtotalGridRow)
                    {
                        retGridLineInfo.SetLineInCell(matrixCtrl.GridRows.Count - 1, false);
                    }
                    return retGridLineInfo;
                }
            }

            /// <summary>
            /// Created eagerly when the type is initialized, so Instance needs no locking.
            /// </summary>
            static private MatrixGridLineInfoProvider s_instance = new MatrixGridLineInfoProvider();
        }
    }
}
