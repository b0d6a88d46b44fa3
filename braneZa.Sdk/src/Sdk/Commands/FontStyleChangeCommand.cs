/*
 * Wraps one change of a style's FontStyle as an undoable command. The constructor records the
 * current enum value, and the write-only NewFontStyle supplies the target. Execute stores the
 * target's enum name through SetSourceAndValidate, and Unexecute stores the recorded value's name
 * again.
 */
using TorriRa.BusinessLayer;
using TorriRa.BusinessLayer.Report;
using TorriRa.Logging;
using TorriRa.RDL;

namespace TorriRa.Sdk.Commands
{
    public class FontStyleChangeCommand : IUndoableCommand
    {
        readonly TorriRa.RDL.Style _Style;
        FontStyle _oldFontStyle;
        /// <summary>
        /// Null until NewFontStyle is assigned; Execute uses this to decide whether there is
        /// anything to write.
        /// </summary>
        FontStyle? _newFontStyle;

        private FontStyleChangeCommand()
        {
        }

        public FontStyleChangeCommand(TorriRa.RDL.Style item)
        {
            _Style = item;
            _oldFontStyle = _Style.FontStyle.Value;
        }

        #region Public Methods

        public FontStyle NewFontStyle
        {
            set
            {
                _newFontStyle = value;
            }
        }

        #endregion

        #region ICommand Members

        public bool Unexecute()
        {
            // Restores the recorded style on every call and returns true; logging happens only
            // when a target was set.
            _Style.FontStyle.SetSourceAndValidate(_oldFontStyle.ToString());
            if (_newFontStyle.HasValue)
            {
                if (LOGGER.IsInfoEnabled)
                    LOGGER.Info("On Unexecute: Style FontStyle is changed from " + _newFontStyle.Value + " back to " + _oldFontStyle);
            }
            return true;
        }

        public bool Execute()
        {
            // Returns false and writes nothing when no target was set; the value is never compared
            // with the old one.
            if (_newFontStyle.HasValue)
            {
                _Style.FontStyle.SetSourceAndValidate(_newFontStyle.Value.ToString());
                if (LOGGER.IsInfoEnabled)
                    LOGGER.Info("On Execute: Style FontStyle is changed from " + _oldFontStyle + " to " + _newFontStyle.Value);
            }
            return _newFontStyle.HasValue;
        }
        #endregion

        private static ILogger LOGGER = SDK.GetLogger(typeof(FontStyleChangeCommand));
    }
}
