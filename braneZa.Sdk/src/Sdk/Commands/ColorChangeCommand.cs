/*
 * Wraps one change of a style's Color as an undoable command. The constructor records the current
 * color source and NewColor supplies the target. Execute writes the target only when it differs,
 * and Unexecute writes the recorded source back.
 */
using System;
using TorriRa.BusinessLayer;
using TorriRa.BusinessLayer.Report;
using TorriRa.Logging;

namespace TorriRa.Sdk.Commands
{
    public class ColorChangeCommand : IUndoableCommand
    {
        readonly TorriRa.RDL.Style _Style;
        string _oldColor;
        string _newColor;

        private ColorChangeCommand()
        {
        }

        public ColorChangeCommand(TorriRa.RDL.Style item)
        {
            _Style = item;
            _oldColor = _Style.Color.Source;
        }

        #region Public Methods

        public string NewColor
        {
            get { return _newColor; }
            set 
            {
                if( _newColor == null )
                    _newColor = "Black";
                // Whichever branch ran, the field ends equal to value, null included.
                _newColor = value;
            }
        }

        #endregion

        #region ICommand Members

        public bool Unexecute()
        {
            // Returns true even when Execute wrote nothing.
            _Style.Color.SetSourceAndValidate(_oldColor);
            if (LOGGER.IsInfoEnabled)
                LOGGER.Info("On Unexecute: Style Color is changed from " + _newColor + " back to " + _oldColor);
            return true;
        }

        public bool Execute()
        {
            // Example: old "Red" and new "Red" are equal under ordinal comparison, so nothing is
            // written and false is returned. A null old color always leads to a write.
            if(_oldColor == null || !_oldColor.Equals(_newColor))
            {
                _Style.Color.SetSourceAndValidate(_newColor);
                if (LOGGER.IsInfoEnabled)
                    LOGGER.Info("On Execute: Style Color is changed from " + _oldColor + " to " + _newColor);
                return true;
            }
            return false;
        }
        #endregion

        private static ILogger LOGGER = SDK.GetLogger(typeof(ColorChangeCommand));
    }
}
