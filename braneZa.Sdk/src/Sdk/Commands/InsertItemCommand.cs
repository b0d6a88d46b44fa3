/*
 * Undoable insertion of one item into a ReportLinkCollection at a precomputed index. Subclasses
 * supply the collection and how the item is obtained. The first Execute obtains the item, runs the
 * optional callback and places it at the target index. Later Execute calls reinsert the same
 * instance, and Unexecute removes it.
 */
using System;
using System.Collections.Generic;
using TorriRa.BusinessLayer;
using TorriRa.RDL;

namespace TorriRa.Sdk.Commands
{
    public abstract class InsertItemCommand<ItemType> : IUndoableCommand where ItemType : ReportLink
    {
        private static Logging.ILogger LOGGER = BusinessLayer.SDK.GetLogger(typeof(InsertItemCommand<ItemType>));
        /// <summary>
        /// Computed once in the constructor from the relative index and insert position through
        /// TableCommandUtil.GetAdjustedIndex.
        /// </summary>
        private readonly int _TargetIndex=-1;
        /// <summary>
        /// Null until the first Execute; after that the same instance is kept for every redo and
        /// undo.
        /// </summary>
        private ItemType _Item;
        private readonly CustomItemUpdateCallback<ItemType> _CreateCallback;
        protected abstract ItemType CreateItem();
        protected abstract ReportLinkCollection<ItemType> ItemList { get; }
        
        private InsertItemCommand() { }
        
        protected InsertItemCommand(int relativeIndex, Constants.InsertPosition insertPosition)
            : this(relativeIndex, insertPosition, null)
        {
        }

        protected InsertItemCommand(int relativeIndex, Constants.InsertPosition insertPosition, CustomItemUpdateCallback<ItemType> OnCreateCallback)
        {
            _TargetIndex = Sdk.Commands.TableCommandUtil.GetAdjustedIndex(relativeIndex, insertPosition);
            _CreateCallback = OnCreateCallback;
        }
        #region IUndoableCommand Members

        public bool Unexecute()
        {
            // Expects a prior Execute so that _Item is set; the result is whatever the
            // collection's Remove reports.
            if (LOGGER.IsInfoEnabled) LOGGER.Info("On Unexecute: " + _Item.ToString() + " is removed from " + ItemList.ToString() + " at index: " + _TargetIndex);
            return ItemList.Remove(_Item);
        }

        public bool Execute()
        {
            if (_Item == null)
            {
                _Item = CreateItem();
                if (_CreateCallback != null) {
                    _CreateCallback.Invoke(_Item);
                }
                // The item may already be in the list if CreateItem inserted it; for example, at
                // index 3 with a target of 1 it is removed and reinserted at 1, while -1 means it
                // is absent and is inserted directly.
                int existingIndex = ItemList.IndexOf(_Item);
                if (existingIndex != _TargetIndex)
                {
                    if (existingIndex >= 0)
                    {
                        ItemList.Remove(_Item);
                    }
                    ItemList.Insert(_TargetIndex, _Item);
                }
            }
            else
            {
                // Redo path: the callback is not run again and there is no IndexOf check, because
                // Unexecute took the item out.
                ItemList.Insert(_TargetIndex, _Item);
            }

            if (LOGGER.IsInfoEnabled) LOGGER.Info(
                "On Execute: " + _Item.ToString() + " is inserted to " + ItemList.ToString() + " at index: " + _TargetIndex);
            return true;
        }
        #endregion

        protected int TargetIndex {
            get { return _TargetIndex; }
        }
        
    }
}
