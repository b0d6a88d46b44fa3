/*
 * Changes the NoRowsMessage source on either a data region or a subreport, with undo. Each target
 * type has its own constructor, which sets exactly one of the two fields and captures the current
 * source; the new text comes from NewNoRowsMessage. Execute writes it through SetSourceAndValidate
 * only when it compares unequal to the old text under the current UI culture. Unexecute always
 * writes the old text back.
 */
using System.Threading;
using TorriRa.BusinessLayer;
using TorriRa.Logging;
using TorriRa.RDL;

namespace TorriRa.Sdk.Commands
{
    public class NoRowsMessageChangeCommand : IUndoableCommand
    {
        private static ILogger LOGGER = SDK.GetLogger(typeof(NoRowsMessageChangeCommand));
        /// <summary>
        /// Exactly one of this and _RdlSubReport is set, depending on which public constructor ran;
        /// the methods test them in this order.
        /// </summary>
        private readonly DataRegion _RdlDataRegion;
        private readonly Subreport _RdlSubReport;
        private string _oldValue;
        private string _newValue;

        private NoRowsMessageChangeCommand()
        {}

        public NoRowsMessageChangeCommand(DataRegion item)
        {
            _RdlDataRegion = item;
            _oldValue = _RdlDataRegion.NoRowsMessage.Source;
        }

        public NoRowsMessageChangeCommand(Subreport item)
        {
            _RdlSubReport = item;
            _oldValue = _RdlSubReport.NoRowsMessage.Source;
        }

        public string NewNoRowsMessage
        {
            set { _newValue = value; }
        }

        /// <summary>
        /// Writes the old text back even when Execute made no change, and always returns true.
        /// </summary>
        public bool Unexecute()
        {
            string objectFullName = "";
            if (_RdlDataRegion != null)
            {
                _RdlDataRegion.NoRowsMessage.SetSourceAndValidate(_oldValue);
                objectFullName = _RdlDataRegion + " - " + _RdlDataRegion.Name;
            }
            else if (_RdlSubReport != null)
            {
                _RdlSubReport.NoRowsMessage.SetSourceAndValidate(_oldValue);
                objectFullName = _RdlSubReport + " - " + _RdlSubReport.Name;
            }
            if (LOGGER.IsInfoEnabled)
            {
                LOGGER.Info("On Unexecute: " + objectFullName +
                    "'s NoRowsMessage is changed from " + _newValue + " back to " + _oldValue);
            }
            return true;
        }

        public bool Execute()
        {
            // Culture-aware comparison under the current UI culture; when the text is unchanged,
            // Execute returns false and leaves the target alone. If NewNoRowsMessage was never
            // set, _newValue is null, which compares unequal to any non-null old text.
            if (0 != Thread.CurrentThread.CurrentUICulture.CompareInfo.Compare(_oldValue, _newValue))
            {
                string objectFullName = "";
                if (_RdlDataRegion != null)
                {
                    _RdlDataRegion.NoRowsMessage.SetSourceAndValidate(_newValue);
                    objectFullName = _RdlDataRegion + " - " + _RdlDataRegion.Name;
                }
                else if (_RdlSubReport != null)
                {
                    _RdlSubReport.NoRowsMessage.SetSourceAndValidate(_newValue);
                    objectFullName = _RdlSubReport + " - " + _RdlSubReport.Name;
                }
                if (LOGGER.IsInfoEnabled)
                {
                    LOGGER.Info("On Execute: " + objectFullName +
                        "'s NoRowsMessage is changed from " + _oldValue + " to " + _newValue);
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
