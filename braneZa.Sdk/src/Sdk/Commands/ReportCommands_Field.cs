/*
 * Undoable commands that add a field to, or remove one from, a data set's Fields list, plus a
 * small factory that creates them. The add command keeps no state and reports success by checking
 * the list after adding. The remove command records whether its removal happened, so undo only
 * re-adds a field it actually removed.
 */
using System;
using System.Collections.Generic;

using TorriRa.Logging;
using TorriRa.Common;
using TorriRa.BusinessLayer;
using TorriRa.RDL;

namespace TorriRa.Sdk.Commands
{
    public static class FieldCommandFactory
    {
        public static IUndoableCommand CreateAddFieldCommand(DataSet dataSet, Field field)
        {
            return new AddFieldCommand(dataSet, field);
        }

        public static IUndoableCommand CreateRemoveFieldCommand(DataSet dataSet, Field field)
        {
            return new RemoveFieldCommand(dataSet, field);
        }
    }

    public sealed class AddFieldCommand : IUndoableCommand, ICommand
    {
        private DataSet _dataSet;
        private Field _field;

        public AddFieldCommand(DataSet dataSet, Field field)
        {
            if (dataSet == null)
            {
                throw new ArgumentNullException("dataSet");
            }
            if (field == null)
            {
                throw new ArgumentNullException("field");
            }

            _dataSet = dataSet;
            _field = field;
        }


        #region IUndoableCommand Members

        public bool Unexecute()
        {
            // Undo has no executed flag: it removes the field whether or not Execute ran, and
            // returns whether the list held it.
            return _dataSet.Fields.Remove(_field);
        }

        #endregion

        #region ICommand Members

        public bool Execute()
        {
            _dataSet.Fields.Add(_field);
            // Success is read back from the list with Contains rather than assumed after Add.
            return _dataSet.Fields.Contains(_field);
        }
        #endregion
    }

    internal class RemoveFieldCommand : IUndoableCommand, ICommand
    {
        private Report _report;
        private DataSet _dataSet;
        private Field _field;
        private bool _isExecuted;

        public RemoveFieldCommand(DataSet dataSet, Field field)
        {
            _dataSet = dataSet;
            if (_dataSet == null)
            {
                throw new ArgumentNullException("dataSet");
            }
            _field = field;
            if (_field == null)
            {
                throw new ArgumentNullException("field");
            }
            _report = dataSet.OwnerReport;
            // A data set with no owning report is rejected here, even though the commands
            // themselves only work on the data set's Fields.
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

            _dataSet.Fields.Add(_field);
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

            // _isExecuted follows the result of Remove, so removing a field that is not in the
            // list returns false and leaves undo disabled.
            _isExecuted = _dataSet.Fields.Remove(_field);
            return _isExecuted;
        }
          #endregion
    }
}
