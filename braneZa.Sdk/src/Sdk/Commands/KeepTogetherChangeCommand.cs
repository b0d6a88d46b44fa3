/*
 * Undoable change of a data region's KeepTogether flag. The old flag is captured at construction
 * and the new one is set through NewKeepTogether before Execute.
 */
using TorriRa.BusinessLayer;
using TorriRa.RDL;

namespace TorriRa.Sdk.Commands
{
    /// <seealso cref="DataRegion"/>
    /// <seealso cref="IUndoableCommand"/>
    public class KeepTogetherChangeCommand : IUndoableCommand
    {
        private readonly DataRegion _RdlDataRegion;
        private bool _oldValue;
        private bool _newValue;

        private KeepTogetherChangeCommand()
        {
            //Undefined;
        }

        public KeepTogetherChangeCommand(DataRegion item)
        {
            _RdlDataRegion = item;
            // Unexecute restores this flag as read at construction, regardless of any later
            // changes.
            _oldValue = _RdlDataRegion.KeepTogether;
        }

        public bool NewKeepTogether { set { _newValue = value; } }

        #region IUndoableCommand Members

        public bool Unexecute()
        {
            _RdlDataRegion.KeepTogether = _oldValue;

            return true;
        }

        public bool Execute()
        {
            // If NewKeepTogether is never set, _newValue stays false, so Execute clears a flag
            // that was true. When the values are equal, nothing changes and false is returned.
            if (_newValue.Equals(_oldValue).Equals(false))
            {
                _RdlDataRegion.KeepTogether = _newValue;
                return true;
            }
            return false;
        }

        #endregion
    }
}
