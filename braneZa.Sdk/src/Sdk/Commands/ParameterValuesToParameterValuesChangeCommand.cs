/*
 * Replaces a parameter's list of valid value and label pairs with a new list, and undo swaps the
 * old list back. Both directions clear the live collection first and then add entries one at a
 * time. The result therefore holds only the target list, not old entries followed by new ones.
 */
using TorriRa.BusinessLayer;
using TorriRa.RDL;
using System.Collections.Generic;
using TorriRa.Logging;

namespace TorriRa.Sdk.Commands
{
    class ParameterValuesToParameterValuesChangeCommand : IUndoableCommand
    {
        private readonly ReportParameter _reportParameterItem;
        private ParameterValue[] _oldParameterValues;
        private readonly IList<ParameterValue> _newParameterValues;

        public ParameterValuesToParameterValuesChangeCommand(ReportParameter item, IList<ParameterValue> newParameterValues)
        {
            _reportParameterItem = item;
            _newParameterValues = newParameterValues;
            // Snapshot of the pairs present at construction. ValidValues.ParameterValues must be
            // non-null here.
            _oldParameterValues = new ParameterValue[_reportParameterItem.ValidValues.ParameterValues.Count];
            _reportParameterItem.ValidValues.ParameterValues.CopyTo(_oldParameterValues, 0);

        }

        public bool Unexecute()
        {
            // Clearing first matters. Without it, undo would append the old pairs after the new
            // ones; for example, two old and three new pairs would give five entries.
            _reportParameterItem.ValidValues.ParameterValues.Clear();
            for (int i = 0; i < _oldParameterValues.Length; i++)
            {
                _reportParameterItem.AddValidValuesParameterValue(_oldParameterValues[i].Value.Source, _oldParameterValues[i].Label.Source);
            }
            if (LOGGER.IsInfoEnabled)
                LOGGER.Info("On Unexecute: " + _reportParameterItem.ToString() + " - " + _reportParameterItem.Name + "'s ParameterValues has changed back to the old collection.");
            return true;
        }

        public bool Execute()
        {
            // Same clear-then-add order as undo, so running Execute again after an undo leaves
            // exactly the new list.
            _reportParameterItem.ValidValues.ParameterValues.Clear();
            foreach (ParameterValue parameterValue in _newParameterValues)
            {
                _reportParameterItem.AddValidValuesParameterValue(parameterValue.Value.Source, parameterValue.Label.Source);
            }
            if (LOGGER.IsInfoEnabled)
                LOGGER.Info("On Execute: " + _reportParameterItem.ToString() + " - " + _reportParameterItem.Name + "'s ParameterValues has changed to a new collection.");
            return true;
        }

        private static ILogger LOGGER = SDK.GetLogger(typeof(ParameterValuesToParameterValuesChangeCommand));
    }

}
