/*
 * Sets either DefaultValue or ValidValues of a report parameter, chosen by a property name string,
 * from nothing to a dataset reference. Undo sets that same property back to null. Only the exact
 * names DefaultValue and ValidValues have any effect. With any other name, Execute and Unexecute
 * change nothing but still log and return true.
 */
using TorriRa.BusinessLayer;
using TorriRa.RDL;
using TorriRa.Logging;

namespace TorriRa.Sdk.Commands
{
    class NullToDataSetReferenceChangeCommand : IUndoableCommand
    {
        private readonly ReportParameter _reportParameterItem;
        private readonly DataSetReference _newDataSetReference;
        /// <summary>
        /// Matched by the switch statements below, which compare strings case-sensitively, so
        /// "defaultValue" selects neither branch.
        /// </summary>
        private readonly string _propertyName;

        public NullToDataSetReferenceChangeCommand(ReportParameter item, string propertyName, DataSetReference newDataSetReference)
        {
            _reportParameterItem = item;
            _newDataSetReference = newDataSetReference;
            _propertyName = propertyName;

        }

        public bool Unexecute()
        {
            switch (_propertyName)
            {
                case "DefaultValue":
                    // Undo sets the property to null outright, so anything added to it after
                    // Execute is discarded too.
                    _reportParameterItem.DefaultValue = null;
                    break;
                case "ValidValues":
                    _reportParameterItem.ValidValues = null;
                    break;
            }
            if (LOGGER.IsInfoEnabled)
                LOGGER.Info("On Unexecute: " + _reportParameterItem.ToString() + " - " + _reportParameterItem.Name + "'s " + _propertyName + " property has changed from " + _newDataSetReference.ToString() + " back to null.");
            return true;
        }

        public bool Execute()
        {
            switch (_propertyName)
            {
                case "DefaultValue":
                    // Passes the reference's three fields rather than the reference object itself.
                    // The parameter builds its own reference from them.
                    _reportParameterItem.AddDefaultValueDataSetReference(_newDataSetReference.DataSetName, _newDataSetReference.ValueField, _newDataSetReference.LabelField);
                    break;
                case "ValidValues":
                    _reportParameterItem.AddValidValuesDataSetReference(_newDataSetReference.DataSetName, _newDataSetReference.ValueField, _newDataSetReference.LabelField);
                    break;
            }
            if (LOGGER.IsInfoEnabled)
                LOGGER.Info("On Execute: " + _reportParameterItem.ToString() + " - " + _reportParameterItem.Name + "'s " + _propertyName + " property has changed to a DataSetReference " + _newDataSetReference.ToString() + " from null.");
            return true;
        }

        private static ILogger LOGGER = SDK.GetLogger(typeof(NullToDataSetReferenceChangeCommand));
    }

}
