using TorriRa.BusinessLayer;
using TorriRa.BusinessLayer.Report;
using TorriRa.Logging;
using TorriRa.RDL;

namespace TorriRa.Sdk.Commands
{
    /// <summary>
    /// Wraps another border command and tracks whether it is applied. A second Execute without an
    /// Unexecute in between, or an Unexecute before any Execute, returns false and leaves the
    /// wrapped command alone.
    /// </summary>
    public class BorderChangeWithVisibleBorderStyleCommand : IUndoableCommand
    {
        IUndoableCommand _borderChangeCmd;
        bool _isExecuted = false;

        /// <summary>
        /// Applies one colour to every border through BorderColorChangeCommand.
        /// </summary>
        public static IUndoableCommand CreateBorderColorChangeWithVisibleBorderStyleCommand(Style rdlStyle, string newBorderColor)
        {
            return new BorderChangeWithVisibleBorderStyleCommand(
                rdlStyle,
                new BorderColorChangeCommand(rdlStyle, newBorderColor));
        }

        /// <summary>
        /// Applies the colour only to the given border, with the meaning BorderColorChangeCommand
        /// gives that Border value.
        /// </summary>
        public static IUndoableCommand CreateBorderColorChangeWithVisibleBorderStyleCommand(Style rdlStyle, Border border, string newBorderColor)
        {
            return new BorderChangeWithVisibleBorderStyleCommand(
                rdlStyle,
                new BorderColorChangeCommand(rdlStyle, border, newBorderColor));
        }

        /// <summary>
        /// Width counterpart of the colour factories above, for all borders.
        /// </summary>
        public static IUndoableCommand CreateBorderWidthChangeWithVisibleBorderStyleCommand(Style rdlStyle, string newBorderWidth)
        {
            return new BorderChangeWithVisibleBorderStyleCommand(
                rdlStyle,
                new BorderWidthChangeCommand(rdlStyle, newBorderWidth));
        }

        public static IUndoableCommand CreateBorderWidthChangeWithVisibleBorderStyleCommand(Style rdlStyle, Border border, string newBorderWidth)
        {
            return new BorderChangeWithVisibleBorderStyleCommand(
                rdlStyle,
                new BorderWidthChangeCommand(rdlStyle, border, newBorderWidth));
        }

        protected BorderChangeWithVisibleBorderStyleCommand(Style style, IUndoableCommand borderChangeCmd)
        {
            _borderChangeCmd = borderChangeCmd;
        }

        public bool Unexecute()
        {
            // Undo is allowed only after a successful Execute through this wrapper.
            if (!_isExecuted)
                return false;
            _borderChangeCmd.Unexecute();
            _isExecuted = false;

            return true;
        }

        public bool Execute()
        {
            if (_isExecuted)
                return false;
            // The flag changes whatever the wrapped command returns.
            _borderChangeCmd.Execute();
            _isExecuted = true;

            return true;
        }
    }
}
