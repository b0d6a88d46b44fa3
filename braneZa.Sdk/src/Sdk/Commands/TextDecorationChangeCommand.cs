/*
 * Wraps one change of a style's TextDecoration as an undoable command. The constructor captures
 * the current enum value, and the write-only NewTextDecoration supplies the target. Execute writes
 * the target's enum name through SetSourceAndValidate, and Unexecute writes back the name of the
 * captured value.
 */
using TorriRa.BusinessLayer;
using TorriRa.BusinessLayer.Report;
using TorriRa.Logging;

namespace TorriRa.Sdk.Commands
{
    public class TextDecorationChangeCommand : IUndoableCommand
    {
        readonly TorriRa.RDL.Style _Style;
        TextDecoration _oldTextDecoration;
        /// <summary>
        /// Nullable so that Execute can report false when no decoration was ever assigned.
        /// </summary>
        TextDecoration? _newTextDecoration;

       private TextDecorationChangeCommand()
        {
        }

        public TextDecorationChangeCommand(TorriRa.RDL.Style item)
        {
            _Style = item;
            _oldTextDecoration = _Style.TextDecoration.Value;
        }

        #region Public Methods

        public TextDecoration NewTextDecoration
        {
            set
            {
                _newTextDecoration = value;
            }
        }

        #endregion

        #region ICommand Members

        public bool Unexecute()
        {
            // Always writes the captured decoration back and returns true; the log entry appears
            // only when a target exists.
            _Style.TextDecoration.SetSourceAndValidate(_oldTextDecoration.ToString());
            if (_newTextDecoration.HasValue)
            {
                if (LOGGER.IsInfoEnabled)
                    LOGGER.Info("On Unexecute: Style TextDecoration is changed from " + _newTextDecoration.Value + " back to " + _oldTextDecoration);
            }
            return true;
        }

        public bool Execute()
        {
            // Writes only when a target was assigned, with no comparison to the current
            // decoration. The return value tells whether anything was written.
            if (_newTextDecoration.HasValue)
            {
                _Style.TextDecoration.SetSourceAndValidate(_newTextDecoration.Value.ToString());
                if (LOGGER.IsInfoEnabled)
                    LOGGER.Info("On Execute: Style TextDecoration is changed from " + _oldTextDecoration + " to " + _newTextDecoration.Value);
            }
            return _newTextDecoration.HasValue;
        }
        #endregion

        private static ILogger LOGGER = SDK.GetLogger(typeof(TextDecorationChangeCommand));
    }
}
