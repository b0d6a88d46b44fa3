/*
 * Wraps one change of a style's Direction as an undoable command. The constructor records the
 * current enum value and the write-only NewDirection supplies the target. Execute writes the
 * target's enum name through SetSourceAndValidate, and Unexecute writes the recorded value back
 * the same way.
 */
using TorriRa.BusinessLayer;
using TorriRa.BusinessLayer.Report;
using TorriRa.Logging;

namespace TorriRa.Sdk.Commands
{
    public class DirectionChangeCommand : IUndoableCommand
    {
        readonly TorriRa.RDL.Style _Style;
        Direction _oldDirection;
        /// <summary>
        /// Nullable so that Execute can tell whether NewDirection was ever assigned.
        /// </summary>
        Direction? _newDirection;

       private DirectionChangeCommand()
        {
        }

        public DirectionChangeCommand(TorriRa.RDL.Style item)
        {
            _Style = item;
            _oldDirection = _Style.Direction.Value;
        }

        #region Public Methods

        public Direction NewDirection
        {
            set
            {
                _newDirection = value;
            }
        }

        #endregion

        #region ICommand Members

        public bool Unexecute()
        {
            // Writes the recorded direction back even if Execute wrote nothing, and always reports
            // success; the log entry is made only when a target exists.
            _Style.Direction.SetSourceAndValidate(_oldDirection.ToString());
            if (_newDirection.HasValue)
            {
                if (LOGGER.IsInfoEnabled)
                    LOGGER.Info("On Unexecute: Style Direction is changed from " + _newDirection.Value + " back to " + _oldDirection);
            }
            return true;
        }

        public bool Execute()
        {
            // Without a target nothing is written and false is returned; otherwise the member's
            // name text is validated and stored.
            if (_newDirection.HasValue)
            {
                _Style.Direction.SetSourceAndValidate(_newDirection.Value.ToString());
                if (LOGGER.IsInfoEnabled)
                    LOGGER.Info("On Execute: Style Direction is changed from " + _oldDirection + " to " + _newDirection.Value);
            }
            return _newDirection.HasValue;
        }
        #endregion

        private static ILogger LOGGER = SDK.GetLogger(typeof(DirectionChangeCommand));
    }
}
