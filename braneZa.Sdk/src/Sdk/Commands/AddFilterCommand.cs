using System;
using System.Collections.Generic;
using TorriRa.BusinessLayer;
using TorriRa.Logging;
using TorriRa.RDL;
using TorriRa.BusinessLayer.Report;

namespace TorriRa.Sdk.Commands
{
    /// <summary>
    /// Adds a strongly typed item to a specified items collection.
    /// </summary>
    /// <typeparam name="ItemType">The item which is being added to the collection</typeparam>
    public abstract class AddItemCommand<ItemType> : IUndoableCommand where ItemType : ReportLink
    {
        /// <summary>
        /// Base for undoable add commands. The item is created lazily on the first Execute and
        /// reused on every redo.
        /// </summary>
        private static ILogger LOGGER = SDK.GetLogger(typeof(AddItemCommand<ItemType>));

        private ItemType _Item;
        private bool _IsExecuted;

        /// <summary>
        /// Implement this method in your subclass to create your Item.
        /// </summary>
        /// <returns>ItemType - the item which is being create</returns>
        protected abstract ItemType CreateItem();

        /// <summary>
        /// Returns the ItemCollection of the Child
        /// </summary>
        protected abstract ReportLinkCollection<ItemType> ItemList { get; }

        protected AddItemCommand()
        {
        }

        /// <summary>
        /// Implementation of IUndoableCommand
        /// </summary>
        /// <returns>true if the item was removed</returns>
        public bool Unexecute()
        {
            // The flag is cleared before removal. The result reports whether the collection
            // actually held the item.
            _IsExecuted = false;
            if (LOGGER.IsInfoEnabled == true)
            {
                LOGGER.Info("On Unexecute: " + _Item.ToString() + " is removed from " + this.ItemList.ToString());
            }
            return ItemList.Remove(_Item);
        }

        /// <summary>
        /// Implementation of IUndoableCommand
        /// </summary>
        /// <returns>returns always true</returns>
        public bool Execute()
        {
            // The first Execute creates the item. Creation may already insert it into the
            // collection, as the Filters.Add call in AddFilterCommand does, so Add is skipped when
            // it is already present.
            if (_Item == null)
            {
                _Item = CreateItem();
                if (ItemList.Contains(_Item) == false)
                {
                    ItemList.Add(_Item);
                }
            }
            else
            {
                // On redo the same instance is added back, so references to it stay valid across
                // undo and redo.
                ItemList.Add(_Item);
            }
            _IsExecuted = true;
            if (LOGGER.IsInfoEnabled == true)
            {
                LOGGER.Info("On Execute: " + _Item.ToString() + " is added to " + this.ItemList.ToString());
            }
            return true;
        }

        /// <summary>
        /// Accessor of the Child item previously created with the CreateItem() function.
        /// </summary>
        protected ItemType Item
        {
            get { return _Item; }
        }

        /// <summary>
        /// Accessor for whether the item has been added - True if the item has been added to the collection. False, otherwise.
        /// </summary>
        protected bool IsExecuted
        {
            get { return _IsExecuted; }
        }
    }

    /// <summary>
    /// Adds a filter built from an expression, an operator and a single value.
    /// </summary>
    public class AddFilterCommand : AddItemCommand<Filter>
    {
        private readonly Filters _Filters;
        private readonly string _FilterExpression;
        private readonly FilterOperator _FilterOperator;
        private readonly string _FilterValue;

        public AddFilterCommand(Filters filters, string filterExpression, FilterOperator filterOperator, string filterValue)
        {
            _Filters = filters;
            _FilterExpression = filterExpression;
            _FilterOperator = filterOperator;
            _FilterValue = filterValue;
        }

        protected override Filter CreateItem()
        {
            // Filters.Add already places the new filter in the collection. The base class
            // therefore finds it through Contains and does not add it twice.
            Filter filter = _Filters.Add(_FilterExpression, _FilterOperator);
            filter.FilterValues.Add(_FilterValue);
            return filter;
        }

        protected override ReportLinkCollection<Filter> ItemList
        {
            get { return _Filters; }
        }
    }
}
