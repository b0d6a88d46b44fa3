using TorriRa.BusinessLayer;
using TorriRa.BusinessLayer.Report;
using TorriRa.Logging;
using TorriRa.RDL;

namespace TorriRa.Sdk.Commands
{
    /// <summary>
    /// Undoable Command of changing a Style object's BorderWidth property.
    /// </summary>
    public class BorderWidthChangeCommand : IUndoableCommand
    {

        #region Fields

        /// <summary>
        /// Shared by every instance. Info messages are built only when info logging is on.
        /// </summary>
        private static ILogger LOGGER = SDK.GetLogger(typeof(BorderWidthChangeCommand));

        /// <summary>
        /// The five BorderWidth entries of this Style are captured at construction and written back
        /// as a set.
        /// </summary>
        private readonly Style _Style;
        private string _oldBorderWidthDefault;
        private string _oldBorderWidthTop;
        private string _oldBorderWidthBottom;
        private string _oldBorderWidthLeft;
        private string _oldBorderWidthRight;
        private string _newBorderWidthDefault;
        private string _newBorderWidthTop;
        private string _newBorderWidthBottom;
        private string _newBorderWidthLeft;
        private string _newBorderWidthRight;

        #endregion

        #region Constructors

        /// <summary>
        /// Constructor of BorderWidthChangeCommand with specified single Style object.
        /// </summary>
        public BorderWidthChangeCommand(Style item)
        {
            // The Source strings are snapshotted at construction, so undo returns to the state at
            // the time the command was created.
            _Style = item;
            _oldBorderWidthDefault = _Style.BorderWidth.Default.Source;
            _oldBorderWidthTop = _Style.BorderWidth.Top.Source;
            _oldBorderWidthBottom = _Style.BorderWidth.Bottom.Source;
            _oldBorderWidthLeft = _Style.BorderWidth.Left.Source;
            _oldBorderWidthRight = _Style.BorderWidth.Right.Source;
        }

        /// <summary>
        /// Constructor of BorderWidthChangeCommand with specified Element
        /// object, the new BorderWidth type in place of the existing 
        /// BorderWidth. The new BorderWidth applies to all borders. 
        /// </summary>
        /// <param name="item">Element object to modify its BorderWidth property.</param>
        /// <param name="newBorderWidth">BorderWidth type.</param>
        public BorderWidthChangeCommand(Style item, string newBorderWidth)
            : this(item)
        {
            // The width string is stored as given, for example "2pt", and applied to all five
            // entries.
            _newBorderWidthDefault = newBorderWidth;
            _newBorderWidthTop = newBorderWidth;
            _newBorderWidthBottom = newBorderWidth;
            _newBorderWidthLeft = newBorderWidth;
            _newBorderWidthRight = newBorderWidth;
        }

        /// <summary>
        /// Constructor of BorderWidthChangeCommand with specified Element
        /// object, the boder spec, and the new BorderWidth type in place of 
        /// the existing BorderWidth. The new BorderWidth only applies to the 
        /// specified border. The exception is if Border.None is specified, 
        /// then the new BorderWidth applies to all borders.
        /// </summary>
        /// <param name="item">Element object to modify its BorderWidth property.</param>
        /// <param name="border">Border type to modify its BorderWidth.</param>
        /// <param name="newBorderWidth">BorderWidth type.</param>
        public BorderWidthChangeCommand(Style item, Border border, string newBorderWidth)
            : this(item)
        {
            Style style = item;

            // Start from the current widths so that sides not chosen below keep their value.
            _newBorderWidthDefault = style.BorderWidth.Default.Source;
            _newBorderWidthTop = style.BorderWidth.Top.Source;
            _newBorderWidthBottom = style.BorderWidth.Bottom.Source;
            _newBorderWidthLeft = style.BorderWidth.Left.Source;
            _newBorderWidthRight = style.BorderWidth.Right.Source;

            switch (border)
            {
                // None resets all five entries to "1pt" and ignores newBorderWidth.
                case Border.None:
                    _newBorderWidthDefault = "1pt";
                    _newBorderWidthTop = "1pt";
                    _newBorderWidthBottom = "1pt";
                    _newBorderWidthLeft = "1pt";
                    _newBorderWidthRight = "1pt";
                    return;
                // Outside sets Default and all four sides to newBorderWidth.
                case Border.Outside:
                    _newBorderWidthDefault = newBorderWidth;
                    _newBorderWidthTop = newBorderWidth;
                    _newBorderWidthBottom = newBorderWidth;
                    _newBorderWidthLeft = newBorderWidth;
                    _newBorderWidthRight = newBorderWidth;
                    return;
                // A single side changes only that entry. A Border value not listed leaves every
                // new value equal to the current one.
                case Border.Left:
                    _newBorderWidthLeft = newBorderWidth;
                    return;
                case Border.Right:
                    _newBorderWidthRight = newBorderWidth;
                    return;
                case Border.Top:
                    _newBorderWidthTop = newBorderWidth;
                    return;
                case Border.Bottom:
                    _newBorderWidthBottom = newBorderWidth;
                    return;
            }
        }

        #endregion

        /// <summary>
        /// Sets the new BorderWidth for this command. It applies to all 
        /// borders.
        /// </summary>
        public string NewBorderWidth
        {
            // This replaces all five new values at once, including any per-side choice a
            // constructor made.
            set
            {
                _newBorderWidthDefault = value;
                _newBorderWidthTop = value;
                _newBorderWidthBottom = value;
                _newBorderWidthLeft = value;
                _newBorderWidthRight = value;
            }
        }

        /// <summary>
        /// Undoes the command.
        /// </summary>
        public bool Unexecute()
        {
            // Unlike BorderStyleChangeCommand, undo always writes all five entries with no check
            // for a change, and always returns true.
            _Style.BorderWidth.Default.SetSourceAndValidate(_oldBorderWidthDefault);
            _Style.BorderWidth.Top.SetSourceAndValidate(_oldBorderWidthTop);
            _Style.BorderWidth.Bottom.SetSourceAndValidate(_oldBorderWidthBottom);
            _Style.BorderWidth.Left.SetSourceAndValidate(_oldBorderWidthLeft);
            _Style.BorderWidth.Right.SetSourceAndValidate(_oldBorderWidthRight);

            if (LOGGER.IsInfoEnabled)
            {
                // Only the Default width appears in the log line.
                LOGGER.Info("On Unexecute: Style BorderWidth is changed from " + _newBorderWidthDefault + " back to " + _oldBorderWidthDefault);
            }

            return true;
        }

        /// <summary>
        /// Execute the command.
        /// </summary>
        public bool Execute()
        {
            // All five entries are always written and true is returned, even when nothing differs
            // from the old values.
            _Style.BorderWidth.Default.SetSourceAndValidate(_newBorderWidthDefault);
            _Style.BorderWidth.Top.SetSourceAndValidate(_newBorderWidthTop);
            _Style.BorderWidth.Bottom.SetSourceAndValidate(_newBorderWidthBottom);
            _Style.BorderWidth.Left.SetSourceAndValidate(_newBorderWidthLeft);
            _Style.BorderWidth.Right.SetSourceAndValidate(_newBorderWidthRight);
            
            if (LOGGER.IsInfoEnabled)
            {
                LOGGER.Info("On Execute: Style BorderWidth is changed from " + _oldBorderWidthDefault + " to " + _newBorderWidthDefault);
            }

            return true;
        }

    }
}
