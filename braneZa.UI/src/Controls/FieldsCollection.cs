/*
 * Builds the two root nodes of the field browser tree, datasets and parameters, as a two-item
 * observable collection. While the report's collections are attached, some adds and removes in
 * them are re-raised as a Reset of this collection, so bound item lists refresh. ClearItems
 * detaches those handlers and drops both references. SingleDatasetCategory wraps one DataSet as a
 * root node named after it.
 */
using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Windows;

using TorriRa.RDL;
using TorriRa.Sdk.Commands;
using TorriRa.Common;

namespace TorriRa.UI.Controls
{
    /// <summary>
    /// Root node for a single dataset; its name is read from the dataset's display name on each
    /// access.
    /// </summary>
    public class SingleDatasetCategory : ITypeCategory
    {
        DataSet _collection;

        public SingleDatasetCategory(DataSet datasetCollection)
        {
            _collection = datasetCollection;
        }

        public string Name
        {
            get
            {
                return _collection.DisplayName;
            }
        }

        public DataSet Collection
        {
            get
            {
                return _collection;
            }
        }
    }

    /// <summary>
    /// The FieldsCollection class.  Holds the datasets and parameters root nodes.
    /// </summary>
    public class FieldsCollection : ObservableCollection<ITypeCategory>
    {
        /// <summary>
        /// Chains to the main constructor with no collections, so no change handlers are attached,
        /// but both root nodes are still added.
        /// </summary>
        public FieldsCollection()
            : this(null, null)
        {
        }

        /// <summary>
        /// Created per instance with localized titles; these same two objects remain the tree's
        /// roots.
        /// </summary>
        DataSetsCategory _fields = new DataSetsCategory(CommonResources.GetString("Designer.FieldBrowserControl.FieldsRootNode"));
        ParametersCategory _parameters = new ParametersCategory(CommonResources.GetString("Designer.FieldBrowserControl.ParametersRootNode"));

        public FieldsCollection(DataSets dsCollection, ReportParameters parameterCollection)
        {
            _fields.Collection = dsCollection;
            _parameters.Collection = parameterCollection;

            // Either collection may be null, and only the ones present are watched.
            if (_fields.Collection != null)
            {
                _fields.Collection.CollectionChanged += Collection_CollectionChanged;
            }
            if (_parameters.Collection != null)
            {
                _parameters.Collection.CollectionChanged += Collection_CollectionChanged;
            }

            // The datasets root is added first, so it comes before the parameters root.
            this.Add(_fields);
            this.Add(_parameters);
        }

        void Collection_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Other actions, such as Replace or Move, are not forwarded.
            if ((e.Action == NotifyCollectionChangedAction.Add && e.NewStartingIndex >= 0)
              || (e.Action == NotifyCollectionChangedAction.Remove && e.NewStartingIndex < 0))
            {
                //RDLReadOnlyCollections don't validate the indexes so we have to ensure we are only reseting when we have a valid index
                //This is to force ItemsSource collections like a Combobox to refresh after an add or remove.
                OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
            }
        }

        /// <summary>
        /// Unsubscribes before clearing, so the report's collections stop calling back into this
        /// one. Afterwards both roots refer to no collection.
        /// </summary>
        protected override void ClearItems()
        {
            if (_fields.Collection != null)
            {
                _fields.Collection.CollectionChanged -= Collection_CollectionChanged;
            }
            if (_parameters.Collection != null)
            {
                _parameters.Collection.CollectionChanged -= Collection_CollectionChanged;
            }
            base.ClearItems();

            _fields.Collection = null;
            _parameters.Collection = null;
        }
    }

}
