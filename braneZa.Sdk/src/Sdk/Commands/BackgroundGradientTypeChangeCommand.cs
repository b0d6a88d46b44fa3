using TorriRa.BusinessLayer;
using TorriRa.BusinessLayer.Report;
using TorriRa.Logging;
using TorriRa.RDL;

namespace TorriRa.Sdk.Commands
{
    /// <summary>
    /// Undoable Command of changing a Style object's BackgroundGradientType property.
    /// </summary>
    public class BackgroundGradientTypeChangeCommand : IUndoableCommand
    {

        #region Fields

        /// <summary>
        /// Shared by every instance. Info messages are built only when info logging is on.
        /// </summary>
        private static ILogger LOGGER = SDK.GetLogger(typeof(BackgroundGradientTypeChangeCommand));

        private readonly Style _Style;
        private BackgroundGradientType _oldBackgroundGradientType;
        /// <summary>
        /// Nullable so that "never set" can be told apart from any gradient type. While it is null,
        /// Execute does nothing and returns false.
        /// </summary>
        private BackgroundGradientType? _newBackgroundGradientType;

        #endregion

        #region Constructors

        /// <summary>
        /// Private default constructor of BackgroundGradientTypeChangeCommand.
        /// </summary>
        private BackgroundGradientTypeChangeCommand()
        {
        }

        /// <summary>
        /// Constructor of BackgroundGradientTypeChangeCommand with specified Element object.
        /// </summary>
        /// <param name="item">Element object to modify its BackgroundGradientType property.</param>
        public BackgroundGradientTypeChangeCommand(Style item)
        {
            _Style = item;
            // The current typed Value is stored, not its Source text. Undo writes back the enum's
            // name.
            _oldBackgroundGradientType = _Style.BackgroundGradientType.Value;
        }

        #endregion

        /// <summary>
        /// Sets the new BackgroundGradientType for this command.
        /// </summary>
        public BackgroundGradientType NewBackgroundGradientType { set { _newBackgroundGradientType = value; } }

        /// <summary>
        /// Undoes the command.
        /// </summary>
        public bool Unexecute()
        {
            // Undo writes the old type unconditionally, even if Execute did nothing because no new
            // type was set.
            _Style.BackgroundGradientType.SetSourceAndValidate(_oldBackgroundGradientType.ToString());

            // Nothing is logged when no new type was ever set.
            if (_newBackgroundGradientType != null && LOGGER.IsInfoEnabled)
                LOGGER.Info("On Unexecute: Style BackgroundGradientType is changed from " + _newBackgroundGradientType + " back to " + _oldBackgroundGradientType);

            return true;
        }

        /// <summary>
        /// Execute the command.
        /// </summary>
        public bool Execute()
        {
            if (_newBackgroundGradientType != null)
            {
                _Style.BackgroundGradientType.SetSourceAndValidate(_newBackgroundGradientType.Value.ToString());

                if (LOGGER.IsInfoEnabled)
                    LOGGER.Info("On Execute: Style BackgroundGradientType is changed from " +
                                _oldBackgroundGradientType + " to " + _newBackgroundGradientType);
            }
            
            // Returns true only when a new type was set and written.
            return ( _newBackgroundGradientType != null);
        }
    }
}
