/*
 * Wraps one change of a style's TextAlign as an undoable command. The constructor records the
 * current enum value and the write-only NewTextAlign supplies the target. Execute stores the
 * target's enum name through SetSourceAndValidate, and Unexecute stores the recorded value's name
 * again.
 */
using TorriRa.BusinessLayer;
using TorriRa.BusinessLayer.Report;
using TorriRa.Logging;

namespace TorriRa.Sdk.Commands
{
    public class TextAlignChangeCommand : IUndoableCommand
    {
        readonly TorriRa.RDL.Style _Style;
        TextAlign _oldTextAlign;
        /// <summary>
        /// Stays null until NewTextAlign is assigned; Execute relies on this to skip the write.
        /// </summary>
        TextAlign? _newTextAlign;

       private TextAlignChangeCommand()
        {
        }

        public TextAlignChangeCommand(TorriRa.RDL.Style item)
        {
            _Style = item;
            _oldTextAlign = _Style.TextAlign.Value;
        }

        #region Public Methods

        public TextAlign NewTextAlign
        {
            set
            {
                _newTextAlign = value;
            }
        }

        #endregion

        #region ICommand Members

        public bool Unexecute()
        {
            // Restores the recorded alignment unconditionally and returns true, even when Execute
            // wrote nothing.
            _Style.TextAlign.SetSourceAndValidate(_oldTextAlign.ToString());
            if (_newTextAlign.HasValue)
            {
                if (LOGGER.IsInfoEnabled)
                    LOGGER.Info("On Unexecute: Style TextAlign is changed from " + _newTextAlign.Value + " back to " + _oldTextAlign);
            }
            return true;
        }

        public bool Execute()
        {
            // Without a target nothing is written and false is returned. A target equal to the
            // current alignment is still written.
            if (_newTextAlign.HasValue)
            {
                _Style.TextAlign.SetSourceAndValidate(_newTextAlign.Value.ToString());
                if (LOGGER.IsInfoEnabled)
                    LOGGER.Info("On Execute: Style TextAlign is changed from " + _oldTextAlign + " back to " + _newTextAlign.Value);
            }
            return _newTextAlign.HasValue;
        }
        #endregion

        private static ILogger LOGGER = SDK.GetLogger(typeof(TextAlignChangeCommand));
    }
}
