/*
 * Records and empties a collection of report links so the clear can be undone. Execute copies the
 * items into _RemovedItems and then clears the collection, and Unexecute adds that snapshot back
 * in its original order. Both steps go through ReportLinkCollection<ItemType> when the collection
 * is one, otherwise through ICollection. The snapshot is the only state the two calls share, so
 * Unexecute restores nothing unless Execute ran first.
 */
using System.Collections.Generic;
using TorriRa.BusinessLayer;
using TorriRa.BusinessLayer.Report;
using TorriRa.RDL;

namespace TorriRa.Sdk.Commands
{
    public abstract class ClearCollectionCommand<ItemType> : IUndoableCommand
        where ItemType : IReportLink
    {
        private readonly List<ItemType> _RemovedItems;
        private readonly ICollection<ItemType> _CollectionToClear;

        public ClearCollectionCommand(ICollection<ItemType> collectionToDelete)
        {
            _RemovedItems = new List<ItemType>(collectionToDelete.Count);
            _CollectionToClear = collectionToDelete;
        }

        public bool Unexecute()
        {
            foreach (ItemType item in _RemovedItems)
            {
                if (_CollectionToClear is ReportLinkCollection<ItemType>)
                {
                    ((ReportLinkCollection<ItemType>)_CollectionToClear).Add(item);
                }
                else
                {
                    _CollectionToClear.Add(item);
                }
            }

            // True only when the collection ends up with exactly the snapshot's count: 3 removed
            // and 3 re-added gives true, but an item added in between makes it 4 and false.
            return _CollectionToClear.Count == _RemovedItems.Count;
        }

        public bool Execute()
        {
            // Reset first so that a second Execute after an undo does not stack a duplicate
            // snapshot.
            _RemovedItems.Clear();
            foreach (ItemType item in _CollectionToClear)
            {
                _RemovedItems.Add(item);
            }
            if (_CollectionToClear is ReportLinkCollection<ItemType>)
            {
                ((ReportLinkCollection<ItemType>)_CollectionToClear).Clear();
            }
            else
            {
                _CollectionToClear.Clear();
            }

            return _RemovedItems.Count > 0;
        }
    }

    public class ClearReportItemCollectionCommand : ClearCollectionCommand<ReportItem>
    {
        public ClearReportItemCollectionCommand(ReportItems reportItems) : base(reportItems)
        { }
    }
}
