/*
 * Removes a matrix row by the index captured at construction and, on undo, re-adds the same row
 * object at that index with its height. The factory also deletes the matrix when the row is its
 * last. An _IsExecuted flag turns repeated calls into warnings that return false.
 */
using System;
using TorriRa.BusinessLayer;
using TorriRa.RDL;
using TorriRa.Logging;

namespace TorriRa.Sdk.Commands
{
    public class RemoveMatrixRowCommand : IUndoableCommand
    {
        private static ILogger LOGGER = SDK.GetLogger("RemoveMatrixRowCommand");

        private readonly Matrix _Matrix;
        private readonly MatrixRow _MatrixRow;
        private readonly int _OriginalIndex;
        private bool _IsExecuted = false;
        private RemoveMatrixRowCommand(Matrix matrix, MatrixRow row)
        {
            _Matrix = matrix;
            _MatrixRow = row;
            // Captured once here; later changes to the row order are not reflected.
            _OriginalIndex = matrix.MatrixRows.IndexOf(row);
        }

        public static IUndoableCommand CreateCommand(MatrixRow row)
        {
            // The cast expects row → collection → Matrix as the parent chain.
            Matrix theMatrix = (Matrix)row.ParentElement.ParentElement;
            IUndoableCommand theCommand = new RemoveMatrixRowCommand(theMatrix, row);
            // For the last row, the composite deletes the matrix first and then removes the row,
            // whether or not the matrix has a parent element.
            if (theMatrix.MatrixRows.Count == 1)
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

            // The height string is read from the row object at undo time.
            _Matrix.AddRow(_MatrixRow, _OriginalIndex, _MatrixRow.Height.ToString());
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

            // Removal goes by the stored index, not by the row object.
            _Matrix.RemoveRow(_OriginalIndex);
            _IsExecuted = true;
            return true;
        }
        #endregion
    }
}
