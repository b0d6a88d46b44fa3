/*
 * Undoable change of a data region's DataSetName. The old name is captured at construction, and
 * the new one comes from the constructor or from the NewDataSetName setter, which must be set
 * before Execute.
 */
using TorriRa.BusinessLayer;
using TorriRa.RDL;
using System.Threading;

namespace TorriRa.Sdk.Commands
{
    public class DataSetNameChangeCommand : IUndoableCommand
    {
        private readonly DataRegion _RdlDataRegion;
        private string _oldValue;
        private string _newValue;

        private DataSetNameChangeCommand()
        {
            //Undefined;
        }

        public DataSetNameChangeCommand(DataRegion item)
        {
            _RdlDataRegion = item;
            // The old name is read here, so Unexecute restores the name as it was when the command
            // was built.
            _oldValue = _RdlDataRegion.DataSetName;
        }

        public DataSetNameChangeCommand(DataRegion item, string newDataSetName) :
            this(item)
        {
            _newValue = newDataSetName;
        }

        public string NewDataSetName { set { _newValue = value; } }

        #region IUndoableCommand Members

        public bool Unexecute()
        {
            _RdlDataRegion.DataSetName = _oldValue;
            return true;
        }

        public bool Execute()
        {
            // The comparison uses the current UI culture with default options, so a change in case
            // alone still counts. Equal names leave the region untouched and return false.
            if (Thread.CurrentThread.CurrentUICulture.CompareInfo.Compare(_oldValue, _newValue) != 0)
            {
                _RdlDataRegion.DataSetName = _newValue;
                return true;
            }
            return false;
        }

        #endregion
    }
}
