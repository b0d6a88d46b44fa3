/*
 * Replaces a parameter's default Values list with a new list of strings, and undo swaps the old
 * values back. Both directions clear the live Values collection before adding. For example, two
 * old values and three new ones give three entries after Execute and two after undo, never five.
 */
using TorriRa.BusinessLayer;
using TorriRa.RDL;
using System.Collections.Generic;
using TorriRa.Logging;

namespace TorriRa.Sdk.Commands
{
    class ValuesToValuesChangeCommand : IUndoableCommand
    {
        private readonly ReportParameter _reportParameterItem;
        private Expression[] _oldValues;
        private readonly IList<string> _newValues;

        public ValuesToValuesChangeCommand(ReportParameter item, IList<string> newValues)
        {
            _reportParameterItem = item;
            _newValues = newValues;
            // Snapshot of the expressions present at construction. DefaultValue and its Values
            // must be non-null here.
            _oldValues = new Expression[_reportParameterItem.DefaultValue.Values.Count];
            _reportParameterItem.DefaultValue.Values.CopyTo(_oldValues, 0);
        }

        public bool Unexecute()
        {
            _reportParameterItem.DefaultValue.Values.Clear();
            for (int i = 0; i < _oldValues.Length; i++)
            {
                // Old values come back as the ToString text of each saved expression.
                _reportParameterItem.AddDefaultValueValue(_oldValues[i].ToString());
            }
            if (LOGGER.IsInfoEnabled)
                LOGGER.Info("On Unexecute: " + _reportParameterItem.ToString() + " - " + _reportParameterItem.Name + "'s Values has changed back to the old collection.");
            return true;
        }

        public bool Execute()
        {
            // Same clear-then-add order as undo, so repeating Execute after an undo leaves only
            // the new strings.
            _reportParameterItem.DefaultValue.Values.Clear();
            foreach (string value in _newValues)
            {
                _reportParameterItem.AddDefaultValueValue(value);
            }
            if (LOGGER.IsInfoEnabled)
                LOGGER.Info("On Execute: " + _reportParameterItem.ToString() + " - " + _reportParameterItem.Name + "'s Values has changed to a new collection.");
            return true;
        }

        private static ILogger LOGGER = SDK.GetLogger(typeof(ValuesToValuesChangeCommand));
    }
}
