/*
 * Clears a report parameter's ValidValues and keeps a snapshot so undo can rebuild it, either as
 * value and label pairs or as a dataset reference. The constructor reads ValidValues directly, so
 * it must be non-null when the command is built. ParameterValues is checked first and wins if both
 * are set.
 */
using TorriRa.BusinessLayer;
using TorriRa.RDL;
using TorriRa.Logging;

namespace TorriRa.Sdk.Commands
{
    class ValidValuesToNullChangeCommand : IUndoableCommand
    {
        private readonly ReportParameter _reportParameterItem;
        /// <summary>
        /// Null unless ValidValues had a ParameterValues collection. Unexecute uses this to decide
        /// which form to rebuild.
        /// </summary>
        private ParameterValue[] _oldParameterValues;
        private readonly DataSetReference _oldDataSetReference;

        public ValidValuesToNullChangeCommand(ReportParameter item)
        {
            _reportParameterItem = item;
            // If both ParameterValues and DataSetReference are null, neither snapshot is taken and
            // undo only logs.
            if (_reportParameterItem.ValidValues.ParameterValues != null)
            {
                _oldParameterValues = new ParameterValue[_reportParameterItem.ValidValues.ParameterValues.Count];
                _reportParameterItem.ValidValues.ParameterValues.CopyTo(_oldParameterValues, 0);
            }
            else if (_reportParameterItem.ValidValues.DataSetReference != null)
            {
                // The original reference is kept so DataSetName, ValueField and LabelField all survive.
                _oldDataSetReference = _reportParameterItem.ValidValues.DataSetReference;
            }
        }

        public bool Unexecute()
        {
            if (_oldParameterValues != null)
            {
                for (int i = 0; i < _oldParameterValues.Length; i++)
                {
                    // Each pair is re-added from the Source of its Value and Label, in the order
                    // they were copied.
                    _reportParameterItem.AddValidValuesParameterValue(_oldParameterValues[i].Value.Source, _oldParameterValues[i].Label.Source);
                }
            }
            else if (_oldDataSetReference != null)
            {
                // This snapshot is the parameter's own reference object, not a copy of its fields,
                // so its three fields are read when undo runs.
                _reportParameterItem.AddValidValuesDataSetReference(_oldDataSetReference.DataSetName, _oldDataSetReference.ValueField, _oldDataSetReference.LabelField);
            }

            if (LOGGER.IsInfoEnabled)
                LOGGER.Info("On Unexecute: " + _reportParameterItem.ToString() + " - " + _reportParameterItem.Name + "'s ValidValues has changed from null back to original.");
            return true;
        }

        /// <summary>
        /// Execute this command.
        /// </summary>
        public bool Execute()
        {
            // The whole ValidValues is set to null, which is why the constructor snapshot must be
            // taken first.
            _reportParameterItem.ValidValues = null;
            if (LOGGER.IsInfoEnabled)
                LOGGER.Info("On Execute: " + _reportParameterItem.ToString() + " - " + _reportParameterItem.Name + "'s ValidValues has changed to null");
            return true;
        }

        private static ILogger LOGGER = SDK.GetLogger(typeof(ValidValuesToNullChangeCommand));
    }


}
