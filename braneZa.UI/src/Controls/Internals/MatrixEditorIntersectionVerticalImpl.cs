using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Collections.Specialized;
using TorriRa.RDL;
using TorriRa.BusinessLayer;
using TorriRa.Sdk;
using static TorriRa.Sdk.Constants;
using TorriRa.Sdk.Commands;
using TorriRa.BusinessLayer.Report;

namespace TorriRa.UI.Controls.Internals
{
    /// <summary>
    /// Impl for the vertical intersection editor
    /// </summary>
    internal class MatrixEditorIntersectionVerticalImpl : MatrixEditorIntersectionImpl
    {
        /// <summary>
        /// First cell of each row whose text is non-empty. It is null between Cleanup and the next
        /// Setup.
        /// </summary>
        private ObservableCollection<MatrixCell> _valuesInFirstColumn;

        /// <summary>
        /// .ctor
        /// </summary>
        /// <param name="rdlMatrix"></param>
        /// <param name="view"></param>
        /// <param name="cmdMgr"></param>
        public MatrixEditorIntersectionVerticalImpl(Matrix rdlMatrix, IMatrixEditorControl view, ICommandManager cmdMgr)
            : base(rdlMatrix, view, cmdMgr)
        {
        }

        #region Base class implementation

        public override MatrixEditorIntersectionType IntersectionType
        {
            get
            {
                return MatrixEditorIntersectionType.Vertical;
            }
        }

        public override void SetupViewValuesItemSrc()
        {
            // rebuild the collection of intersection values
            this._valuesInFirstColumn = new ObservableCollection<MatrixCell>();
            // Filled before binding, so the view never shows an empty list first. The handler is
            // attached after the fill, so the fill does not trigger a rebuild.
            this.RebuildFirstColumnValues();

            // bind our ItemsSrc to the view
            View.ValuesItemsSource = this._valuesInFirstColumn;

            // watch for changes to the matrix rows list collection that can/will affect the values list
            this.RdlMatrix.MatrixRows.CollectionChanged += new NotifyCollectionChangedEventHandler(this.MatrixRows_CollectionChanged);
        }

        public override void CleanupViewValuesItemsSrc()
        {
            // stop watching for changes to the matrix rows list collection
            this.RdlMatrix.MatrixRows.CollectionChanged -= new NotifyCollectionChangedEventHandler(this.MatrixRows_CollectionChanged);

            this._valuesInFirstColumn = null; // cleanup 

            View.ValuesItemsSource = null;
        }

        public override void RefreshViewValuesList()
        {
            this.RebuildFirstColumnValues();
        }

        public override void AddValue(TorriRa.RDL.Field dataField)
        {
            // get the next row
            int rowIndexOfCell;
            MatrixCell nextMatrixCell;
            MatrixEditorIntersectionVerticalImpl.GetOrCreateNextIntersectionCell(this.RdlMatrix, this.CommandManager, out nextMatrixCell, out rowIndexOfCell);
            MatrixEditorUtils.SetMatrixIntersectionCellText(nextMatrixCell, dataField, this.CommandManager);

            // insert data field into static row grouping
            MatrixEditorIntersectionVerticalImpl.AddStaticRowGrouping(this.RdlMatrix, rowIndexOfCell, dataField, CommandManager);

            // force refresh, because its not getting updated by other handlers (because replacing the Cell/Row doesn't raise event)
            this.RefreshViewValuesList();
        }

        public override void MoveValue(MatrixEditorItemMoveType moveDirection, MatrixCell itemToMove)
        {
            switch (moveDirection)
            {
                case MatrixEditorItemMoveType.MoveDown:
                    this.HandleMoveValueDown(itemToMove);
                    break;
                case MatrixEditorItemMoveType.MoveToBeginning:
                    this.HandleMoveValueToBeginning(itemToMove);
                    break;
                case MatrixEditorItemMoveType.MoveToEnd:
                    this.HandleMoveValueToEnd(itemToMove);
                    break;
                case MatrixEditorItemMoveType.MoveUp:
                    this.HandleMoveValueUp(itemToMove);
                    break;
                // Unknown directions leave the matrix unchanged.
                default:
                    return;
            }
        }

