/*
 * Turns on a matrix grouping's subtotal as undoable commands. The simple command enables the
 * subtotal only when it is missing, and its undo disables it again. The position-aware command
 * makes sure a subtotal exists and sits at the requested position. On its first run it builds a
 * child command: an enable, a position change, or a composite of both. Later redo and undo calls
 * replay that recorded child. Each command keeps an _isExecuted flag, so a repeated Execute or
 * Unexecute returns false and changes nothing.
 */
using TorriRa.BusinessLayer;
using TorriRa.RDL;

namespace TorriRa.Sdk.Commands
{
    class EnableMatrixSubtotalCommand : IUndoableCommand
    {
        private BaseRowsColumnsGrouping _rdlGrouping;
        private bool _isExecuted;

        public EnableMatrixSubtotalCommand(BaseRowsColumnsGrouping rdlGrouping)
        {
            _rdlGrouping = rdlGrouping;
        }
        #region IUndoableCommand Members

        public bool Execute()
        {
            // No-op if command is already executed.
            if (_isExecuted)
            {
                return false;
            }
            // No-op if Grouping already had a Subtotal
            if (_rdlGrouping.HasSubtotal)
            {
                return false;
            }
            _rdlGrouping.EnableSubtotal();
            _isExecuted = true;
            return true;
        }

        public bool Unexecute()
        {
            // No-op if command has not been executed.
            if (!_isExecuted)
            {
                return false;
            }
            // Undo only acts while the subtotal is still there; if it was removed some other way,
            // this returns false and _isExecuted stays true.
            if (!_rdlGrouping.HasSubtotal)
            {
                return false;
            }
            _rdlGrouping.DisableSubtotal();
            _isExecuted = false;
            return true;
        }

        #endregion
    }

    /// <summary>
    /// Sets both presence and position in one step; for example, with no subtotal and a requested
    /// position that differs from the one enabling gives, it records a composite of enable followed
    /// by move.
    /// </summary>
    class EnableMatrixSubtotalAndChangePositionCommand : IUndoableCommand
    {
        private BaseRowsColumnsGrouping _rdlGrouping;
        private BusinessLayer.Report.SubtotalPosition _position;
        /// <summary>
        /// Built during the first successful Execute and kept, so redo and undo repeat exactly the
        /// steps that first run took.
        /// </summary>
        private IUndoableCommand _internalCmd;
        private bool _isExecuted;

        public EnableMatrixSubtotalAndChangePositionCommand(BaseRowsColumnsGrouping rdlGrouping, BusinessLayer.Report.SubtotalPosition position)
        {
            _rdlGrouping = rdlGrouping;
            _position = position;
        }


        #region IUndoableCommand Members

        public bool Execute()
        {
            // No-op if command is already executed.
            if (_isExecuted)
            {
                return false;
            }
            // The first run inspects the grouping's current state to choose its steps; later runs
            // skip that inspection.
            if (_internalCmd == null)
            {
                // No-op if the grouping is already have subtotal and at same positon
                if (_rdlGrouping.HasSubtotal && _rdlGrouping.Subtotal.Position == _position)
                {
                    return false;
                }
                // Create necessary command
                IUndoableCommand actionCmd = null;
                // The enable command runs at once, so that Subtotal exists before its Position is
                // read below.
                if (!_rdlGrouping.HasSubtotal)
                {
                    actionCmd = new EnableMatrixSubtotalCommand(_rdlGrouping);
                    actionCmd.Execute();
                }
                // If enabling already produced the requested position, only the enable command is
                // recorded; actionCmd is non-null here because the early return above covers an
                // existing subtotal at this position.
                if (_rdlGrouping.Subtotal.Position == _position)
                {
                    _internalCmd = actionCmd;
                }
                else
                {
                    IUndoableCommand movePositionCmd = MatrixCommandFactory.CreateChangeSubtotalPositionCommand(_rdlGrouping.Subtotal, _position);
                    movePositionCmd.Execute();
                    if (actionCmd != null)
                    {
                        // The enable step is added before the move, matching the order they were
                        // executed in.
                        CompositeCommand composite = new CompositeCommand(2);
                        composite.Add(actionCmd);
                        composite.Add(movePositionCmd);
                        _internalCmd = composite;
                    }
                    else
                    {
                        _internalCmd = movePositionCmd;
                    }
                }
            }
            else
            {
                // Redo replays the recorded child without re-checking HasSubtotal or Position.
                _internalCmd.Execute();
            }
            _isExecuted = true;
            return true;
        }

        public bool Unexecute()
        {
            // No-op if command has not been executed.
            if (!_isExecuted || _internalCmd == null)
            {
                return false;
            }
            // The child's own result is not checked; this returns true once the child's Unexecute
            // has run.
            _internalCmd.Unexecute();
            _isExecuted = false;
            return true;
        }

        #endregion
    }
}
