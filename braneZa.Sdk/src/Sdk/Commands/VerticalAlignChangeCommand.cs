/*
 * Wraps one change of a style's VerticalAlign as an undoable command. The constructor captures the
 * current enum value and the write-only NewVerticalAlign supplies the target. Execute writes the
 * target's enum name through SetSourceAndValidate, and Unexecute writes back the captured value's
 * name.
 */
using TorriRa.BusinessLayer;
using TorriRa.BusinessLayer.Report;
using TorriRa.Logging;

namespace TorriRa.Sdk.Commands
{
    public class VerticalAlignChangeCommand : IUndoableCommand
    {
        readonly TorriRa.RDL.Style _Style;
        VerticalAlign _oldVerticalAlign;
        /// <summary>
        /// Stays null until NewVerticalAlign is assigned, which lets Execute tell an unset target
        /// from any real alignment.
        /// </summary>
        VerticalAlign? _newVerticalAlign;

       private VerticalAlignChangeCommand()
        {
        }

        public VerticalAlignChangeCommand(TorriRa.RDL.Style item)
        {
            _Style = item;
            _oldVerticalAlign = _Style.VerticalAlign.Value;
        }

        #region Public Methods

        public VerticalAlign NewVerticalAlign
        {
            set
            {
                _newVerticalAlign = value;
            }
        }

        #endregion

        #region ICommand Members

        public bool Unexecute()
        {
            // Restores the captured alignment on every call and returns true, whether or not
            // Execute changed anything.
            _Style.VerticalAlign.SetSourceAndValidate(_oldVerticalAlign.ToString());
            if (_newVerticalAlign.HasValue)
            {
                if (LOGGER.IsInfoEnabled)
                    LOGGER.Info("On Unexecute: Style VerticalAlign is changed from " + _newVerticalAlign.Value + " back to " + _oldVerticalAlign);
            }
            return true;
        }

        public bool Execute()
        {
            // Returns false without writing when no target was assigned; otherwise it writes even
            // a value equal to the current one.
            if (_newVerticalAlign.HasValue)
            {
                _Style.VerticalAlign.SetSourceAndValidate(_newVerticalAlign.Value.ToString());
                if (LOGGER.IsInfoEnabled)
                    LOGGER.Info("On Execute: Style VerticalAlign is changed from " + _oldVerticalAlign + " to " + _newVerticalAlign.Value);
            }
            return _newVerticalAlign.HasValue;
        }
        #endregion

        private static ILogger LOGGER = SDK.GetLogger(typeof(VerticalAlignChangeCommand));
    }
}
