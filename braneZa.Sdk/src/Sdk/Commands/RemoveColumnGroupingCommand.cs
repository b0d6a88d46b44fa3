/*
 * Builds the undoable removal of a column grouping from its parent collection; the removal itself
 * comes from the generic remove command through ItemList. When the grouping is the collection's
 * only member and the matrix has a parent element, the removal is paired with deleting the whole
 * matrix.
 */
using TorriRa.BusinessLayer;
using TorriRa.RDL;

namespace TorriRa.Sdk.Commands
{
    public class RemoveColumnGroupingCommand : RemoveItemCommand<ColumnGrouping>
    {
        private readonly ColumnGroupings _ColumnGroupings;

        /// <summary>
        /// Private, so commands are built only through CreateCommand.
        /// </summary>
        private RemoveColumnGroupingCommand(ColumnGroupings colGroupings, ColumnGrouping columnGrouping)
            : base(columnGrouping)
        {
            _ColumnGroupings = colGroupings;
        }

        protected override ReportLinkCollection<ColumnGrouping> ItemList
        {
            get { return _ColumnGroupings; }
        }
        public static IUndoableCommand CreateCommand(ColumnGrouping colGrouping)
        {
            // The casts expect the grouping's parent to be a ColumnGroupings collection whose
            // parent is a Matrix; any other type throws InvalidCastException.
            ColumnGroupings theCollection = (ColumnGroupings)colGrouping.ParentElement;
            IUndoableCommand theCommand = new RemoveColumnGroupingCommand(theCollection, colGrouping);
            // With a Count of 1, removal would leave no column grouping, so the composite removes
            // it and then deletes the matrix; if the matrix has no parent element, only the
            // removal is returned.
            if (theCollection.Count == 1)
            {
                Matrix theMatrix = (Matrix)theCollection.ParentElement;
                if (theMatrix.ParentElement != null)
                {
                    theCommand = new CompositeCommand(2)
                    {
                        theCommand,
                        new DeleteReportItemCommand(theMatrix)
                    };

                }
            }
            return theCommand;
        }
    }

}