        /// <summary>
        /// Remove a value
        /// </summary>
        /// <param name="itemToRemove"></param>
        public override void RemoveValue(MatrixCell itemToRemove)
        {
            // DELETE row
            if (this.RdlMatrix.MatrixRows.Count > 1)
            {
                IUndoableCommand cmd = RemoveMatrixRowCommand.CreateCommand(itemToRemove.GetParentMatrixRow());
                if (cmd != null)
                {
                    CommandManager.DoCommand(cmd);
                }
            }
            // "DELETE" cell
            else if (this.RdlMatrix.MatrixRows.Count == 1)
            {
                // there is only one row, just empty the value (leave the textbox!)
                Textbox cellTextbox = itemToRemove.ReportItem as Textbox;
                if (cellTextbox != null)
                {
                    // 1) clear the text of the matrix-cell textbox
                    // 2) change the display name of the textbox so that it clears this setting
                    CompositeCommand compCmd = new CompositeCommand(3);
                    compCmd.Add(TextChangeCommand.CreateCommand(cellTextbox, string.Empty));
                    // Resetting to a default name drops the name that was derived from the removed
                    // field.
                    compCmd.Add(new DisplayNameChangeCommand(cellTextbox, cellTextbox.OwnerReport.DefaultName(IdentifiableKeyType.Name, IdentifiableElementType.Textbox)));

                    // if there is a corresponding static row, clear out that textbox as well
                    RowGrouping staticRowGrp = this.RdlMatrix.GetStaticRowGrouping();
                    if (staticRowGrp != null)
                    {
                        // Only StaticRows[0] is cleared, since this branch runs only when the
                        // matrix has exactly one row.
                        Textbox srTextbox = staticRowGrp.StaticRows[0].ReportItem as Textbox;
                        if (srTextbox != null)
                        {
                            compCmd.Add(TextChangeCommand.CreateCommand(srTextbox, string.Empty));
                        }
                    }

                    CommandManager.DoCommand(compCmd);

                    // Runs after the composite so it sees the cleared static text. It is issued as
                    // its own command, not inside compCmd.
                    MatrixEditorUtils.RemoveEmptyRowGroupings(RdlMatrix, CommandManager);

                    this.RefreshViewValuesList();
                }
            }
        }

        public override MatrixEditorIntersectionImpl CreateImplForNewIntersectionMode(MatrixEditorIntersectionType newIntersectionMode)
        {
            MatrixEditorIntersectionImpl newImpl = null;

            switch (newIntersectionMode)
            {
                case MatrixEditorIntersectionType.Horizontal:
                    // V->H, switch impl.
                    MatrixEditorUtils.TransposeIntersection(this.RdlMatrix, CommandManager);
                    newImpl = new MatrixEditorIntersectionHorizontalImpl(this.RdlMatrix, this.View, this.CommandManager);
                    break;
                case MatrixEditorIntersectionType.Vertical:
                    // V->V
                    newImpl = new MatrixEditorIntersectionVerticalImpl(this.RdlMatrix, this.View, this.CommandManager);
                    break;
                case MatrixEditorIntersectionType.Mixed:
                    // V->M, this is really just degenerate case of M->M
                    newImpl = MatrixEditorIntersectionHorizontalImpl.CreateMixedModeImpl(this.RdlMatrix, this.View, this.CommandManager);
                    break;
                default:
                    // Unknown modes keep this instance, so the caller sees no change.
                    newImpl = this; // any other conversion does not alter this impl
                    break;
            }

            return newImpl;
        }

        #endregion

        #region Initial values list (first column) management

        /// <summary>
        /// Every kind of change rebuilds the whole list, so the event details are not used.
        /// </summary>
        private void MatrixRows_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // currently, ok to rebuild for all actions
            this.RebuildFirstColumnValues();
        }

        private void RebuildFirstColumnValues()
        {
            // Cleared first so repeated rebuilds never duplicate entries.
            this._valuesInFirstColumn.Clear();

            // no cells in first column unless there are rows and columns
            if (this.RdlMatrix.MatrixColumns.Count <= 0 || this.RdlMatrix.MatrixRows.Count <= 0)
            {
                return;
            }

            foreach (MatrixRow mr in this.RdlMatrix.MatrixRows)
            {
                // Rows whose first cell has no text are skipped. The list can therefore be shorter
                // than MatrixRows, so moves look up the row index from MatrixRows, never from this
                // list.
                if (mr != null && mr.MatrixCells.Count > 0 && MatrixEditorUtils.IsNonEmptyTextMatrixCell(mr.MatrixCells[0]))
                {
                    this._valuesInFirstColumn.Add(mr.MatrixCells[0]);
                }
            }
        }

        #endregion

