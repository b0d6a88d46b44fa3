using TorriRa.BusinessLayer;
using TorriRa.RDL;

namespace TorriRa.Sdk.Commands
{
    /// <summary>
    /// Turns off a grouping's subtotal. It does nothing when there is none, and undo turns the
    /// subtotal back on.
    /// </summary>
    class DisableMatrixSubtotalCommand : IUndoableCommand
    {
        private BaseRowsColumnsGrouping _rdlGrouping;
        private bool _isExecuted;

        public DisableMatrixSubtotalCommand(BaseRowsColumnsGrouping rdlGrouping)
        {
            _rdlGrouping = rdlGrouping;
        }
        #region IUndoableCommand Members

        public bool Execute()
        {
            // If *this command is executed already, no-op
            if (_isExecuted)
            { 
                return false; 
            }
            // No-op if Grouping already had no Subtotal
            if (_rdlGrouping.HasSubtotal == false)
            {
                return false;
            }
            _rdlGrouping.DisableSubtotal();
            _isExecuted = true;
            return true;
        }

        public bool Unexecute()
        {
            // No-op if command is not executed.
            if (!_isExecuted)
            {
                return false;
            }
            // No-op if Grouping already had Subtotal, as it was disabled
            if (_rdlGrouping.HasSubtotal)
            {
                return false;
            }
            _rdlGrouping.EnableSubtotal();
            _isExecuted = false;
            return true;
        }

        #endregion
    }
}
