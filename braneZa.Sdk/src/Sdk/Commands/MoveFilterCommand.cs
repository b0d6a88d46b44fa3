/*
 * Undoable move of one filter to a new index within its Filters list. Both indexes are fixed and
 * validated at construction, and Execute and Unexecute each use a remove followed by an insert.
 */
using System;
using TorriRa.BusinessLayer;
using TorriRa.RDL;

namespace TorriRa.Sdk.Commands
{
    /// <seealso cref="IUndoableCommand"/>
    public sealed class MoveFilterCommand : IUndoableCommand
    {
        readonly Filter _filterToMove;
        readonly Filters _filters;

        readonly int _origIdx;
        readonly int _newIdx;
        
        /// <exception cref="InvalidOperationException">if the <paramref name="filter"/> doesn't exist in the passed in <see cref="Filters"/> list.</exception>
        /// <exception cref="IndexOutOfRangeException">if the new index is out of bounds</exception>
        public MoveFilterCommand(Filters filters, Filter filter, int newIdx)
        { 
            _filterToMove = filter;
            _filters = filters;
            // The original index is taken at construction. A filter not in the list makes the
            // constructor throw InvalidOperationException.
            _origIdx = filters.IndexOf(_filterToMove);
            if (_origIdx < 0)
            {
                throw new InvalidOperationException();
            }
            _newIdx = newIdx;
            // The target must be an existing index, because the remove-then-insert keeps the
            // count. For example, [A,B,C] with A moved to 2 becomes [B,C] and then [B,C,A].
            if (_newIdx < 0 || _filters.Count <= _newIdx)
            {
                throw new IndexOutOfRangeException();
            }
        }

        #region IUndoableCommand Members

        public bool Unexecute()
        {
            // Undo reverses the move: [B,C,A] loses index 2 and gets A back at index 0, giving
            // [A,B,C].
            _filters.RemoveAt(_newIdx);
            _filters.Insert(_origIdx, _filterToMove);

            return true;
        }

        public bool Execute()
        {
            // Moving a filter to its own index changes nothing and returns false.
            if (_origIdx == _newIdx) {
                return false;
            }
            _filters.RemoveAt(_origIdx);
            _filters.Insert(_newIdx, _filterToMove);

            return true;
        }

        #endregion
    }

}