        /// <summary>
        /// Helper method
        /// </summary>
        /// <param name="rdlMatrix"></param>
        /// <param name="cmdMgr"></param>
        /// <param name="nextMatrixCell"></param>
        /// <param name="rowIndexOfCell"></param>
        private static void GetOrCreateNextIntersectionCell(Matrix rdlMatrix, ICommandManager cmdMgr, out MatrixCell nextMatrixCell, out int rowIndexOfCell)
        {
            nextMatrixCell = null;
            rowIndexOfCell = -1;

            // if no existing columns, insert the column for "first" intersection value
            if (rdlMatrix.MatrixColumns.Count <= 0)
            {
                cmdMgr.DoCommand(new InsertMatrixColumnCommand(rdlMatrix, MatrixDefaults.ColumnSize, 0, InsertPosition.Before));
            }

            string rowHeight = MatrixDefaults.RowSize;

            // if there is 1 row with empty cell, then just fill in the cell...
            if (1 == rdlMatrix.MatrixRows.Count && rdlMatrix.MatrixRows[0].MatrixCells[0].ReportItem is Textbox &&
                !MatrixEditorUtils.IsNonEmptyTextMatrixCell(rdlMatrix.MatrixRows[0].MatrixCells[0]))
            {
                rowIndexOfCell = 0;
            }
            else
            {
                // default: insert new row after
                rowIndexOfCell = rdlMatrix.MatrixRows.Count;
                cmdMgr.DoCommand(new InsertMatrixRowCommand(rdlMatrix, rowHeight, rowIndexOfCell, InsertPosition.Before));
            }

            nextMatrixCell = rdlMatrix.MatrixRows[rowIndexOfCell].MatrixCells[0];

            return;
        }

        /// <summary>
        /// Helper method
        /// </summary>
        /// <returns></returns>
        private static void AddStaticRowGrouping(Matrix rdlMatrix, int rowIndex, Field dataField, ICommandManager cmdMgr)
        {
            bool blankedOut = false;
            RowGrouping staticRowGrp = rdlMatrix.GetStaticRowGrouping();
            if (staticRowGrp == null)
            {
                // The grouping is appended after the existing row groupings. It is sized with the
                // column default because it takes up a header column.
                cmdMgr.DoCommand(new InsertStaticRowGroupingCommand(rdlMatrix, MatrixDefaults.ColumnSize, rdlMatrix.RowGroupings.Count, InsertPosition.Before));

                staticRowGrp = rdlMatrix.GetStaticRowGrouping();
                blankedOut = true;
            }

            // Static rows are indexed by matrix row index, so they must stay in step with
            // MatrixRows.
            MatrixEditorUtils.SetStaticGroupText(staticRowGrp.StaticRows[rowIndex], dataField, cmdMgr);

            // Only a grouping created here is checked for empty groupings. A grouping that already
            // existed is left as it was.
            if (blankedOut)
            {
                MatrixEditorUtils.RemoveEmptyRowGroupings(rdlMatrix, cmdMgr);
            }
        }

        private void HandleMoveValueUp(MatrixCell itemToMove)
        {
            // IndexOf returns -1 for a row not in the list, and the <= 0 check also returns in
            // that case.
            int currIdx = this.RdlMatrix.MatrixRows.IndexOf(itemToMove.GetParentMatrixRow());
            if (currIdx <= 0)
            {
                return; // already at top-most pos
            }

            this.MoveValueCore(itemToMove, currIdx, currIdx - 1);
        }

        private void HandleMoveValueDown(MatrixCell itemToMove)
        {
            int currIdx = this.RdlMatrix.MatrixRows.IndexOf(itemToMove.GetParentMatrixRow());
            int endIdx = this.RdlMatrix.MatrixRows.Count - 1;
            if (endIdx <= currIdx)
            {
                return; // already at bottom-most pos
            }

            this.MoveValueCore(itemToMove, currIdx, currIdx + 1);
        }

        private void HandleMoveValueToBeginning(MatrixCell itemToMove)
        {
            int currIdx = this.RdlMatrix.MatrixRows.IndexOf(itemToMove.GetParentMatrixRow());
            if (currIdx <= 0)
            {
                return; // already at first pos
            }

            this.MoveValueCore(itemToMove, currIdx, 0);
        }

        private void HandleMoveValueToEnd(MatrixCell itemToMove)
        {
            int currIdx = this.RdlMatrix.MatrixRows.IndexOf(itemToMove.GetParentMatrixRow());
            int endIdx = this.RdlMatrix.MatrixRows.Count - 1;
            if (endIdx <= currIdx)
            {
                return; // already at end-most pos
            }

            // endIdx is Count - 1. After MoveValueCore removes the row, inserting before that
            // index appends it.
            this.MoveValueCore(itemToMove, currIdx, endIdx);
        }

        private void MoveValueCore(MatrixCell itemToMove, int currIdx, int endIdx)
        {
            // multiple commands to do the move of the matrix row
            CompositeCommand compCmd = new CompositeCommand(2);
            MatrixRow itemToMoveRow = itemToMove.GetParentMatrixRow();
            compCmd.Add(RemoveMatrixRowCommand.CreateCommand(itemToMoveRow));
            // Removal runs first, so endIdx is a position in the shortened list. Moving row 1 of 4
            // to the end removes it (3 rows left) and inserts before index 3, which is the last
            // slot. Both steps are one composite, so a single undo restores the order.
            compCmd.Add(new InsertMatrixRowCommand(this.RdlMatrix, itemToMoveRow, endIdx, InsertPosition.Before));
            CommandManager.DoCommand(compCmd);

            this.RefreshViewValuesList();
        }
    }
}
