/*
 * Swaps the dataset reference behind a report parameter's DefaultValue or ValidValues for another
 * one, with undo. The constructor copies the current reference's fields into a fresh
 * DataSetReference before anything changes. Execute writes the new reference's fields through
 * AddDefaultValueDataSetReference or AddValidValuesDataSetReference, and Unexecute writes the
 * copied old fields the same way. The property name given at construction selects the branch in
 * all three places.
 */
using TorriRa.BusinessLayer;
using TorriRa.Logging;
using TorriRa.RDL;

namespace TorriRa.Sdk.Commands
{
    class DataSetReferenceToDataSetReferenceChangeCommand : IUndoableCommand
    {
        private static ILogger LOGGER = SDK.GetLogger(typeof(DataSetReferenceToDataSetReferenceChangeCommand));
        private readonly ReportParameter _reportParameterItem;
        private readonly DataSetReference _oldDataSetReference;
        private readonly DataSetReference _newDataSetReference;
        /// <summary>
        /// Only "DefaultValue" and "ValidValues" are handled; any other name leaves
        /// _oldDataSetReference null and makes Execute and Unexecute return false without touching
        /// the parameter.
        /// </summary>
        private readonly string _propertyName;

        public DataSetReferenceToDataSetReferenceChangeCommand(ReportParameter item, string propertyName, DataSetReference newDataSetReference)
        {
            _reportParameterItem = item;
            _newDataSetReference = newDataSetReference;
            _propertyName = propertyName;

            // The matching DataSetReference must already exist on the parameter, because its
            // DataSetName and ValueField are read here; the factory builds this command only in
            // that case.
            switch (_propertyName)
            {
                case "DefaultValue":
                    // For DefaultValue only DataSetName and ValueField are copied; LabelField
                    // stays as a new DataSetReference starts it.
                    _oldDataSetReference = new DataSetReference(_reportParameterItem.OwnerReport,
                        _reportParameterItem, 
                        _reportParameterItem.DefaultValue.DataSetReference.DataSetName, 
                        _reportParameterItem.DefaultValue.DataSetReference.ValueField);
                    break;
                case "ValidValues":
                    _oldDataSetReference = new DataSetReference(_reportParameterItem.OwnerReport,
                        _reportParameterItem, 
                        _reportParameterItem.ValidValues.DataSetReference.DataSetName,
                        _reportParameterItem.ValidValues.DataSetReference.ValueField);
                    // A ValidValues reference also carries a label field, so it is copied too and
                    // an undo restores all three fields.
                    _oldDataSetReference.LabelField = _reportParameterItem.ValidValues.DataSetReference.LabelField;
                    break;
            }
        }

        public bool Unexecute()
        {
            switch (_propertyName)
            {
                case "DefaultValue":
                    // Only the three field values are passed on; the snapshot object itself is not
                    // handed to the parameter.
                    _reportParameterItem.AddDefaultValueDataSetReference(_oldDataSetReference.DataSetName,
                        _oldDataSetReference.ValueField, _oldDataSetReference.LabelField);
                    break;
                case "ValidValues":
                    _reportParameterItem.AddValidValuesDataSetReference(_oldDataSetReference.DataSetName,
                        _oldDataSetReference.ValueField, _oldDataSetReference.LabelField);
                    break;
                default:
                    return false;
            }
            if (LOGGER.IsInfoEnabled)
            {
                LOGGER.Info("On Unexecute: " + _reportParameterItem.ToString() + " - " + _reportParameterItem.Name
                            + "'s " + _propertyName + "'s DataSetReference has changed from " + _newDataSetReference.ToString() + " back to " + _oldDataSetReference.ToString());
            }
            return true;
        }

        public bool Execute()
        {
            switch (_propertyName)
            {
                case "DefaultValue":
                    _reportParameterItem.AddDefaultValueDataSetReference(_newDataSetReference.DataSetName,
                        _newDataSetReference.ValueField, _newDataSetReference.LabelField);
                    break;
                case "ValidValues":
                    _reportParameterItem.AddValidValuesDataSetReference(_newDataSetReference.DataSetName,
                        _newDataSetReference.ValueField, _newDataSetReference.LabelField);
                    break;
                default:
                    return false;
            }
            if (LOGGER.IsInfoEnabled)
            {
                LOGGER.Info("On Execute: " + _reportParameterItem.ToString() + " - " + _reportParameterItem.Name
                            + "'s " + _propertyName + "'s DataSetReference has changed from " + _oldDataSetReference.ToString() + " to " + _newDataSetReference.ToString());
            }
            return true;
        }
    }
}
