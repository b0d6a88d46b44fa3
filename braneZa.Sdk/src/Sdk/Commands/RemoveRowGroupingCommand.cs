/*
 * Builds the undoable removal of a row grouping from its parent collection, with the removal
 * itself in the generic remove command through ItemList. When the grouping is the only one left
 * and its matrix has a parent element, the result is a composite that also deletes the matrix.
 */
using TorriRa.BusinessLayer;
using TorriRa.RDL;

namespace TorriRa.Sdk.Commands
{
    public class RemoveRowGroupingCommand : RemoveItemCommand<RowGrouping>
    {
        private readonly RowGroupings _RowGroupings; 

        /// <summary>
        /// Private, so CreateCommand is the only way to build one.
        /// </summary>
        private RemoveRowGroupingCommand(RowGroupings rowGroupings, RowGrouping rowGrouping)
            : base(rowGrouping)
        {
            _RowGroupings = rowGroupings;
        }

        protected override ReportLinkCollection<RowGrouping> ItemList
        {
            get { return _RowGroupings; }
        }
        public static IUndoableCommand CreateCommand(RowGrouping rowGrouping)
        {
            // The casts expect the grouping's parent to be RowGroupings and that collection's
            // parent to be a Matrix.
            RowGroupings theCollection = (RowGroupings)rowGrouping.ParentElement;
            IUndoableCommand theCommand = new RemoveRowGroupingCommand(theCollection, rowGrouping);
            // With a Count of 1, the composite removes the grouping and then deletes the matrix; a
            // matrix with no parent element gets only the removal.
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
