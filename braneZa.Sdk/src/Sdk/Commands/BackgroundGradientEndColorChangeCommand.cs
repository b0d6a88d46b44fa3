using System;

using TorriRa.BusinessLayer;
using TorriRa.BusinessLayer.Report;
using TorriRa.Logging;
using TorriRa.RDL;

namespace TorriRa.Sdk.Commands
{
    /// <summary>
    /// Undoable Command of changing a Style object's BackgroundGradientEndColor property.
    /// </summary>
    public class BackgroundGradientEndColorChangeCommand : IUndoableCommand
    {

        #region Fields

        /// <summary>
        /// Shared by every instance. Info messages are built only when info logging is on.
        /// </summary>
        private static ILogger LOGGER = SDK.GetLogger(typeof(BackgroundGradientEndColorChangeCommand));

        private readonly Style _Style;
        private string _oldBackgroundGradientEndColor;
        private string _newBackgroundGradientEndColor;

        #endregion

        #region Constructors

        /// <summary>
        /// Private default constructor of BackgroundGradientEndColorChangeCommand.
        /// </summary>
        private BackgroundGradientEndColorChangeCommand()
        {
        }

        /// <summary>
        /// Constructor of BackgroundGradientEndColorChangeCommand with specified Element object.
        /// </summary>
        /// <param name="item">Element object to modify its BackgroundGradientEndColor property.</param>
        public BackgroundGradientEndColorChangeCommand(Style item)
        {
            _Style = item;
            // The old Source is captured when the command is built, before any new colour is
            // chosen.
            _oldBackgroundGradientEndColor = _Style.BackgroundGradientEndColor.Source;
        }

        #endregion

        /// <summary>
        /// Sets the new BackgroundGradientEndColor for this command.
        /// </summary>
        public string NewBackgroundGradientEndColor
        {
            get { return _newBackgroundGradientEndColor; }
            set 
            {
                if (_newBackgroundGradientEndColor == null)
                    _newBackgroundGradientEndColor = "Black";
                // The final value is always the one passed in, null included.
                _newBackgroundGradientEndColor = value; 
            }
        }

        /// <summary>
        /// Undoes the command.
        /// </summary>
        public bool Unexecute()
        {
            // Undo always writes the captured old colour and returns true.
            _Style.BackgroundGradientEndColor.SetSourceAndValidate(_oldBackgroundGradientEndColor);

            if (LOGGER.IsInfoEnabled)
                LOGGER.Info("On Unexecute: Style BackgroundGradientEndColor is changed from " + _newBackgroundGradientEndColor + " back to " + _oldBackgroundGradientEndColor);

            return true;
        }

        /// <summary>
        /// Execute the command.
        /// </summary>
        public bool Execute()
        {
            // A null old colour always leads to a write. An equal non-null colour is skipped and
            // the method returns false.
            if (_oldBackgroundGradientEndColor == null || !_oldBackgroundGradientEndColor.Equals(_newBackgroundGradientEndColor))
            {
                _Style.BackgroundGradientEndColor.SetSourceAndValidate(_newBackgroundGradientEndColor);

                if (LOGGER.IsInfoEnabled)
                    LOGGER.Info("On Execute: Style BackgroundGradientEndColor is changed from " + _oldBackgroundGradientEndColor + " to " + _newBackgroundGradientEndColor);

                return true;
            }
            return false;
        }

    }
}
