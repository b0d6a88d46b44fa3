/*
 * Records a style's five border colors (the default and the four sides) when it is built, and
 * holds a target for each, so the change can be applied and reversed as one undoable command. The
 * constructors choose the targets. The two-argument form gives every side one color, and the
 * three-argument form starts from the current colors and replaces only what the Border value
 * selects. The NewBorderColor setter can later overwrite all five. Execute writes all five targets
 * through SetSourceAndValidate, Unexecute writes the five recorded values back, and both return
 * true.
 */
using TorriRa.BusinessLayer;
using TorriRa.BusinessLayer.Report;
using TorriRa.Logging;

namespace TorriRa.Sdk.Commands
{
    public class BorderColorChangeCommand : IUndoableCommand
    {
        /// <summary>
        /// Kept for the command's lifetime; both Execute and Unexecute write to this same style
        /// instance.
        /// </summary>
        readonly TorriRa.RDL.Style _Style;
        string _newBorderColorDefault;
        string _newBorderColorTop;
        string _newBorderColorBottom;
        string _newBorderColorLeft;
        string _newBorderColorRight;

        /// <summary>
        /// Filled only by the base constructor, so these hold the colors at construction time, not
        /// at Execute time; build the command before the style is changed.
        /// </summary>
        string _oldBorderColorDefault;
        string _oldBorderColorTop;
        string _oldBorderColorBottom;
        string _oldBorderColorLeft;
        string _oldBorderColorRight;

        public BorderColorChangeCommand(TorriRa.RDL.Style item)
        {
            _Style = item;
            _oldBorderColorDefault = _Style.BorderColor.Default.Source;
            _oldBorderColorTop = _Style.BorderColor.Top.Source;
            _oldBorderColorBottom = _Style.BorderColor.Bottom.Source;
            _oldBorderColorLeft = _Style.BorderColor.Left.Source;
            _oldBorderColorRight = _Style.BorderColor.Right.Source;
        }

        /// <summary>
        /// Chains to the base constructor first, so the old colors are captured before any new
        /// value is set.
        /// </summary>
        public BorderColorChangeCommand(TorriRa.RDL.Style item, string newBorderColor) :
            this(item)
        {
            _newBorderColorDefault = newBorderColor.ToString();
            _newBorderColorTop = newBorderColor.ToString();
            _newBorderColorBottom = newBorderColor.ToString();
            _newBorderColorLeft = newBorderColor.ToString();
            _newBorderColorRight = newBorderColor.ToString();
        }

        /// <summary>
        /// Use this if only a particular border side needs to change
        /// </summary>
        /// <param name="item"></param>
        /// <param name="border"></param>
        /// <param name="newBorderColor"></param>
        public BorderColorChangeCommand(TorriRa.RDL.Style item, Border border, string newBorderColor) :
            this(item)
        {
            // first retain all the old values
            _newBorderColorDefault = item.BorderColor.Default.Source;
            // Starting from the current colors means any side the switch does not name is written
            // back with its own value on Execute, so it stays as it was.
            _newBorderColorTop = item.BorderColor.Top.Source;
            _newBorderColorBottom = item.BorderColor.Bottom.Source;
            _newBorderColorLeft = item.BorderColor.Left.Source;
            _newBorderColorRight = item.BorderColor.Right.Source;

            // Example: Border.Left with "Red" makes only the left target "Red" while the other
            // four keep their current sources. A Border value not listed here leaves all five
            // equal to the current ones.
            switch (border)
            {
                // Clears every color, the default included, to an empty string rather than null.
                case Border.None:
                    _newBorderColorDefault = string.Empty;
                    _newBorderColorTop = string.Empty;
                    _newBorderColorBottom = string.Empty;
                    _newBorderColorLeft = string.Empty;
                    _newBorderColorRight = string.Empty;
                    break;
                case Border.Bottom:
                    _newBorderColorBottom = newBorderColor;
                    break;
                case Border.Left:
                    _newBorderColorLeft = newBorderColor;
                    break;
                case Border.Right:
                    _newBorderColorRight = newBorderColor;
                    break;
                case Border.Top:
                    _newBorderColorTop = newBorderColor;
                    break;
                // Sets the default together with all four sides, the same result as the
                // two-argument constructor.
                case Border.Outside:
                    _newBorderColorDefault = newBorderColor;
                    _newBorderColorTop = newBorderColor;
                    _newBorderColorBottom = newBorderColor;
                    _newBorderColorLeft = newBorderColor;
                    _newBorderColorRight = newBorderColor;
                    break;
            }
        }

        #region Public Methods

        /// <summary>
        /// The getter reports only the default target; after the three-argument constructor the
        /// side targets may differ from it.
        /// </summary>
        public string NewBorderColor
        {
            get { return _newBorderColorDefault; }
            // Whichever branch runs, the setter ends with the default and all four sides equal to
            // value, replacing any per-side choice made by a constructor.
            set 
            {
                if (_newBorderColorDefault == null)
                {
                    _newBorderColorDefault = "black";
                    _newBorderColorDefault = value;
                    _newBorderColorTop = value;
                    _newBorderColorBottom = value;
                    _newBorderColorLeft = value;
                    _newBorderColorRight = value;
                }
                else
                {
                    _newBorderColorDefault = value;
                    _newBorderColorTop = value;
                    _newBorderColorBottom = value;
                    _newBorderColorLeft = value;
                    _newBorderColorRight = value;
                }
            }
        }

        #endregion

        #region ICommand Members

        public bool Unexecute()
        {
            // Restores every side, not only those the command targeted, so sides edited elsewhere
            // after construction are reset as well.
            _Style.BorderColor.Default.SetSourceAndValidate(_oldBorderColorDefault);
            _Style.BorderColor.Top.SetSourceAndValidate(_oldBorderColorTop);
            _Style.BorderColor.Bottom.SetSourceAndValidate(_oldBorderColorBottom);
            _Style.BorderColor.Left.SetSourceAndValidate(_oldBorderColorLeft);
            _Style.BorderColor.Right.SetSourceAndValidate(_oldBorderColorRight);
            // The log shows only the default color, even when just one side was changed.
            if (LOGGER.IsInfoEnabled)
                LOGGER.Info("On Unexecute: Style BorderStyle is changed from " + _newBorderColorDefault + " back to " + _oldBorderColorDefault);
            return true;
        }

        public bool Execute()
        {
            // All five are written on every call, with no comparison against the current values,
            // and the method always reports success.
            _Style.BorderColor.Default.SetSourceAndValidate(_newBorderColorDefault);
            _Style.BorderColor.Top.SetSourceAndValidate(_newBorderColorTop);
            _Style.BorderColor.Bottom.SetSourceAndValidate(_newBorderColorBottom);
            _Style.BorderColor.Left.SetSourceAndValidate(_newBorderColorLeft);
            _Style.BorderColor.Right.SetSourceAndValidate(_newBorderColorRight);
            if (LOGGER.IsInfoEnabled)
                LOGGER.Info("On Execute: Style BorderColor is changed from " + _oldBorderColorDefault + " to " + _newBorderColorDefault);
            return true;
        }
        #endregion

        private static ILogger LOGGER = SDK.GetLogger(typeof(BorderColorChangeCommand));
    }
}
