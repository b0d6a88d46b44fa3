/*
 * Switches a report parameter's valid values from a dataset-backed source to a fixed list of value
 * and label pairs, and undo goes back to the dataset reference. The constructor reads
 * ValidValues.DataSetReference, so ValidValues and its reference must both be non-null when the
 * command is created.
 */
using TorriRa.BusinessLayer;
using TorriRa.RDL;
using System.Collections.Generic;
using TorriRa.Logging;

namespace TorriRa.Sdk.Commands
{

    class DataSetReferenceToParameterValuesChangeCommand : IUndoableCommand
    {
        private readonly ReportParameter _reportParameterItem;
        private readonly IList<ParameterValue> _newParameterValues;
        private readonly DataSetReference _oldDataSetReference;

        public DataSetReferenceToParameterValuesChangeCommand(ReportParameter item, IList<ParameterValue> newParameterValues)
        {
            _reportParameterItem = item;
            _newParameterValues = newParameterValues;
            // DataSetName, ValueField and then LabelField are copied into a separate
            // DataSetReference. Later changes to the parameter's own reference object therefore do
            // not alter the saved fields.
            _oldDataSetReference = new DataSetReference(_reportParameterItem.OwnerReport, _reportParameterItem, _reportParameterItem.ValidValues.DataSetReference.DataSetName, _reportParameterItem.ValidValues.DataSetReference.ValueField);
            _oldDataSetReference.LabelField = _reportParameterItem.ValidValues.DataSetReference.LabelField;
        }

        public bool Unexecute()
        {
            // Undo rebuilds the reference from the three saved fields through
            // AddValidValuesDataSetReference rather than assigning a reference object.
            _reportParameterItem.AddValidValuesDataSetReference(_oldDataSetReference.DataSetName, _oldDataSetReference.ValueField, _oldDataSetReference.LabelField);
            if (LOGGER.IsInfoEnabled)
                LOGGER.Info("On Unexecute: " + _reportParameterItem.ToString() + " - " + _reportParameterItem.Name + "'s ParameterValues has changed from back to a  DataSetReference collection " + _oldDataSetReference.ToString());
            return true;
        }

        public bool Execute()
        {
            foreach (ParameterValue parameterValue in _newParameterValues)
            {
                // Each pair is re-added from the Source of its Value and Label, not from the
                // ParameterValue objects themselves. The pairs go in list order, and an empty list
                // adds nothing.
                _reportParameterItem.AddValidValuesParameterValue(parameterValue.Value.Source, parameterValue.Label.Source);
            }
            if (LOGGER.IsInfoEnabled)
                LOGGER.Info("On Execute: " + _reportParameterItem.ToString() + " - " + _reportParameterItem.Name + "'s DataSetReference has changed from " + _oldDataSetReference.ToString() + " to a ParameterValues collection.");
            return true;
        }

        /// <summary>
        /// The message strings in this class are only built when info logging is enabled, so the
        /// concatenation costs nothing otherwise.
        /// </summary>
        private static ILogger LOGGER = SDK.GetLogger(typeof(DataSetReferenceToParameterValuesChangeCommand));
    }

}
