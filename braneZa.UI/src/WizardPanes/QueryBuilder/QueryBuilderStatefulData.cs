/*
 * Holds the state that the Query Builder wizard panes share: the chosen data source, a lazily
 * built schema provider, the selected tables and columns, and the dataset name, label and command
 * type. Setters and collection-change handlers raise "changed" flags. Each flag stays set until
 * its Reset method is called, so a reader can tell whether a value was edited since the flag was
 * last cleared. Assigning a different data source disposes any held data provider and drops the
 * cached schema provider, so the next SchemaProvider read builds one for the new source. Dispose
 * releases those database resources.
 */
using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;

using TorriRa.RDL;
using TorriRa.Logging;
using TorriRa.BusinessLayer;
using TorriRa.BusinessLayer.DataAccess;
using TorriRa.BusinessLayer.DataAccess.Schema;

namespace TorriRa.UI.WizardPanes.QueryBuilder
{
    //-----------------------------------------------------//
    /// <summary>
    /// Stateful information that is shared by all panes  
    /// in the Query Builder wizard.
    /// </summary>
    public class QueryBuilderStatefulData : IDisposable
    {
        private QueryBuilderWizard _ownerWizard;
        private DataSource _dataSrc;
        private DbDataProvider _dataProvider;
        private SchemaProvider _schemaProvider;
        private ObservableCollection<QueryBuilderTable> _selectedDataTables;
        private ObservableCollection<QueryBuilderColumn> _selectedDataColumns;
        private string _datasetName;
        private string _datasetLabel;
        private System.Data.CommandType _commandType = System.Data.CommandType.Text;
        private bool _isDataSrcChanged;
        private bool _isSelectedDataColumnsChanged;
        private bool _isSelectedDataTablesChanged;
        private bool _isDatasetNameChanged;
        private bool _isDatasetLabelChanged;
        private bool _disposed;

        /// <summary>
        /// Static, so every instance shares one logger. The Logger property creates it from the
        /// runtime type of whichever instance logs first.
        /// </summary>
        private static ILogger s_logger;
        //----------------------------------------------------//
        public QueryBuilderStatefulData(QueryBuilderWizard ownerWizard)
        {
            _ownerWizard = ownerWizard;
        }
        //----------------------------------------------------//
        public DataSource DataSource
        {
            get
            {
                return _dataSrc;
            }
            set
            {
                // Assigning a value that compares equal does nothing, so the change flag and the
                // cached providers are kept as they are.
                if (value != _dataSrc)
                {
                    Logger.Debug("changing data source");
                    _dataSrc = value;
                    // Dropping the cached schema provider here forces the SchemaProvider getter to
                    // rebuild it from the newly assigned source.
                    DisposeDbResources();
                    _isDataSrcChanged = true;
                }
            }
        }
        //----------------------------------------------------//
        public bool IsDataSourceChanged
        {
            get {return _isDataSrcChanged;}
        }
        //----------------------------------------------------//
        public SchemaProvider SchemaProvider
        {
            get
            {
                // Built on the first read after construction or after a data source change.
                // DataSource must be set before this is read, or the call on a null reference
                // throws NullReferenceException.
                if (_schemaProvider == null)
                {
                    _schemaProvider = DataSource.DbDataProvider.GetSchemaProvider();
                }
                return _schemaProvider;
            }
        }
        //----------------------------------------------------//
        public ObservableCollection<QueryBuilderTable> SelectedDataTables
        {
            get
            {
                if (_selectedDataTables == null)
                {
                    // The handler is attached once, when the collection is first created. There is
                    // no setter, so this instance is never replaced and every add, remove,
                    // replace, move or reset on it sets the tables flag.
                    _selectedDataTables = new ObservableCollection<QueryBuilderTable>();
                    _selectedDataTables.CollectionChanged += new NotifyCollectionChangedEventHandler(_selectedDataTables_CollectionChanged);
                }
                return _selectedDataTables;
            }
        }
        //----------------------------------------------------//
        public bool IsSelectedDataTablesChanged
        {
            get {return _isSelectedDataTablesChanged;}
        }
        //----------------------------------------------------//
        public ObservableCollection<QueryBuilderColumn> SelectedDataColumns
        {
            get
            {
                if (_selectedDataColumns == null)
                {
                    // Created and wired the same way as the tables collection, but it drives the
                    // columns flag.
                    _selectedDataColumns = new ObservableCollection<QueryBuilderColumn>();
                    _selectedDataColumns.CollectionChanged += new NotifyCollectionChangedEventHandler(_selectedDataColumns_CollectionChanged);
                }
                return _selectedDataColumns;
            }
        }
        //----------------------------------------------------//
        public bool IsSelectedDataColumnsChanged
        {
            get {return _isSelectedDataColumnsChanged;}
        }
        //----------------------------------------------------//
        public string DatasetName 
        { 
            get {return _datasetName;}
            set
            {
                // String.Compare with ignoreCase false is case-sensitive and treats two nulls as
                // equal. Changing "Orders" to "orders" sets the flag, while assigning "Orders"
                // again leaves it untouched.
                if (String.Compare(_datasetName, value, false) != 0) 
                {
                    _datasetName = value; 
                    _isDatasetNameChanged = true;
                }
            }
        }
        //----------------------------------------------------//
        public string DatasetLabel 
        { 
            get {return _datasetLabel;}
            set
            {
                // Uses the same case-sensitive, null-tolerant comparison as DatasetName.
                if (String.Compare(_datasetLabel, value, false) != 0) 
                {
                    _datasetLabel = value; 
                    _isDatasetLabelChanged = true;
                }
            }
        }
        //----------------------------------------------------//
        public System.Data.CommandType DatasetCommandType
        {
            get {return _commandType;}
            // Starts as CommandType.Text and has no change flag, so edits to it are not tracked.
            set {_commandType = value;}
        }
        //----------------------------------------------------//
        public bool IsDatasetNameChanged
        {
            get {return _isDatasetNameChanged;}
        }
        //----------------------------------------------------//
        public bool IsDatasetLabelChanged
        {
            get {return _isDatasetLabelChanged;}
        }

