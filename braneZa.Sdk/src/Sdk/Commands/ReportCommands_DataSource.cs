/*
 * Undoable commands for adding, removing and editing a report's data sources. Each edit command
 * holds a data source and a new value. On Execute it saves the current value and applies the new
 * one only when the two differ, so Unexecute can write the saved value back. Most of these
 * commands use the saved value itself (null for strings, an empty bool? for flags) to mark whether
 * they have run. The prompt command keeps a separate flag and the data provider command keeps
 * none. String comparisons use the current UI culture's CompareInfo.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Threading;

using TorriRa.Logging;
using TorriRa.Common;
using TorriRa.BusinessLayer;
using TorriRa.BusinessLayer.Report;
using TorriRa.RDL;

namespace TorriRa.Sdk.Commands
{
    /// <summary>
    /// CreateItem and ItemList are the overrides the AddItemCommand base relies on: the data source
    /// to add and the report's DataSources list.
    /// </summary>
    public class AddDataSourceCommand : AddItemCommand<DataSource>
    {
        private readonly Report _report;

        private string _name;
        private string _connectionString;
        private string _prompt;
        private DataProviderType _dataProvider;
        private bool _integratedSecurity;
        private DataSource _newDataSource;

        public AddDataSourceCommand(Report report, string name, DataProviderType dataProvider, string connectionString, bool integratedSecurity, string prompt)
        {
            _report = report;
            _name = name;
            _dataProvider = dataProvider;
            _connectionString = connectionString;
            _integratedSecurity = integratedSecurity;
            _prompt = prompt;
        }

        public AddDataSourceCommand(Report report, DataSource dataSrc)
        {
            _report = report;
            _newDataSource = dataSrc;
        }

        protected override DataSource CreateItem()
        {
            // A new data source is built only when none was passed in and both the name and the
            // connection string are non-empty. Otherwise the given or previously built instance is
            // returned, which may be null. Because the result is cached, repeated calls yield the
            // same object.
            if ((_newDataSource == null) && !string.IsNullOrEmpty(_name) && !string.IsNullOrEmpty(_connectionString))
            {
                _newDataSource = ReportItemFactory.CreateDataSource(string.Empty, _name, _dataProvider, _connectionString);
                _newDataSource.ConnectionProperties.ConnectString.SetSourceAndValidate(_connectionString);
                _newDataSource.ConnectionProperties.IntegratedSecurity = _integratedSecurity;
                // Prompt keeps whatever value the factory gave it unless a non-empty prompt was
                // supplied.
                if (!string.IsNullOrEmpty(_prompt))
                {
                    _newDataSource.ConnectionProperties.Prompt = _prompt;
                }
            }
            return _newDataSource;
        }

        protected override ReportLinkCollection<DataSource> ItemList
        {
            get { return _report.DataSources; }
        }
    }

    public class RemoveDataSourceCommand : IUndoableCommand
    {
        private readonly Report _report;
        private DataSource _dataSource;
        private bool _isExecuted;

        public RemoveDataSourceCommand(Report report, DataSource removeDataSource)
        {
            _report = report;
            _dataSource = removeDataSource;
        }

        #region IUndoableCommand Members

        public bool Unexecute()
        {
            if (_isExecuted && (_dataSource != null))
            {
                _report.DataSources.Add(_dataSource);
                _isExecuted = false;
                return true;
            }
            return false;
        }

        #endregion

        #region ICommand Members

        public bool Execute()
        {
            // Execute succeeds only for a data source that is currently in the report, which also
            // stops undo from adding one that was never removed.
            if (!_isExecuted && (_dataSource != null) && _report.DataSources.Contains(_dataSource))
            {
                _report.DataSources.Remove(_dataSource);
                _isExecuted = true;
                return true;
            }
            return false;
        }
        #endregion
    }

    public class DataSourceDisplayNameChangeCommand : IUndoableCommand
    {
        private readonly DataSource _dataSource;
        private string _oldDisplayName;
        private readonly string _newDisplayName;

        public DataSourceDisplayNameChangeCommand(DataSource dataSource, string displayName)
        {
            _dataSource = dataSource;
            _newDisplayName = displayName;
        }

        #region IUndoableCommand Members

        public bool Unexecute()
        {
            // A non-null saved name means Execute ran; clearing it afterwards lets Execute run
            // again.
            if ((_dataSource != null) && (_oldDisplayName != null))
            {
                _dataSource.DisplayName = _oldDisplayName;
                _oldDisplayName = null;
                return true;
            }
            return false;
        }

        #endregion

        #region ICommand Members

        public bool Execute()
        {
            // Names that compare equal under the current UI culture count as no change, so Execute
            // returns false and saves nothing for undo.
            if ((_dataSource != null) && (_oldDisplayName == null) && (Thread.CurrentThread.CurrentUICulture.CompareInfo.Compare(_dataSource.DisplayName, _newDisplayName) != 0))
            {
                _oldDisplayName = _dataSource.DisplayName;
                _dataSource.DisplayName = _newDisplayName;
                return true;
            }
            return false;
        }

        #endregion
    }

    public class DataSourceTransactionChangeCommand : IUndoableCommand
    {
        private readonly DataSource _dataSource;

        private readonly bool _newValue;
        /// <summary>
        /// Holds the transaction setting from before Execute, and is empty when there is nothing to
        /// undo.
        /// </summary>
        private bool? _oldValue;

        public DataSourceTransactionChangeCommand(DataSource dataSource, bool transaction)
        {
            _dataSource = dataSource;
            _newValue = transaction;
        }

        #region IUndoableCommand Members

        public bool Unexecute()
        {
            if ((_dataSource != null) && _oldValue.HasValue)
            {
                _dataSource.Transaction = _oldValue.Value;
                _oldValue = null;
                return true;
            }
            return false;
        }

        #endregion

        #region ICommand Members

        public bool Execute()
        {
            if ((_dataSource != null) &&
                (_oldValue == null) &&
                (_dataSource.Transaction != _newValue))
            {
                _oldValue = _dataSource.Transaction;
                _dataSource.Transaction = _newValue;
                return true;
            }
            return false;
        }

        #endregion
    }

    public class DataSourceIntegratedSecurityChangeCommand : IUndoableCommand
    {
        private readonly DataSource _dataSource;

        private readonly bool _newValue;
        private bool? _oldValue;

        public DataSourceIntegratedSecurityChangeCommand(DataSource dataSource, bool integratedSecurity)
        {
            _dataSource = dataSource;
            _newValue = integratedSecurity;
        }

        #region IUndoableCommand Members

        public bool Unexecute()
        {
            if ((_dataSource != null) && _oldValue.HasValue)
            {
                _dataSource.ConnectionProperties.IntegratedSecurity = _oldValue.Value;
                _oldValue = null;
                return true;
            }
            return false;
        }

        #endregion

        #region ICommand Members

        public bool Execute()
        {
            if ((_dataSource != null) &&
                (_oldValue == null) &&
                (_dataSource.ConnectionProperties.IntegratedSecurity != _newValue))
            {
                _oldValue = _dataSource.ConnectionProperties.IntegratedSecurity;
                _dataSource.ConnectionProperties.IntegratedSecurity = _newValue;
                return true;
            }
            return false;
        }

        #endregion
    }

    public class DataSourceConnectionStringChangeCommand : IUndoableCommand
    {
        private readonly DataSource _dataSource;

        private string _oldValue;
        private readonly string _newValue;

        public DataSourceConnectionStringChangeCommand(DataSource dataSource, string connectionString)
        {
            _dataSource = dataSource;
            _newValue = connectionString;
        }

        #region IUndoableCommand Members

        public bool Unexecute()
        {
            if ((_dataSource != null) && (_oldValue != null))
            {
                // Undo goes through SetSourceAndValidate just as Execute does, so the restored
                // string is applied the same way as a new one.
                _dataSource.ConnectionProperties.ConnectString.SetSourceAndValidate(_oldValue);
                _oldValue = null;
                return true;
            }
            return false;
        }

        #endregion

        #region ICommand Members

        public bool Execute()
        {
            if ((_dataSource != null) && (_oldValue == null) && (Thread.CurrentThread.CurrentUICulture.CompareInfo.Compare(_dataSource.ConnectionProperties.ConnectString.Source, _newValue) != 0))
            {
                _oldValue = _dataSource.ConnectionProperties.ConnectString.Source;
                _dataSource.ConnectionProperties.ConnectString.SetSourceAndValidate(_newValue);
                return true;
            }
            return false;
        }

        #endregion
    }

    public class DataSourcePromptChangeCommand : IUndoableCommand
    {
        private readonly DataSource _dataSource;

        private string _oldValue;
        private readonly string _newValue;
        /// <summary>
        /// A separate flag is kept because the prompt saved for undo may itself be null, so a null
        /// _oldValue cannot mark the not-executed state as it does in the connection string
        /// command.
        /// </summary>
        private bool _isExecuted;

        public DataSourcePromptChangeCommand(DataSource dataSource, string prompt)
        {
            _dataSource = dataSource;
            _newValue = prompt;
        }

        #region IUndoableCommand Members

        public bool Unexecute()
        {
            if ((_dataSource != null) && _isExecuted)
            {
                _dataSource.ConnectionProperties.Prompt = _oldValue;
                _oldValue = null;
                _isExecuted = false;
                return true;
            }
            return false;
        }

        #endregion

        #region ICommand Members

        public bool Execute()
        {
            // An equal prompt under the current UI culture leaves the command unexecuted and
            // returns false.
            if ((_dataSource != null) && !_isExecuted && (Thread.CurrentThread.CurrentUICulture.CompareInfo.Compare(_dataSource.ConnectionProperties.Prompt, _newValue) != 0))
            {
                _oldValue = _dataSource.ConnectionProperties.Prompt;
                _dataSource.ConnectionProperties.Prompt = _newValue;
                _isExecuted = true;
                return true;
            }
            return false;
        }

        #endregion
    }

    public class DataSourceDataProviderChangeCommand : IUndoableCommand
    {
        private readonly DataSource _dataSource;

        private DataProviderType _oldValue;
        private readonly DataProviderType _newValue;

        public DataSourceDataProviderChangeCommand(DataSource dataSource, DataProviderType dataProvider)
        {
            _dataSource = dataSource;
            _newValue = dataProvider;
        }
        #region IUndoableCommand Members

        /// <summary>
        /// Restores the provider saved by the most recent Execute that changed it. With no executed
        /// flag, this returns true whenever the data source is non-null.
        /// </summary>
        public bool Unexecute()
        {
            if (_dataSource != null)
            {
                _dataSource.ConnectionProperties.DataProvider = _oldValue;

                return true;
            }
            return false;
        }

        #endregion

        #region ICommand Members

        public bool Execute()
        {
            // Execute can run again after an earlier run without an undo in between; each run that
            // changes the provider overwrites _oldValue with the provider it replaced.
            if ((_dataSource != null) && (_dataSource.ConnectionProperties.DataProvider != _newValue))
            {
                _oldValue = _dataSource.ConnectionProperties.DataProvider;
                _dataSource.ConnectionProperties.DataProvider = _newValue;
                return true;
            }
            return false;
        }

        #endregion
    }
}
