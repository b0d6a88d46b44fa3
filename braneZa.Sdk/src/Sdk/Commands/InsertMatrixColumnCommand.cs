using TorriRa.BusinessLayer;
using TorriRa.BusinessLayer.Report;
using TorriRa.Logging;
using TorriRa.RDL;

namespace TorriRa.Sdk.Commands
{
    /// <summary>
    /// The command for inserting a new <see cref="MatrixColumn"/> to an existing <see cref="Matrix"/> report item.
    /// </summary>
    /// <seealso cref="Matrix.AddColumn"/>
    /// <seealso cref="MatrixColumn"/>
    /// <seealso cref="IUndoableCommand" />
    public class InsertMatrixColumnCommand : IUndoableCommand
    {
        /// <summary>
        /// The logger is shared by all instances, and messages are only built when Info logging is
        /// on.
        /// </summary>
        private static ILogger LOGGER = SDK.GetLogger("InsertMatrixColumnCommand");

        private readonly Matrix _Matrix;
        private readonly string _ColumnWidth;
        private MatrixColumn _Item;
        private bool _IsExecuted;
        private readonly int _TargetIndex;

        /// <summary>
        /// Initializes a new instance of the <see cref="InsertMatrixColumnCommand"/> class.
        /// </summary>
        /// <param name="matrix">The matrix to be inserted new-created <see cref="MatrixColumn">column</see> into.</param>
        /// <param name="colWidth">The width of the new column.</param>
        /// <param name="relativeIndex">Relative position to <paramref name="insertPosition"/></param>
        /// <param name="insertPosition">Position to the <paramref name="relativeIndex">Relative position;</paramref> whether the new column should be inserted to the before/after/replace the existing column.</param>
        /// <seealso cref="TableCommandUtil.GetAdjustedIndex"/>
        public InsertMatrixColumnCommand(Matrix matrix, string colWidth, int relativeIndex,
                                         Constants.InsertPosition insertPosition)
        {
            this._Matrix = matrix;
            this._ColumnWidth = colWidth;
            // The target index is fixed at construction from the relative index and insert
            // position. Execute and Unexecute both use this same index.
            this._TargetIndex = TableCommandUtil.GetAdjustedIndex(relativeIndex, insertPosition);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="InsertMatrixColumnCommand"/> class.
        /// </summary>
        /// <param name="matrix">The matrix to be inserted new-created <see cref="MatrixColumn">column</see> into.</param>
        /// <param name="column">The column to be inserted to the matrix.</param>
        /// <param name="relativeIndex">Relative position to <paramref name="insertPosition"/></param>
        /// <param name="insertPosition">Position to the <paramref name="relativeIndex">Relative position;</paramref> whether the new column should be inserted to the before/after/replace the existing column.</param>
        /// <seealso cref="TableCommandUtil.GetAdjustedIndex"/>
        public InsertMatrixColumnCommand(Matrix matrix, MatrixColumn column, int relativeIndex,
                                         Constants.InsertPosition insertPosition)
        {
            this._Matrix = matrix;
            this._Item = column;
            // When an existing column is reused, its current width becomes the width passed to
            // AddColumn.
            this._ColumnWidth = column.Width.ToString();
            this._TargetIndex = TableCommandUtil.GetAdjustedIndex(relativeIndex, insertPosition);
        }

        #region IUndoableCommand Members

        /// <summary>
        /// Undo the command.
        /// </summary>
        /// <returns>True if the command succeeds Undo.</returns>
        public bool Unexecute()
        {
            // _IsExecuted guards against undoing twice, or undoing before any execute. Either case
            // returns false and leaves the matrix untouched.
            if (!_IsExecuted)
            {
                LOGGER.Warn("On Unexecute: no-op because the command has not been executed or has unexecuted.");
                return false;
            }

            if (LOGGER.IsInfoEnabled)
            {

                LOGGER.Info("On Unexecute: " +
                    this._Item + " is removed from " + _Matrix.MatrixColumns +
                    " at index: " + this._TargetIndex);
            }

            // Removal is by index, not by column object, so it assumes nothing has shifted the
            // columns since Execute.
            this._Matrix.RemoveColumn(this._TargetIndex);
            _IsExecuted = false;

            return true;
        }

        /// <summary>
        /// Execute the command.
        /// </summary>
        /// <returns>True if the command succeeds Execute.</returns>
        public bool Execute()
        {
            if (_IsExecuted)
            {
                LOGGER.Warn("On Execute: no-op because the command has been executed.");
                return false;
            }
            // The first Execute creates the column and keeps it. A redo after undo then re-adds
            // that same column object instead of creating a new one.
            if (_Item == null)
            {
                _Item = _Matrix.AddColumn(this._TargetIndex, this._ColumnWidth);
            }
            else
            {
                _Matrix.AddColumn(this._Item, this._TargetIndex, this._ColumnWidth);
            }
          
            _IsExecuted = true;

            if (LOGGER.IsInfoEnabled)
            {

                LOGGER.Info("On Execute: " +
                    this._Item + " is inserted to " + _Matrix.MatrixColumns +
                    " at index: " + this._TargetIndex);
            }

            return true;
        }

        #endregion IUndoableCommand Members
    }
}