        #region Change Flag methods
        //----------------------------------------------------//
        public void ResetDataSourceChangedFlag()
        {
            // Clears only the flag. The current data source and its providers are left as they
            // are.
            _isDataSrcChanged = false;
        }
        //-----------------------------------------------------//
        public void ResetSelectedDataTablesChangedFlag()
        {
            _isSelectedDataTablesChanged = false;
        }
        //-----------------------------------------------------//
        public void ResetSelectedDataColumnsChangedFlag()
        {
            _isSelectedDataColumnsChanged = false;
        }
        //-----------------------------------------------------//
        public void ResetDatasetNameChangedFlag()
        {
            _isDatasetNameChanged = false;
        }
        #endregion

        #region Private methods
        //-----------------------------------------------------//
        void _selectedDataTables_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Any collection event sets the flag, so adding a table and then removing it still
            // reports a change.
            _isSelectedDataTablesChanged = true;
        }
        //-----------------------------------------------------//
        void _selectedDataColumns_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            _isSelectedDataColumnsChanged = true;
        }
        //-----------------------------------------------------//
        private void DisposeDbResources()
        {
            // The null check and the reset to null let this run more than once, for example on a
            // data source change and again on Dispose, without disposing the same provider twice.
            if (_dataProvider != null)
            {
                Logger.Debug("Disposing DataProvider");
                _dataProvider.Dispose();
                _dataProvider = null;
            }
            // The schema provider is only released, not disposed. A new one comes from the current
            // DataSource on the next read.
            _schemaProvider = null;
        }
        #endregion

        #region IDisposable methods
        //-----------------------------------------------------//
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        //-----------------------------------------------------//
        private void Dispose(bool disposing)
        {
            // The _disposed guard turns a second Dispose call into a no-op, so the database
            // resources are released at most once here.
            if(!_disposed)
            {
                if(disposing)
                {
                    DisposeDbResources();
                }
            }
            _disposed = true;
        }
        #endregion

        #region Private properties
        //-----------------------------------------------------//
        private ILogger Logger
        {
            // The ?? assignment creates the logger on first use and returns the cached one
            // afterwards.
            get {return s_logger ?? (s_logger = SDK.GetLogger(GetType()));}
        }
        #endregion
    }
    //-----------------------------------------------------//
}
