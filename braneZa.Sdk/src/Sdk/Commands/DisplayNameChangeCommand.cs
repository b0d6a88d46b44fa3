/*
 * Changes the DisplayName of an IIdentifiable and restores it on undo. The old label is read in
 * the constructor, so undo returns to the value the item had when the command was built, not when
 * Execute ran. Both calls always return true, even when the two labels are equal.
 */
using TorriRa.BusinessLayer;
using TorriRa.BusinessLayer.Report;
using TorriRa.Logging;
using TorriRa.RDL;

namespace TorriRa.Sdk.Commands
{
    public class DisplayNameChangeCommand : IUndoableCommand
    {
        private static ILogger LOGGER = SDK.GetLogger(typeof(DisplayNameChangeCommand));
        private readonly IIdentifiable _item;
        private string _newLabel;
        private string _oldLabel;

        private DisplayNameChangeCommand()
        {}

        public DisplayNameChangeCommand(IIdentifiable item, string newLabel)
        {
            _item = item;
            _oldLabel = _item.DisplayName;
            _newLabel = newLabel;
        }

        public bool Unexecute()
        {
            _item.DisplayName = _oldLabel;
            if (LOGGER.IsInfoEnabled)
            {
                LOGGER.Info("On Unexecute: " + _item.ToString() + "'s label is changed from " + _newLabel + " back to " + _oldLabel);
            }
            return true;
        }

        public bool Execute()
        {
            _item.DisplayName = _newLabel;
            if (LOGGER.IsInfoEnabled)
            {
                LOGGER.Info("On Execute: " + _item.ToString() + "'s label is changed from " + _oldLabel + " to " + _newLabel);
            }
            return true;
        }

    }
}
