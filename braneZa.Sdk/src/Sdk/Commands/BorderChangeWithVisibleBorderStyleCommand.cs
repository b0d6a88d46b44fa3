using TorriRa.BusinessLayer;
using TorriRa.BusinessLayer.Report;
using TorriRa.Logging;
using TorriRa.RDL;

namespace TorriRa.Sdk.Commands
{
    /// <summary>
    /// Wraps another border command and tracks whether it is applied. When every border of the
    /// style is None, the changed borders are also made Solid so the change can be seen. A second
    /// Execute without an Unexecute in between, or an Unexecute before any Execute, returns false
    /// and leaves the wrapped command alone.
    /// </summary>
    public class BorderChangeWithVisibleBorderStyleCommand : IUndoableCommand
    {
        IUndoableCommand _borderChangeCmd;
        IUndoableCommand _borderStyleCmd;
        bool _isExecuted = false;

        /// <summary>
        /// Applies one colour to every border through BorderColorChangeCommand.
        /// </summary>
        public static IUndoableCommand CreateBorderColorChangeWithVisibleBorderStyleCommand(Style rdlStyle, string newBorderColor)
        {
            return new BorderChangeWithVisibleBorderStyleCommand(
                rdlStyle,
                Border.Outside,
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
                border,
                new BorderColorChangeCommand(rdlStyle, border, newBorderColor));
        }

        /// <summary>
        /// Width counterpart of the colour factories above, for all borders.
        /// </summary>
        public static IUndoableCommand CreateBorderWidthChangeWithVisibleBorderStyleCommand(Style rdlStyle, string newBorderWidth)
        {
            return new BorderChangeWithVisibleBorderStyleCommand(
                rdlStyle,
                Border.Outside,
                new BorderWidthChangeCommand(rdlStyle, newBorderWidth));
        }

        public static IUndoableCommand CreateBorderWidthChangeWithVisibleBorderStyleCommand(Style rdlStyle, Border border, string newBorderWidth)
        {
            return new BorderChangeWithVisibleBorderStyleCommand(
                rdlStyle,
                border,
                new BorderWidthChangeCommand(rdlStyle, border, newBorderWidth));
        }

        protected BorderChangeWithVisibleBorderStyleCommand(Style style, Border border, IUndoableCommand borderChangeCmd)
        {
            _borderChangeCmd = borderChangeCmd;
            if (border != Border.None && StyleCommandUtils.IsBorderStyleNone(style))
                _borderStyleCmd = new BorderStyleChangeCommand(style, border, BorderType.Solid);
        }

        public bool Unexecute()
        {
            // Undo is allowed only after a successful Execute through this wrapper.
            if (!_isExecuted)
                return false;
            _borderChangeCmd.Unexecute();
            if (_borderStyleCmd != null)
                _borderStyleCmd.Unexecute();
            _isExecuted = false;

            return true;
        }

        public bool Execute()
        {
            if (_isExecuted)
                return false;
            // The flag changes whatever the wrapped commands return.
            if (_borderStyleCmd != null)
                _borderStyleCmd.Execute();
            _borderChangeCmd.Execute();
            _isExecuted = true;

            return true;
        }
    }
}
