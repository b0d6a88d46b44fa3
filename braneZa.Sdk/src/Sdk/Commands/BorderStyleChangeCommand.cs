/*
 * Changes a Style's BorderStyle as five string values (Default, Top, Bottom, Left, Right) and can
 * undo the change. The one-argument constructor snapshots the five current Sources. The other
 * constructors, or the NewBorderStyle setter, fill in the five new values, normally from
 * BorderType enum names. Execute writes all five new values only if at least one differs from the
 * snapshot. Unexecute applies the same test before writing the snapshot back. Both comparisons use
 * the current thread's UI culture.
 */
using System.Globalization;
using System.Threading;
using TorriRa.BusinessLayer;
using TorriRa.BusinessLayer.Report;
using TorriRa.Logging;
using TorriRa.RDL;

namespace TorriRa.Sdk.Commands
{
    /// <summary>
    /// Undoable Command of changing a Style object's BorderStyle property.
    /// </summary>
    public class BorderStyleChangeCommand : IUndoableCommand
    {

        #region Fields

        /// <summary>
        /// Shared logger; messages are only built when Info logging is enabled.
        /// </summary>
        private static ILogger LOGGER = SDK.GetLogger(typeof(BorderStyleChangeCommand));

        private readonly Style _Style;
        /// <summary>
        /// The old values are set only by the one-argument constructor, which both other
        /// constructors call first, so they always reflect the style at construction time.
        /// </summary>
        private string _oldBorderStyleDefault;
        private string _oldBorderStyleTop;
        private string _oldBorderStyleBottom;
        private string _oldBorderStyleLeft;
        private string _oldBorderStyleRight;
        /// <summary>
        /// These stay null if the one-argument constructor is used and NewBorderStyle is never set.
        /// CompareInfo.Compare treats null as differing from any non-null string, so Execute would
        /// then write nulls to all five sides.
        /// </summary>
        private string _newBorderStyleDefault;
        private string _newBorderStyleTop;
        private string _newBorderStyleBottom;
        private string _newBorderStyleLeft;
        private string _newBorderStyleRight;

        #endregion

        #region Constructors

        /// <summary>
        /// Constructor of BorderStyleChangeCommand with specified single Style object.
        /// </summary>
        public BorderStyleChangeCommand(Style item)
        {
            _Style = item;
            // Undo relies on this snapshot, so the command must be created before the style is
            // changed.
            _oldBorderStyleDefault = _Style.BorderStyle.Default.Source;
            _oldBorderStyleTop = _Style.BorderStyle.Top.Source;
            _oldBorderStyleBottom = _Style.BorderStyle.Bottom.Source;
            _oldBorderStyleLeft = _Style.BorderStyle.Left.Source;
            _oldBorderStyleRight = _Style.BorderStyle.Right.Source;
        }

        /// <summary>
        /// Constructor of BorderStyleChangeCommand with specified Element
        /// object, the new BorderStyle type in place of the existing 
        /// BorderStyle. The new BorderStyle applies to all borders. 
        /// </summary>
        /// <param name="item">Element object to modify its BorderStyle property.</param>
        /// <param name="newBorderStyle">BorderStyle type.</param>
        public BorderStyleChangeCommand(Style item, BorderType newBorderStyle)
            : this(item)
        {
            // Default is set to the same name as the four sides, so all five compare as changed
            // unless they already held this name.
            _newBorderStyleDefault = newBorderStyle.ToString();
            _newBorderStyleTop = newBorderStyle.ToString();
            _newBorderStyleBottom = newBorderStyle.ToString();
            _newBorderStyleLeft = newBorderStyle.ToString();
            _newBorderStyleRight = newBorderStyle.ToString();
        }

        /// <summary>
        /// Constructor of BorderStyleChangeCommand with specified Element
        /// object, the boder type, and the new BorderStyle type in place of 
        /// the existing BorderStyle. The new BorderStyle only applies to the 
        /// specified border. The exception is if Border.None is specified, 
        /// then the new BorderStyle applies to all borders.
        /// </summary>
        /// <param name="item">Element object to modify its BorderStyle property.</param>
        /// <param name="border">Border type to modify its BorderStyle.</param>
        /// <param name="newBorderStyle">BorderStyle type.</param>
        public BorderStyleChangeCommand(Style item, Border border, BorderType newBorderStyle)
            : this(item)
        {
            _Style = item;

            // The new values start as copies of the current ones, so only the chosen side ends up
            // differing. For example, Border.Left with Dotted on an all-Solid style gives Left
            // "Dotted" and leaves the other four "Solid".
            _newBorderStyleDefault = _Style.BorderStyle.Default.Source;
            _newBorderStyleTop = _Style.BorderStyle.Top.Source;
            _newBorderStyleBottom = _Style.BorderStyle.Bottom.Source;
            _newBorderStyleLeft = _Style.BorderStyle.Left.Source;
            _newBorderStyleRight = _Style.BorderStyle.Right.Source;

            // A Border value with no case here falls through, leaving the new values equal to the
            // old ones, so Execute then returns false.
            switch (border)
            {
                // Border.None ignores newBorderStyle and sets every side, including Default, to
                // None.
                case Border.None:
                    _newBorderStyleDefault = BorderType.None.ToString();
                    _newBorderStyleTop = BorderType.None.ToString();
                    _newBorderStyleBottom = BorderType.None.ToString();
                    _newBorderStyleLeft = BorderType.None.ToString();
                    _newBorderStyleRight = BorderType.None.ToString();
                    return;
                // Outside changes all five values, the same as the two-argument constructor.
                case Border.Outside:
                    _newBorderStyleDefault = newBorderStyle.ToString();
                    _newBorderStyleTop = newBorderStyle.ToString();
                    _newBorderStyleBottom = newBorderStyle.ToString();
                    _newBorderStyleLeft = newBorderStyle.ToString();
                    _newBorderStyleRight = newBorderStyle.ToString();
                    return;
                // The single-side cases leave Default at its current value.
                case Border.Left:
                    _newBorderStyleLeft = newBorderStyle.ToString();
                    return;
                case Border.Right:
                    _newBorderStyleRight = newBorderStyle.ToString();
                    return;
                case Border.Top:
                    _newBorderStyleTop = newBorderStyle.ToString();
                    return;
                case Border.Bottom:
                    _newBorderStyleBottom = newBorderStyle.ToString();
                    return;
            }
        }

