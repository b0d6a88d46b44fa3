/*
 * Clears a report parameter's default value and, on undo, rebuilds it from a snapshot taken at
 * construction. The snapshot holds either the list of value expressions or the dataset reference's
 * DataSetName and ValueField. The values list is checked first. If the parameter has no default
 * value, or it has neither form, undo only logs.
 */
using TorriRa.BusinessLayer;
using TorriRa.RDL;
using TorriRa.Logging;

namespace TorriRa.Sdk.Commands
{
    class DefaultValueToNullChangeCommand : IUndoableCommand
    {
        private readonly ReportParameter _reportParameterItem;
        /// <summary>
        /// Null unless the default value had a Values collection. Unexecute uses this null check to
        /// choose which form to restore.
        /// </summary>
        private Expression[] _oldValues;
        private readonly DataSetReference _oldDataSetReference;

        public DefaultValueToNullChangeCommand(ReportParameter item)
        {
            _reportParameterItem = item;
            if (_reportParameterItem.HasDefaultValue && _reportParameterItem.DefaultValue.Values != null)
            {
                // The values are copied into an array so the snapshot keeps its count and order.
                // For example, three values give a three-element array, re-added as items 0, 1 and
                // 2.
                _oldValues = new Expression[_reportParameterItem.DefaultValue.Values.Count];
                _reportParameterItem.DefaultValue.Values.CopyTo(_oldValues, 0);
            }
            else if (_reportParameterItem.HasDefaultValue && _reportParameterItem.DefaultValue.DataSetReference != null)
            {
                _oldDataSetReference = new DataSetReference(_reportParameterItem.OwnerReport, _reportParameterItem, _reportParameterItem.DefaultValue.DataSetReference.DataSetName, _reportParameterItem.DefaultValue.DataSetReference.ValueField);
            }
        }

        public bool Unexecute()
        {
            if (_oldValues != null)
            {
                for (int i = 0; i < _oldValues.Length; i++)
                {
                    // Each saved expression is re-added as its ToString text.
                    _reportParameterItem.AddDefaultValueValue(_oldValues[i].ToString());
                }
            }
            else if (_oldDataSetReference != null)
            {
                _reportParameterItem.AddDefaultValueDataSetReference(_oldDataSetReference.DataSetName, _oldDataSetReference.ValueField, _oldDataSetReference.LabelField);
            }

            if (LOGGER.IsInfoEnabled)
                LOGGER.Info("On Unexecute: " + _reportParameterItem.ToString() + " - " + _reportParameterItem.Name + "'s DefaultValue has changed from null back to original.");
            return true;
        }

        public bool Execute()
        {
            // Sets the whole DefaultValue to null rather than clearing its contents. That is why
            // the snapshot must be taken in the constructor.
            _reportParameterItem.DefaultValue = null;
            if (LOGGER.IsInfoEnabled)
                LOGGER.Info("On Execute: " + _reportParameterItem.ToString() + " - " + _reportParameterItem.Name + "'s DefaultValue has changed to null");
            return true;
        }

        private static ILogger LOGGER = SDK.GetLogger(typeof(DefaultValueToNullChangeCommand));
    }


}
