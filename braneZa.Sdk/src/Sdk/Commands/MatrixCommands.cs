/*
 * Provides two undoable commands that edit a Matrix by swapping cells. The intersection-cell
 * command turns two cells into (column, row) positions when it is built, then makes the same swap
 * call on both Execute and Unexecute, with an _isExecuted flag keeping the two calls alternating.
 * The static row/column command works the same way with the matrix's own static swap, and turns a
 * NotSupportedException into a false result.
 */
using System;

using TorriRa.BusinessLayer;
using TorriRa.RDL;

namespace TorriRa.Sdk.Commands
{
    /// <summary>
    /// Positions are fixed when the command is built, so if rows or cells move afterwards, a
    /// replayed swap acts on whatever now sits at those indices.
    /// </summary>
    public class MatrixSwapIntersectionCellsCommand : IUndoableCommand
    {
        private readonly Matrix _matrix;

        private int _fromCellColumn = -1;
        private int _fromCellRow = -1;
        private int _toCellColumn = -1;
        private int _toCellRow = -1;

        private bool _isExecuted;

        public MatrixSwapIntersectionCellsCommand(Matrix matrix,
                                                  MatrixCell fromCell,
                                                  MatrixCell toCell)
        {
            _matrix = matrix;
            // Each cell is resolved to its index within its parent row and to that row's index
            // within the matrix. For example, the third cell of the second row gives column 2 and
            // row 1.
            GetCellPosition(matrix, fromCell, out _fromCellColumn, out _fromCellRow);
            GetCellPosition(matrix, toCell, out _toCellColumn, out _toCellRow);
        }

        #region ICommand Members

        public bool Execute()
        {
            if (_isExecuted)
            {
                return false;
            }

            if (!IsCommandValid())
            {
                return false;
            }

            _matrix.SwapIntersectionCells(_fromCellColumn, _fromCellRow,
                _toCellColumn, _toCellRow);
            _isExecuted = true;
            return true;
        }

        #endregion

        #region IUndoableCommand Members

        public bool Unexecute()
        {
            if (!_isExecuted)
            {
                return false;
            }

            if (!IsCommandValid())
            {
                return false;
            }

            // Undo makes the identical swap of the same two positions, so it restores the matrix
            // only because a second swap of those positions reverses the first.
            _matrix.SwapIntersectionCells(_fromCellColumn, _fromCellRow,
                _toCellColumn, _toCellRow);
            _isExecuted = false;

            return true;
        }

        #endregion

        private static void GetCellPosition(Matrix matrix, MatrixCell cell,
                                            out int columnIndex, out int rowIndex)
        {
            columnIndex = -1;
            rowIndex = -1; // set to default value

            MatrixRow row = cell.GetParentMatrixRow();
            columnIndex = row.MatrixCells.IndexOf(cell);
            rowIndex = matrix.MatrixRows.IndexOf(row);
        }

        /// <summary>
        /// A negative index from either lookup makes Execute and Unexecute return false and leaves
        /// both the matrix and _isExecuted unchanged.
        /// </summary>
        private bool IsCommandValid()
        {
            return (_fromCellColumn >= 0 &&
                    _fromCellRow >= 0 &&
                    _toCellColumn >= 0 &&
                    _toCellRow >= 0);
        }
    }

    public class MatrixSwapStaticRowAndStaticColumnCellsCommand : IUndoableCommand
    {
        private readonly Matrix _matrix;

        private bool _isExecuted;

        public MatrixSwapStaticRowAndStaticColumnCellsCommand(Matrix matrix)
        {
            _matrix = matrix;
        }

        #region IUndoableCommand Members

        public bool Unexecute()
        {
            if (!_isExecuted)
            {
                return false;
            }

            if (!TrySwap())
            {
                return false;
            }

            _isExecuted = false;
            return true;
        }

        #endregion

        #region ICommand Members

        public bool Execute()
        {
            if (_isExecuted)
            {
                return false;
            }

            if (!TrySwap())
            {
                return false;
            }

            _isExecuted = true;
            return true;
        }

        #endregion

        /// <summary>
        /// Only NotSupportedException becomes false, which leaves _isExecuted as it was so a
        /// refused swap can be tried again; any other exception reaches the caller.
        /// </summary>
        private bool TrySwap()
        {
            try
            {
                _matrix.SwapStaticRowAndStaticColumnCells();
                return true;
            }
            catch (NotSupportedException)
            {
                return false;
            }
        }
    }
}
