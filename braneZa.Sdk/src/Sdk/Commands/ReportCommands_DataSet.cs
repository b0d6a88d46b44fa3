/*
 * Builds and implements undoable edits of a report's data sets. The factory pairs property changes
 * on a data set's query with DataSetUpdateFieldsCommand. That command runs the change, refreshes
 * the data set's fields, and undoes the change again if the refresh throws. AddDataSetCommand and
 * RemoveDataSetCommand put a data set into, or take it out of, the report's DataSets list. Adding
 * also fills an empty field list, and takes the data set back out if that fails.
 */
using System;
using System.Collections.Generic;
using System.Text;

using TorriRa.Logging;
using TorriRa.Common;
using TorriRa.BusinessLayer;
using TorriRa.RDL;

namespace TorriRa.Sdk.Commands
{
    public static class DataSetCommandFactory
    {
        public static IUndoableCommand CreateAddDataSetCommand(Report rdlReport, DataSet dataSet)
        {
            return new AddDataSetCommand(rdlReport, dataSet);
        }

        public static IUndoableCommand CreateRemoveDataSetCommand(DataSet dataSet)
        {
            return new RemoveDataSetCommand(dataSet);
        }

        public static IUndoableCommand CreateChangeDisplayNameCommand(DataSet dataSet, string newDisplayName)
        {
            // Unlike the data source and command text changes, this returns the bare property
            // command with no field refresh. As with every string change here, the class-type
            // comparer compares references, so a new value counts as unchanged only when it is the
            // same string instance.
            return PropertyChangeCommand.CreateClassTypePropertyChangeCommand<string>(dataSet, "DisplayName", newDisplayName);
        }

        public static IUndoableCommand CreateChangeDataSourceCommand(DataSet dataSet, string newDataSourceName)
        {
            IUndoableCommand realCmd = CreateChangeDataSourceCommandCore(dataSet, newDataSourceName);
            // The wrapper refreshes the fields after the data source name changes, and on undo
            // refreshes them again for the restored name.
            return (realCmd == null) ? null : new DataSetUpdateFieldsCommand(dataSet, realCmd);
        }

        public static IUndoableCommand CreateChangeCommandTextSourceCommand(DataSet dataSet, string newCmdTxtSrc)
        {
            IUndoableCommand realCmd = new UpdateExpressionCommand(dataSet.Query.CommandText, newCmdTxtSrc);
            return (realCmd == null) ? null : new DataSetUpdateFieldsCommand(dataSet, realCmd);
        }

        public static IUndoableCommand CreateChangeCommand(DataSet dataSet, string newDataSourceName, string newCmdTxtSrc)
        {
            // The data source name and command text changes go into one composite, so the data
            // set's fields are refreshed once, after both values are set, rather than after each.
            CompositeCommand updtDSCmd = new CompositeCommand(2);

            IUndoableCommand realCmd = CreateChangeDataSourceCommandCore(dataSet, newDataSourceName);
            if (realCmd != null)
            {
                updtDSCmd.Add(realCmd);
            }

            realCmd = CreateChangeCommandTextSourceCommandCore(dataSet, newCmdTxtSrc);
            if (realCmd != null)
            {
                updtDSCmd.Add(realCmd);
            }

            return (updtDSCmd.Count > 0) ? new DataSetUpdateFieldsCommand(dataSet, updtDSCmd) : null;
        }

        private static IUndoableCommand CreateChangeDataSourceCommandCore(DataSet dataSet, string newDataSourceName)
        {
            return PropertyChangeCommand.CreateClassTypePropertyChangeCommand<string>(dataSet.Query, "DataSourceName", newDataSourceName);
        }

        private static IUndoableCommand CreateChangeCommandTextSourceCommandCore(DataSet dataSet, string newCmdTxtSrc)
        {
            // This change targets the Source property of the query's CommandText object, not a
            // property of the query itself.
            return PropertyChangeCommand.CreateClassTypePropertyChangeCommand<string>(dataSet.Query.CommandText, "Source", newCmdTxtSrc);
        }
    }

    public sealed class AddDataSetCommand : IUndoableCommand, ICommand
    {
        private readonly Report _report;
        private DataSet _dataSet;

        public AddDataSetCommand(Report rdlReport, DataSet dataSet)
        {
            if (rdlReport == null)
            {
                throw new ArgumentNullException("rdlReport");
            }
            if (dataSet == null)
            {
                throw new ArgumentNullException("dataSet");
            }

            _report = rdlReport;
            _dataSet = dataSet;
        }

