/*
 * Changes a report item's RepeatWith value, with undo. The old value is captured in the
 * constructor and the new one comes from NewRepeatWith. Execute writes the new value and returns
 * true only when the two differ under a culture-aware comparison in the current UI culture.
 * Unexecute always writes the old value back and returns true.
 */
using System.Threading;
using TorriRa.BusinessLayer;
using TorriRa.Logging;
using TorriRa.RDL;

namespace TorriRa.Sdk.Commands
{
    public class RepeatWithChangeCommand : IUndoableCommand
    {
        private static ILogger LOGGER = SDK.GetLogger(typeof(RepeatWithChangeCommand));
        private readonly ReportItem _ReportItem;
        private string _oldValue;
        private string _newValue;

        private RepeatWithChangeCommand()
        {}

        public RepeatWithChangeCommand(ReportItem item)
        {
            _ReportItem = item;
            _oldValue = _ReportItem.RepeatWith;
        }

        public string NewRepeatWith
        {
            set { _newValue = value; }
        }

        public bool Unexecute()
        {
            _ReportItem.RepeatWith = _oldValue;
            if (LOGGER.IsInfoEnabled)
            {
                LOGGER.Info("On Unexecute: " + _ReportItem.ToString() + " - " + _ReportItem.Name
                            + "'s RepeatWith is changed from " + _newValue + " back to " + _oldValue);
            }
            return true;
        }

        public bool Execute()
        {
            // Equal values, including both being null, make Execute return false without writing
            // anything.
            if (0 != Thread.CurrentThread.CurrentUICulture.CompareInfo.Compare(_oldValue, _newValue))
            {
                _ReportItem.RepeatWith = _newValue;
                if (LOGGER.IsInfoEnabled)
                {
                    LOGGER.Info("On Execute: " + _ReportItem.ToString() + " - " + _ReportItem.Name
                                + "'s RepeatWith is changed from " + _oldValue + " to " + _newValue);
                }

                return true;
            }
            else
            {
                return false;
            }
        }
    }
}
