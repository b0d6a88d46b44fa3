/*
 * This command is generic enough to operate on any ISortable, Net result is the same
 * Given that at present all objects can have max one sort only
 * */
using System;
using TorriRa.BusinessLayer;
using TorriRa.BusinessLayer.Report;
using TorriRa.RDL;

namespace TorriRa.Sdk.Commands
{
    /// <summary>
    /// Changes or removes the first sorting entry of an ISortable and can undo that change.
    /// Instances come only from CreateCommand, because both constructors are private.
    /// </summary>
    public class SortingChangeCommand : IUndoableCommand
    {
        readonly ISortable _Parent;
        readonly Sorting _OrigSorting;
        readonly string _NewSortExpr;
        /// <summary>
        /// Null together with a null _NewSortExpr tells Execute to delete the sorting entirely.
        /// </summary>
        readonly DirectionSortBy? _NewSortBy = null;
        readonly string _OrigSortExpr;
        readonly DirectionSortBy? _OldSortBy = null;

        /// <summary>
        /// The original expression and direction are read only when a first entry exists; otherwise
        /// both stay null.
        /// </summary>
        private SortingChangeCommand(ISortable sortableItem)
        {
            _Parent = sortableItem;
            _OrigSorting = _Parent.Sorting;
            if(_OrigSorting != null && _OrigSorting.Count > 0)
            {
                _OrigSortExpr = _OrigSorting[0].SortExpression.Source;
                _OldSortBy = _OrigSorting[0].Direction;
            }
        }

        private SortingChangeCommand(ISortable sortableItem, string sortingExpr, DirectionSortBy? sortingDirection) :
            this(sortableItem)
        {
            _NewSortBy = sortingDirection;
            _NewSortExpr = sortingExpr;
        }

        /// <summary>
        /// Checks to see if a sorting is permissible on the given item
        /// </summary>
        public static IUndoableCommand CreateCommand(ISortable sortableItem, string sortExpr, DirectionSortBy? sortingDirection)
        {
            // Passes false for toggling, so a request that changes nothing yields null instead of
            // a command.
            return CreateCommand(sortableItem, sortExpr, sortingDirection, false);
        }

        /// <summary>
        /// Checks to see if a sorting is permissible on the given item
        /// </summary>
        public static IUndoableCommand CreateCommand(
            ISortable sortableItem, 
            string sortExpr, 
            DirectionSortBy? sortingDirection, 
            bool toggleSortingDirection)
        {
            // Returns null when there is nothing to do, so callers must check before calling
            // Execute. With no sorting and no expression, there is nothing to create.
            if (sortableItem.Sorting == null) // No existing sortings
            {
                if (sortExpr == null)
                    return null;
            }
            else // Some sorting exists on this item previously
            {
                if (sortExpr == null)
                {
                    // Example: a request with no expression and a direction equal to the first
                    // entry's changes nothing. It returns null, or with toggling a command that
                    // deletes the sorting. A different direction falls through to a direction-only
                    // command, and a null direction falls through to a command that deletes.
                    if (sortableItem.Sorting != null && sortableItem.Sorting.Count > 0 &&
                       sortingDirection != null && sortingDirection.Value == sortableItem.Sorting[0].Direction)
                    {
                        if (!toggleSortingDirection)
                            return null;

                        return new SortingChangeCommand(sortableItem, null, null);
                    }
                }
                else
                {
                    // No change means the same expression under current-culture comparison and
                    // either no direction or the same one; with toggling this too becomes a delete
                    // command.
                    if (
                        (sortableItem.Sorting != null && sortableItem.Sorting.Count > 0) && 
                        (string.Equals(sortExpr, sortableItem.Sorting[0].SortExpression.Source, StringComparison.CurrentCulture)) &&
                        (sortingDirection == null || (sortingDirection != null && sortingDirection.Value == sortableItem.Sorting[0].Direction))
                       ) // No change happened
                    {
                        if (!toggleSortingDirection)
                            return null;

                        return new SortingChangeCommand(sortableItem, null, null);
                    }
                }
            }

            // Every other request yields a command that carries the expression and direction as
            // given.
            return new SortingChangeCommand(sortableItem, sortExpr, sortingDirection);
        }

        public bool Unexecute()
        {
            // The sorting is now absent, for example after Execute deleted it. It is rebuilt from
            // the captured first entry and its direction, and the method returns false when there
            // was no original.
            if (_Parent.Sorting == null)
            {
                if (_OrigSorting != null && _OrigSorting.Count > 0)
                {
                    _Parent.CreateSorting(_OrigSorting[0].SortExpression);
                    _Parent.Sorting[0].Direction = _OrigSorting[0].Direction;
                    return true;
                }
                else
                    return false;
            }
            else
            {
                // A null original means Execute created the sorting, so it is removed again;
                // otherwise the first entry's direction and expression are restored.
                if (_OrigSorting == null)
                _Parent.DeleteSorting();
                else
                {
                    // Returns false when a sorting exists but has no entry to restore into.
                    if (_Parent.Sorting != null && _Parent.Sorting.Count > 0)
                    {
                        _Parent.Sorting[0].Direction = _OldSortBy.Value;
                        _Parent.Sorting[0].SortExpression.SetSourceAndValidate(_OrigSortExpr);
                    }
                    else
                        return false;
                }
            }

            return true;
        }

        public bool Execute()
        {
            // This pair only comes from CreateCommand's toggle or delete paths.
            if (_NewSortExpr == null && _NewSortBy == null)
            {
                _Parent.DeleteSorting();
                return true;
            }

            // Creates the sorting when absent, otherwise rewrites the expression of the first
            // entry when a new expression is given.
            if (_Parent.Sorting == null)
                _Parent.CreateSorting(ExpressionFactory.CreateExpression(_NewSortExpr));
            else if (_Parent.Sorting.Count > 0 && _NewSortExpr != null)
                _Parent.Sorting[0].SortExpression.SetSourceAndValidate(_NewSortExpr);

            // The direction is applied after the expression step, so it also reaches a sorting
            // that was just created above.
            if (_NewSortBy != null && _Parent.Sorting != null && _Parent.Sorting.Count > 0)
                _Parent.Sorting[0].Direction = _NewSortBy.Value;

            return true;
        }
    }
}
