/*
 * Renames a report and restores the old name on undo. The old name is read in the constructor and
 * the new one is given through NewName, which has to be set before Execute; otherwise Execute
 * writes null as the name. Both calls always return true without comparing the names.
 */
using TorriRa.BusinessLayer;
using TorriRa.Logging;
using TorriRa.RDL;

namespace TorriRa.Sdk.Commands
{
    public class RenameReportCommand : IUndoableCommand
    {
        private static ILogger LOGGER = SDK.GetLogger(typeof(RenameReportCommand));
        private readonly RDL.Report _report;
        private string _newName;
        private string _oldName;

        private RenameReportCommand()
        {}

        public RenameReportCommand(RDL.Report item)
        {
            _report = item;
            _oldName = _report.Name;
        }

        public string NewName
        {
            set { _newName = value; }
        }

        public bool Unexecute()
        {
            _report.Name = _oldName;
            if (LOGGER.IsInfoEnabled)
            {
                LOGGER.Info("On Unexecute: " + _report.ToString() + "'s name is changed from " + _newName + " back to " + _oldName);
            }
            return true;
        }

        public bool Execute()
        {
            _report.Name = _newName;
            if (LOGGER.IsInfoEnabled)
            {
                LOGGER.Info("On Execute: " + _report.ToString() + "'s name is changed from " + _oldName + " to " + _newName);
            }
            return true;
        }

    }
}
