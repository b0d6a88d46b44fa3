/*
 * Replaces a parameter's fixed list of valid value and label pairs with a dataset reference, and
 * undo adds the saved pairs back. The constructor copies ValidValues.ParameterValues into an
 * array, so ValidValues and its ParameterValues must be non-null when the command is created.
 */
using TorriRa.BusinessLayer;
using TorriRa.RDL;
using TorriRa.Logging;

namespace TorriRa.Sdk.Commands
{
    class ParameterValuesToDataSetReferenceChangeCommand : IUndoableCommand
    {
        private readonly ReportParameter _reportParameterItem;
        private ParameterValue[] _oldParameterValues;
        private readonly DataSetReference _newDataSetReference;

        public ParameterValuesToDataSetReferenceChangeCommand(ReportParameter item, DataSetReference newDataSetReference)
        {
            _reportParameterItem = item;
            _newDataSetReference = newDataSetReference;
            // The array is sized from the live count and filled by CopyTo, keeping the original
            // order.
            _oldParameterValues = new ParameterValue[_reportParameterItem.ValidValues.ParameterValues.Count];
            _reportParameterItem.ValidValues.ParameterValues.CopyTo(_oldParameterValues, 0);
        }

        public bool Unexecute()
        {
            for (int i = 0; i < _oldParameterValues.Length; i++)
            {
                // Undo re-adds each pair from the ToString text of its Value and Label, in saved
                // order.
                _reportParameterItem.AddValidValuesParameterValue(_oldParameterValues[i].Value.ToString(),_oldParameterValues[i].Label.ToString());
            }
            if (LOGGER.IsInfoEnabled)
                LOGGER.Info("On Unexecute: " + _reportParameterItem.ToString() + " - " + _reportParameterItem.Name + "'s DataSetReference has changed from " + _newDataSetReference.ToString() + " back to a ParameterValues collection.");
            return true;
        }

        public bool Execute()
        {
            // The reference's three fields are passed to AddValidValuesDataSetReference rather
            // than the reference object itself.
            _reportParameterItem.AddValidValuesDataSetReference(_newDataSetReference.DataSetName, _newDataSetReference.ValueField, _newDataSetReference.LabelField);
            if (LOGGER.IsInfoEnabled)
                LOGGER.Info("On Execute: " + _reportParameterItem.ToString() + " - " + _reportParameterItem.Name + "'s ParameterValues has changed to a DataSetReference " + _newDataSetReference.ToString());
            return true;
        }

        private static ILogger LOGGER = SDK.GetLogger(typeof(ParameterValuesToDataSetReferenceChangeCommand));
    }

}
