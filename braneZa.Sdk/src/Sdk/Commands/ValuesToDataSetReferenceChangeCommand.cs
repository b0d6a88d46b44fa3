/*
 * Replaces a parameter's default Values list with a dataset reference, and undo re-adds the saved
 * values. The constructor copies DefaultValue.Values into an array, so DefaultValue and its Values
 * must be non-null when the command is created.
 */
using TorriRa.BusinessLayer;
using TorriRa.RDL;
using TorriRa.Logging;

namespace TorriRa.Sdk.Commands
{
    class ValuesToDataSetReferenceChangeCommand : IUndoableCommand
    {
        private readonly ReportParameter _reportParameterItem;
        private Expression[] _oldValues;
        private readonly DataSetReference _newDataSetReference;

        public ValuesToDataSetReferenceChangeCommand(ReportParameter item, DataSetReference newDataSetReference)
        {
            _reportParameterItem = item;
            _newDataSetReference = newDataSetReference;
            // The array keeps the original count and order of the value expressions.
            _oldValues = new Expression[_reportParameterItem.DefaultValue.Values.Count];
            _reportParameterItem.DefaultValue.Values.CopyTo(_oldValues, 0);
        }

        public bool Unexecute()
        {
            for (int i = 0; i < _oldValues.Length; i++)
            {
                // Each saved expression is re-added as its ToString text, in saved order.
                _reportParameterItem.AddDefaultValueValue(_oldValues[i].ToString());
            }
            if (LOGGER.IsInfoEnabled)
                LOGGER.Info("On Unexecute: " + _reportParameterItem.ToString() + " - " + _reportParameterItem.Name + "'s DataSetReference has changed from " + _newDataSetReference.ToString() + " back to a Values collection.");
            return true;
        }

        public bool Execute()
        {
            // The reference's three fields are passed to AddDefaultValueDataSetReference rather
            // than the object itself.
            _reportParameterItem.AddDefaultValueDataSetReference(_newDataSetReference.DataSetName, _newDataSetReference.ValueField, _newDataSetReference.LabelField);
            if (LOGGER.IsInfoEnabled)
                LOGGER.Info("On Execute: " + _reportParameterItem.ToString() + " - " + _reportParameterItem.Name + "'s ParameterValues has changed to a DataSetReference " + _newDataSetReference.ToString());
            return true;
        }

        private static ILogger LOGGER = SDK.GetLogger(typeof(ValuesToDataSetReferenceChangeCommand));
    }

}
