using System;
using System.Collections.Generic;
using TorriRa.BusinessLayer;
using TorriRa.Logging;
using TorriRa.RDL;

namespace TorriRa.Sdk.Commands
{
	/// <summary>
	/// Removes a strongly typed item from a specified items collection.
	/// </summary>
	/// <typeparam name="ItemType">The item which is being removed from the collection</typeparam>
	public abstract class RemoveItemCommand<ItemType> : IUndoableCommand where ItemType : ReportLink
	{
        /// <summary>
        /// Base for undoable remove commands. The position is remembered so undo reinserts the item
        /// where it was.
        /// </summary>
        private static ILogger LOGGER = SDK.GetLogger(typeof(RemoveItemCommand<ItemType>));

		private readonly ItemType _Item;
		private int _ItemIndex = 0;

        /// <summary>
        /// Returns the ItemCollection of the Child
        /// </summary>
        protected abstract ReportLinkCollection<ItemType> ItemList { get; }

		#region Default Constructor not allowed
		private RemoveItemCommand()
		{
		}
		#endregion

		protected RemoveItemCommand(ItemType item)
		{
			_Item = item;
		}

		/// <summary>
		/// Implementation of IUndoableCommand
		/// </summary>
		/// <returns>returns true</returns>
		public bool Unexecute()
		{
			// Reinserts the item at the index recorded by the last Execute. The index defaults to
			// 0 if Execute never ran.
			this.ItemList.Insert(_ItemIndex, _Item);
			if (LOGGER.IsInfoEnabled == true)
			{
                LOGGER.Info("On Unexecute: " + _Item.ToString() + " is inserted to " + this.ItemList.ToString() + " at index: " + _ItemIndex);
			}
			return true;
		}

		/// <summary>
		/// Implementation of IUndoableCommand
		/// </summary>
		/// <returns>true if the item was removed</returns>
		public bool Execute()
		{
			// The index must be read before Remove. Afterwards the item is gone and its position
			// is lost.
			_ItemIndex = this.ItemList.IndexOf(_Item);
			if (LOGGER.IsInfoEnabled == true)
			{
                LOGGER.Info("On Execute: " + _Item.ToString() + " is removed from " + this.ItemList.ToString() + " at index: " + _ItemIndex);
			}
			return this.ItemList.Remove(_Item);
		}
	}

    /// <summary>
    /// Removes the given filter from the given Filters collection, with undo restoring its
    /// position.
    /// </summary>
    public class RemoveFilterCommand : RemoveItemCommand<Filter>
    {
        private readonly Filters _filters;

        public RemoveFilterCommand(Filters filters, Filter filter)
            : base(filter)
        {
            _filters = filters;
        }

        protected override ReportLinkCollection<Filter> ItemList
        {
            get { return _filters; }
        }
    }
}