        #region IUndoableCommand Members

        public bool Unexecute()
        {
            // No executed flag is kept: undo simply removes the data set and returns whether the
            // list held it.
            return _report.DataSets.Remove(_dataSet);
        }

        #endregion

        #region ICommand Members

        public bool Execute()
        {
            _report.DataSets.Add(_dataSet);
            // Fields are fetched only for a data set that has none yet, so a data set whose fields
            // are already set keeps them.
            if (_dataSet.Fields.Count == 0)
            {
                try
                {
                    _dataSet.UpdateFields();
                }
                catch (System.Data.Common.DbException dbEx)
                {
                    // On a database error the data set is taken back out, so a failed add leaves
                    // DataSets as it was. The error is then rethrown with a localized
                    // invalid-query prefix, with the original exception as the inner exception.
                    _report.DataSets.Remove(_dataSet);
                    throw new Exception(CommonResources.GetString("DataAccess.DataSet.InvalidQuery") + dbEx.Message, dbEx);
                }
                catch (Exception)
                {
                    _report.DataSets.Remove(_dataSet);
                    throw;
                }
            }
            return true;
        }
        #endregion
    }

    internal class RemoveDataSetCommand : IUndoableCommand, ICommand
    {
        private Report _report;
        private DataSet _dataSet;
        private bool _isExecuted;

        public RemoveDataSetCommand(DataSet dataSet)
        {
            _dataSet = dataSet;
            if (_dataSet == null)
            {
                throw new ArgumentNullException("dataSet");
            }
            // The owning report is captured now, so undo puts the data set back into this same
            // report.
            _report = dataSet.OwnerReport;
            if (_report == null)
            {
                throw new ArgumentNullException("dataSet.OwnerReport");
            }
        }

        #region IUndoableCommand Members

        public bool Unexecute()
        {
            if (!_isExecuted)
            {
                return false;
            }

            _report.DataSets.Add(_dataSet);
            _isExecuted = false;
            return true;
        }

        #endregion

        #region ICommand Members

        public bool Execute()
        {
            if (_isExecuted)
            {
                return false;
            }

            // _isExecuted follows the result of Remove, so a data set that was not in the list
            // leaves undo disabled.
            _isExecuted = _report.DataSets.Remove(_dataSet);
            return _isExecuted;
        }
        #endregion
    }

    internal class DataSetUpdateFieldsCommand : IUndoableCommand, ICommand
    {
        private IUndoableCommand _propertyChangeCmd;
        private DataSet _dataSet;
        private bool _isExecuted;

        public DataSetUpdateFieldsCommand(DataSet dataSet, IUndoableCommand propertyChangeCmd)
        {
            _dataSet = dataSet;
            _propertyChangeCmd = propertyChangeCmd;
        }

        #region ICommand Members

        public bool Execute()
        {
            if (_isExecuted)
            {
                return false;
            }

            //  command may fail
            if (_propertyChangeCmd.Execute())
            {
                //  see whether setting new data source (exception could be caught and handled by caller)
                try
                {
                    // If the refresh throws, the property change is undone before rethrowing, so
                    // the data set does not keep a new setting whose fields could not be
                    // refreshed. If the inner command reports no change, no refresh happens and
                    // false is returned.
                    _dataSet.UpdateFields();
                }
                catch (Exception)
                {
                    //  does not matter this is executed or not depending on Execute()'s logic, call it anyway
                    _propertyChangeCmd.Unexecute();

                    //  rethrow for caller
                    throw;
                }
                _isExecuted = true;
                return true;
            }
            return false;
        }
        #endregion

        #region IUndoableCommand Members

        public bool Unexecute()
        {
            if (!_isExecuted)
            {
                return false;
            }

            //  command may fail
            if (_propertyChangeCmd.Unexecute())
            {
                //  see whether setting new data source (exception could be caught and handled by caller)
                // fields will be restored to previous value
                try
                {
                    // On undo the roles swap: the inner change is undone and the fields are
                    // refreshed for the restored value. If that refresh throws, the change is
                    // applied again before rethrowing.
                    _dataSet.UpdateFields();
                }
                catch (Exception)
                {
                    //  does not matter this is executed or not depending on Execute()'s logic, call it anyway
                    _propertyChangeCmd.Execute();

                    //  rethrow for caller
                    throw;
                }
                _isExecuted = false;
                return true;
            }
            return false;
        }
        #endregion
    }
}
