/*
 * Two commands that fill an empty report parameter property with literal entries. One adds value
 * and label pairs to ValidValues, and the other adds value strings to DefaultValue. Both keep the
 * caller's list and walk it only when Execute runs. Both undo by setting the whole property to
 * null.
 */
using TorriRa.BusinessLayer;
using TorriRa.RDL;
using System.Collections.Generic;
using TorriRa.Logging;

namespace TorriRa.Sdk.Commands
{
    class NullToParameterValuesChangeCommand : IUndoableCommand
    {
        private readonly ReportParameter _reportParameterItem;
        /// <summary>
        /// The caller's list is stored, not copied, so entries added to or removed from it before
        /// Execute are seen.
        /// </summary>
        private readonly IList<ParameterValue> _newParameterValues;
        public NullToParameterValuesChangeCommand(ReportParameter item, IList<ParameterValue> newParameterValues)
        {
            _reportParameterItem = item;
            _newParameterValues = newParameterValues;

        }

        public bool Unexecute()
        {
            // Nulling the whole property discards every pair Execute added, whatever the list
            // held.
            _reportParameterItem.ValidValues = null;
            if (LOGGER.IsInfoEnabled)
                LOGGER.Info("On Unexecute: " + _reportParameterItem.ToString() + " - " + _reportParameterItem.Name + "'s ValidValues property has changed back to null.");
            return true;
        }

        public bool Execute()
        {
            foreach (ParameterValue parameterValue in _newParameterValues)
            {
                // Each pair is added from the Source of its Value and Label, in list order.
                _reportParameterItem.AddValidValuesParameterValue(parameterValue.Value.Source, parameterValue.Label.Source);
            }

            if (LOGGER.IsInfoEnabled)
                LOGGER.Info("On Execute: " + _reportParameterItem.ToString() + " - " + _reportParameterItem.Name + "'s ValidValues property has changed from null to a ValidValues with a ParameterValues collection.");
            return true;
        }

        private static ILogger LOGGER = SDK.GetLogger(typeof(NullToParameterValuesChangeCommand));
    }
    /// <summary>
    /// Counterpart for DefaultValue: Execute appends each string through AddDefaultValueValue, and
    /// undo sets DefaultValue to null.
    /// </summary>
    class NullToValuesChangeCommand : IUndoableCommand
    {
        private readonly ReportParameter _reportParameterItem;
        private readonly IList<string> _newValues;
        public NullToValuesChangeCommand(ReportParameter item, IList<string> newValues)
        {
            _reportParameterItem = item;
            _newValues = newValues;

        }
        public bool Unexecute()
        {
            // Undo does not remove the strings one by one; it drops the whole DefaultValue.
            _reportParameterItem.DefaultValue = null;
            if (LOGGER.IsInfoEnabled)
                LOGGER.Info("On Unexecute: " + _reportParameterItem.ToString() + " - " + _reportParameterItem.Name + "'s DefaultValue property has changed back to null.");
            return true;
        }

        public bool Execute()
        {
            foreach (string value in _newValues)
            {
                // Strings go in list order, and an empty list adds nothing while still returning
                // true.
                _reportParameterItem.AddDefaultValueValue(value);
            }

            if (LOGGER.IsInfoEnabled)
                LOGGER.Info("On Execute: " + _reportParameterItem.ToString() + " - " + _reportParameterItem.Name + "'s DefaultValue property has changed from null to a DefaultValue with a Values collection.");
            return true;
        }

        private static ILogger LOGGER = SDK.GetLogger(typeof(NullToValuesChangeCommand));
    }
}