        #endregion

        /// <summary>
        /// Sets the new BorderStyle for this command. It applies to all 
        /// borders.
        /// </summary>
        public string NewBorderStyle
        {
            // Overwrites whatever the constructor chose for all five values, per-side choices
            // included.
            set
            {
                _newBorderStyleDefault = value;
                _newBorderStyleTop = value;
                _newBorderStyleBottom = value;
                _newBorderStyleLeft = value;
                _newBorderStyleRight = value;
            }
        }

        /// <summary>
        /// Undoes the command.
        /// </summary>
        public bool Unexecute()
        {
            // The comparison is culture-sensitive with default options, not ordinal. The five
            // results are joined with OR, so a difference on any one side triggers the restore.
            if (Thread.CurrentThread.CurrentUICulture.CompareInfo.Compare(_newBorderStyleDefault, _oldBorderStyleDefault) != 0 ||
                Thread.CurrentThread.CurrentUICulture.CompareInfo.Compare(_newBorderStyleTop, _oldBorderStyleTop) != 0 ||
                Thread.CurrentThread.CurrentUICulture.CompareInfo.Compare(_newBorderStyleBottom, _oldBorderStyleBottom) != 0 ||
                Thread.CurrentThread.CurrentUICulture.CompareInfo.Compare(_newBorderStyleLeft, _oldBorderStyleLeft) != 0 ||
                Thread.CurrentThread.CurrentUICulture.CompareInfo.Compare(_newBorderStyleRight, _oldBorderStyleRight) != 0)
            {
                // All five values are restored, including those that did not change.
                _Style.BorderStyle.Default.SetSourceAndValidate(_oldBorderStyleDefault);
                _Style.BorderStyle.Top.SetSourceAndValidate(_oldBorderStyleTop);
                _Style.BorderStyle.Bottom.SetSourceAndValidate(_oldBorderStyleBottom);
                _Style.BorderStyle.Left.SetSourceAndValidate(_oldBorderStyleLeft);
                _Style.BorderStyle.Right.SetSourceAndValidate(_oldBorderStyleRight);

                if (LOGGER.IsInfoEnabled)
                {
                    // Only the Default values appear in the log message, so a single-side change
                    // logs identical before and after text.
                    LOGGER.Info("On Unexecute: Style BorderStyle is changed from " + _newBorderStyleDefault + " back to " + _oldBorderStyleDefault);
                }

                return true;
            }
            // When nothing differed, Unexecute still reports true, unlike Execute, which returns
            // false in the same case.
            return true;
        }

        /// <summary>
        /// Execute the command.
        /// </summary>
        public bool Execute()
        {
            // Uses the same five-way culture-sensitive test as Unexecute, so the two methods agree
            // on whether a change exists.
            if (Thread.CurrentThread.CurrentUICulture.CompareInfo.Compare(_newBorderStyleDefault, _oldBorderStyleDefault) != 0 ||
                Thread.CurrentThread.CurrentUICulture.CompareInfo.Compare(_newBorderStyleTop, _oldBorderStyleTop) != 0 ||
                Thread.CurrentThread.CurrentUICulture.CompareInfo.Compare(_newBorderStyleBottom, _oldBorderStyleBottom) != 0 ||
                Thread.CurrentThread.CurrentUICulture.CompareInfo.Compare(_newBorderStyleLeft, _oldBorderStyleLeft) != 0 ||
                Thread.CurrentThread.CurrentUICulture.CompareInfo.Compare(_newBorderStyleRight, _oldBorderStyleRight) != 0)
            {
                // All five new values are written, even sides whose value is unchanged.
                _Style.BorderStyle.Default.SetSourceAndValidate(_newBorderStyleDefault);
                _Style.BorderStyle.Top.SetSourceAndValidate(_newBorderStyleTop);
                _Style.BorderStyle.Bottom.SetSourceAndValidate(_newBorderStyleBottom);
                _Style.BorderStyle.Left.SetSourceAndValidate(_newBorderStyleLeft);
                _Style.BorderStyle.Right.SetSourceAndValidate(_newBorderStyleRight);

                if (LOGGER.IsInfoEnabled)
                {
                    LOGGER.Info("On Execute: Style BorderStyle is changed from " + _oldBorderStyleDefault + " to " + _newBorderStyleDefault);
                }

                return true;
            }
            // False means every value already matched, so nothing was written.
            return false;
        }

    }
}
