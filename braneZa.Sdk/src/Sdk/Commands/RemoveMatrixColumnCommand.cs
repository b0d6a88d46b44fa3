/*
 * Removes a matrix column by the index captured at construction and, on undo, re-adds the same
 * column object at that index with its width. The factory also deletes the whole matrix when the
 * column is its last. An _IsExecuted flag makes repeated calls return false with a warning.
 */
using System;
using TorriRa.BusinessLayer;
using TorriRa.RDL;
using TorriRa.Logging;

namespace TorriRa.Sdk.Commands
{
    public sealed class RemoveMatrixColumnCommand : IUndoableCommand
    {
        private static ILogger LOGGER = SDK.GetLogger("RemoveMatrixColumnCommand");
        private readonly Matrix _Matrix;
        private readonly MatrixColumn _MatrixCol;
        /// <summary>
        /// Captured once at construction, so it reflects the column's position when the command was
        /// created.
        /// </summary>
        private readonly int _OriginalIndex;
        private bool _IsExecuted = false;

        private RemoveMatrixColumnCommand(Matrix matrix, MatrixColumn column)
        {
            _Matrix = matrix;
            _MatrixCol = column;
            _OriginalIndex = matrix.MatrixColumns.IndexOf(column);
        }

        public static IUndoableCommand CreateCommand(MatrixColumn column)
        {
            // The cast expects column → collection → Matrix as the parent chain.
            Matrix theMatrix = (Matrix)column.ParentElement.ParentElement;
            IUndoableCommand theCommand = new RemoveMatrixColumnCommand(theMatrix, column);
            // For the last column, the composite deletes the matrix first and then removes the
            // column; this path does not check the matrix's parent element.
            if (theMatrix.MatrixColumns.Count == 1)
            {
                theCommand = new CompositeCommand(2)
                {
                    new DeleteReportItemCommand(theMatrix),
                    theCommand
                };
            }
            return theCommand;
        }

        #region IUndoableCommand Members

        public bool Unexecute()
        {
            if (!_IsExecuted)
            {
                LOGGER.Warn("On Unexecute: no-op because the command has not been executed or has unexecuted.");
                return false;
            }
            // The width string is read from the column object at undo time.
            _Matrix.AddColumn(_MatrixCol, _OriginalIndex, _MatrixCol.Width.ToString());
            _IsExecuted = false;
            return true;
        }

        public bool Execute()
        {
            if (_IsExecuted)
            {
                LOGGER.Warn("On Execute: no-op because the command has been executed.");
                return false;
            }

            // Removal goes by the stored index, so it relies on the columns not being reordered
            // since construction.
            _Matrix.RemoveColumn(_OriginalIndex);
            _IsExecuted = true;
            return true;
        }

        #endregion
    }
}
