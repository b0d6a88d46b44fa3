/*
 * Wraps one change of a style's FontWeight as an undoable command. The constructor records the
 * current enum value, and NewFontWeight, which has no getter, supplies the target. Execute writes
 * the target's enum name, and Unexecute writes back the recorded weight's name.
 */
using TorriRa.BusinessLayer;
using TorriRa.BusinessLayer.Report;
using TorriRa.Logging;

namespace TorriRa.Sdk.Commands
{
    public class FontWeightChangeCommand : IUndoableCommand
    {
        readonly TorriRa.RDL.Style _Style;
        FontWeight _oldFontWeight;
        /// <summary>
        /// Nullable so that an unset target can be told apart from any real weight value.
        /// </summary>
        FontWeight? _newFontWeight;

       private FontWeightChangeCommand()
        {
        }

        public FontWeightChangeCommand(TorriRa.RDL.Style item)
        {
            _Style = item;
            _oldFontWeight = _Style.FontWeight.Value;
        }

        #region Public Methods

        public FontWeight NewFontWeight
        {
            set
            {
                _newFontWeight = value;
            }
        }

        #endregion

        #region ICommand Members

        public bool Unexecute()
        {
            // Always writes the recorded weight back and returns true, even if Execute never ran
            // or returned false.
            _Style.FontWeight.SetSourceAndValidate(_oldFontWeight.ToString());
            if (_newFontWeight.HasValue)
            {
                if (LOGGER.IsInfoEnabled)
                    LOGGER.Info("On Unexecute: Style FontWeight is changed from " + _newFontWeight.Value + " back to " + _oldFontWeight);
            }
            return true;
        }

        public bool Execute()
        {
            // Writes only when a target exists, even if it equals the current weight; the return
            // value reports whether one existed.
            if (_newFontWeight.HasValue)
            {
                _Style.FontWeight.SetSourceAndValidate(_newFontWeight.Value.ToString());
                if (LOGGER.IsInfoEnabled)
                    LOGGER.Info("On Execute: Style FontWeight is changed from " + _oldFontWeight + " to " + _newFontWeight.Value);
            }
            return _newFontWeight.HasValue;
        }
        #endregion

        private static ILogger LOGGER = SDK.GetLogger(typeof(FontWeightChangeCommand));
    }
}
