/*
 * Inserts a row into a matrix at an index adjusted from a relative position, as an undoable
 * command. It either creates a new row of a given height or re-adds a supplied row object. The
 * _IsExecuted flag makes repeated Execute or Unexecute calls log a warning and return false. Undo
 * removes the row found at the same index.
 */
using System.Linq;
using TorriRa.BusinessLayer;
using TorriRa.RDL;
using TorriRa.Logging;

namespace TorriRa.Sdk.Commands
{
    public class InsertMatrixRowCommand : IUndoableCommand
    {
        private static ILogger LOGGER = SDK.GetLogger("InsertMatrixColumnCommand");

        private readonly Matrix _Matrix;
        private readonly string _RowHeight;
        private readonly int _TargetIndex;
        /// <summary>
        /// With the height constructor this is null until the first Execute; afterward the created
        /// row is kept, so redo re-adds that same object.
        /// </summary>
        private MatrixRow _Item;
        private bool _IsExecuted = false;

        public InsertMatrixRowCommand(Matrix matrix, string rowHeight, int relativeIndex, Constants.InsertPosition insertPosition)
        {
            _Matrix = matrix;
            _RowHeight = rowHeight;
            _TargetIndex = TableCommandUtil.GetAdjustedIndex(relativeIndex, insertPosition);
        }

        public InsertMatrixRowCommand(Matrix matrix, MatrixRow row, int relativeIndex, Constants.InsertPosition insertPosition)
        {
            _Matrix = matrix;
            _Item = row;
            // Taken from the supplied row, so re-adding keeps its current height.
            _RowHeight = row.Height.ToString();
            _TargetIndex = TableCommandUtil.GetAdjustedIndex(relativeIndex, insertPosition);
        }

        #region IUndoableCommand Members

        public bool Unexecute()
        {
            if (!_IsExecuted)
            {
                LOGGER.Warn("On Unexecute: no-op because the command has not been executed or has unexecuted.");
                return false;
            }
            if (LOGGER.IsInfoEnabled)
                LOGGER.Info("On Unexecute: " + _Item.ToString() + " is removed from " + _Matrix.MatrixColumns.ToString() + " at index: " + _TargetIndex);
            // Removal goes by index, not by row object, so it relies on the matrix rows keeping
            // this row at _TargetIndex between Execute and Unexecute.
            _Matrix.RemoveRow(_TargetIndex);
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

            // Only the first run of a height-built command creates a row; redo and the row
            // constructor both take the AddRow overload that reuses _Item.
            if (_Item == null)
            {
                _Item = _Matrix.AddRow(_TargetIndex, _RowHeight);
            }
            else
            {
                _Matrix.AddRow(_Item, _TargetIndex, _RowHeight);
            }
            _IsExecuted = true;
            if (LOGGER.IsInfoEnabled)
                LOGGER.Info("On Execute: " + _Item.ToString() + " is inserted to " + _Matrix.MatrixColumns.ToString() + " at index: " + _TargetIndex);
            return true;
        }
        #endregion
    }
}
