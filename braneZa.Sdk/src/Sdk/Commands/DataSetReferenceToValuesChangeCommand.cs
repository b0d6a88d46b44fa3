/*
 * Switches a report parameter's default value from a dataset reference to a fixed list of value
 * strings, and undo goes back to the reference. The constructor copies only DataSetName and
 * ValueField from DefaultValue.DataSetReference into a new DataSetReference. It therefore needs
 * DefaultValue and its reference to exist when the command is created.
 */
using TorriRa.BusinessLayer;
using TorriRa.RDL;
using System.Collections.Generic;
using TorriRa.Logging;

namespace TorriRa.Sdk.Commands
{
    class DataSetReferenceToValuesChangeCommand : IUndoableCommand
    {
        private readonly ReportParameter _reportParameterItem;
        private readonly IList<string> _newValues;
        private readonly DataSetReference _oldDataSetReference;

        public DataSetReferenceToValuesChangeCommand(ReportParameter item, IList<string> newValues)
        {
            _reportParameterItem = item;
            _newValues = newValues;
            _oldDataSetReference = new DataSetReference(_reportParameterItem.OwnerReport, _reportParameterItem, _reportParameterItem.DefaultValue.DataSetReference.DataSetName, _reportParameterItem.DefaultValue.DataSetReference.ValueField);
        }

        public bool Unexecute()
        {
            // Undo passes the snapshot's three fields to AddDefaultValueDataSetReference.
            // LabelField is whatever the DataSetReference constructor left it as.
            _reportParameterItem.AddDefaultValueDataSetReference(_oldDataSetReference.DataSetName, _oldDataSetReference.ValueField, _oldDataSetReference.LabelField);
            if (LOGGER.IsInfoEnabled)
                LOGGER.Info("On Unexecute: " + _reportParameterItem.ToString() + " - " + _reportParameterItem.Name + "'s Values has changed from back to a  DataSetReference collection " + _oldDataSetReference.ToString());
            return true;
        }

        public bool Execute()
        {
            foreach (string value in _newValues)
            {
                // Strings are added one at a time in the list's order. For example, a list of "A",
                // "B" adds "A" and then "B", and an empty list adds none.
                _reportParameterItem.AddDefaultValueValue(value);
            }
            if (LOGGER.IsInfoEnabled)
                LOGGER.Info("On Execute: " + _reportParameterItem.ToString() + " - " + _reportParameterItem.Name + "'s DataSetReference has changed from " + _oldDataSetReference.ToString() + " to a Values collection.");
            return true;
        }

        private static ILogger LOGGER = SDK.GetLogger(typeof(DataSetReferenceToValuesChangeCommand));
    }
}
