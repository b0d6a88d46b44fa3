/*
 * Wraps one change of a style's WritingMode as an undoable command. The constructor captures the
 * current enum value and the write-only NewWritingMode supplies the target. Execute writes the
 * target's enum name through SetSourceAndValidate, and Unexecute writes back the captured value's
 * name.
 */
using TorriRa.BusinessLayer;
using TorriRa.BusinessLayer.Report;
using TorriRa.Logging;

namespace TorriRa.Sdk.Commands
{
    public class WritingModeChangeCommand : IUndoableCommand
    {
        readonly TorriRa.RDL.Style _Style;
        WritingMode _oldWritingMode;
        /// <summary>
        /// Nullable so that an unassigned target can be told apart from any real writing mode.
        /// </summary>
        WritingMode? _newWritingMode;

       private WritingModeChangeCommand()
        {
        }

        public WritingModeChangeCommand(TorriRa.RDL.Style item)
        {
            _Style = item;
            _oldWritingMode = _Style.WritingMode.Value;
        }

        #region Public Methods

        public WritingMode NewWritingMode
        {
            set
            {
                _newWritingMode = value;
            }
        }

        #endregion

        #region ICommand Members

        public bool Unexecute()
        {
            // Writes the captured mode back even if Execute did nothing, and always returns true.
            _Style.WritingMode.SetSourceAndValidate(_oldWritingMode.ToString());
            if (_newWritingMode.HasValue)
            {
                if (LOGGER.IsInfoEnabled)
                    LOGGER.Info("On Unexecute: Style WritingMode is changed from " + _newWritingMode.Value + " back to " + _oldWritingMode);
            }
            return true;
        }

        public bool Execute()
        {
            // With no target assigned, nothing is written and false is returned. The target is
            // never compared against the captured mode.
            if (_newWritingMode.HasValue)
            {
                _Style.WritingMode.SetSourceAndValidate(_newWritingMode.Value.ToString());
                if (LOGGER.IsInfoEnabled)
                    LOGGER.Info("On Execute: Style WritingMode is changed from " + _oldWritingMode + " to " + _newWritingMode.Value);
            }
            return _newWritingMode.HasValue;
        }
        #endregion

        private static ILogger LOGGER = SDK.GetLogger(typeof(WritingModeChangeCommand));
    }
}
