/*
 * Moves a report item by setting its Top and/or Left in inches, with undo. The constructor
 * captures the current position. New coordinates come from the second constructor or from the
 * NewTop and NewLeft setters, and Execute does not touch a coordinate left null. Unexecute writes
 * both captured values back unconditionally and logs only the coordinates that were set.
 */
using TorriRa.BusinessLayer;
using TorriRa.Logging;
using TorriRa.RDL;

namespace TorriRa.Sdk.Commands
{
    public class MoveReportItemCommand : IUndoableCommand
    {
        private static ILogger LOGGER = SDK.GetLogger(typeof(MoveReportItemCommand));
        private readonly ReportItem _ReportItem;
        private double _oldTop;
        private double _oldLeft;
        /// <summary>
        /// Null means this coordinate is not part of the move.
        /// </summary>
        private double? _newTop = null;
        private double? _newLeft = null;
        public MoveReportItemCommand(ReportItem item)
        {
            _ReportItem = item;
            _oldTop = _ReportItem.Top.Inches;
            _oldLeft = _ReportItem.Left.Inches;
        }
        public MoveReportItemCommand(ReportItem item, double? newTop, double? newLeft)
            : this(item)
        {
            _newTop = newTop;
            _newLeft = newLeft;
        }
        public double NewTop
        {
            set { _newTop = value; }
        }
        public double NewLeft
        {
            set { _newLeft = value; }
        }
        /// <summary>
        /// Example: captured top 1.0 and left 2.0 with only NewTop = 3.5; Execute moves top to 3.5,
        /// and Unexecute sets top back to 1.0 and rewrites left as 2.0, its unchanged value.
        /// </summary>
        public bool Unexecute()
        {
            _ReportItem.Left.Inches = _oldLeft;
            if (_newLeft != null)
            {
                if (LOGGER.IsInfoEnabled)
                {
                    LOGGER.Info("On Unexecute: " + _ReportItem.ToString() + " - " + _ReportItem.Name +
                        "'s left position is changed from " + _newLeft.Value + " back to " + _oldLeft);
                }
            }

            _ReportItem.Top.Inches = _oldTop;
            if (_newTop != null)
            {
                if (LOGGER.IsInfoEnabled)
                {
                    LOGGER.Info("On Unexecute: " + _ReportItem.ToString() + " - " + _ReportItem.Name +
                        "'s top position is changed from " + _newTop.Value + " back to " + _oldTop);
                }
            }
            return true;
        }
        public bool Execute()
        {
            if (_newTop != null)
            {
                _ReportItem.Top.Inches = _newTop.Value;
                if (LOGGER.IsInfoEnabled)
                {
                    LOGGER.Info("On Execute: " + _ReportItem.ToString() + " - " + _ReportItem.Name +
                        "'s top position is changed from " + _oldTop + " to " + _newTop.Value);
                }
            }
            if (_newLeft != null)
            {
                _ReportItem.Left.Inches = _newLeft.Value;
                if (LOGGER.IsInfoEnabled)
                {
                    LOGGER.Info("On Execute: " + _ReportItem.ToString() + " - " + _ReportItem.Name +
                        "'s left position is changed from " + _oldLeft + " to " + _newLeft.Value);
                }
            }

            // False when neither coordinate was supplied, in which case nothing changed.
            return (_newTop != null) || (_newLeft != null);
        }
    }
}
