/*
 * Picks the undoable command that moves a report parameter from its current state to a requested
 * one. Callers reach one shared instance through Instance and call the overload whose value
 * argument matches the type of the new value. Simple values go to PropertyChangeCommand, while
 * dataset references, value lists and removals get a dedicated transition command chosen by
 * inspecting what the parameter currently holds. Several branches return null, meaning no change
 * is needed or the current state has no matching command, so callers must handle a null result.
 */
using System.Collections.Generic;
using TorriRa.BusinessLayer;
using TorriRa.BusinessLayer.Report;
using TorriRa.Logging;
using TorriRa.RDL;

namespace TorriRa.Sdk.Commands
{
    public class ReportParameterPropertyCommandFactory
    {
        private static ILogger s_logger = null;
        private ILogger Logger
        {
            get
            {
                if (s_logger == null)
                {
                    s_logger = SDK.GetLogger(this.GetType());
                }
                return s_logger;
            }
        }

        /// <summary>
        /// Created when the type is initialized; because the constructor is private, this is the
        /// only instance.
        /// </summary>
        private static ReportParameterPropertyCommandFactory s_instance = new ReportParameterPropertyCommandFactory();

        public static ReportParameterPropertyCommandFactory Instance
        {
            get { return s_instance; }
        }

        private ReportParameterPropertyCommandFactory()
        {}

        /// <summary>
        /// The bool, DataType and UsedInQuery overloads take the value-type path and the string
        /// overload the class-type path; which one runs depends on the compile-time type of the
        /// value passed.
        /// </summary>
        public IUndoableCommand CreateReportParameterPropertyChangeCommand(
            ReportParameter parameter,
            string propertyName,
            bool newPropertyValue)
        {
            return PropertyChangeCommand.CreateValueTypePropertyChangeCommand<bool>(parameter, propertyName, newPropertyValue);
        }
        
        public IUndoableCommand CreateReportParameterPropertyChangeCommand(
            ReportParameter parameter,
            string propertyName,
            string newPropertyValue)
        {
            return PropertyChangeCommand.CreateClassTypePropertyChangeCommand<string>(parameter, propertyName, newPropertyValue);
        }

        public IUndoableCommand CreateReportParameterPropertyChangeCommand(
            ReportParameter parameter,
            string propertyName,
            DataType newPropertyValue)
        {
            return PropertyChangeCommand.CreateValueTypePropertyChangeCommand<DataType>(parameter, propertyName, newPropertyValue);
        }

        public IUndoableCommand CreateReportParameterPropertyChangeCommand(
            ReportParameter parameter,
            string propertyName,
            UsedInQuery newPropertyValue)
        {
            return PropertyChangeCommand.CreateValueTypePropertyChangeCommand<UsedInQuery>(parameter, propertyName, newPropertyValue);
        }

        /// <summary>
        /// Handles "DefaultValue" and "ValidValues"; any other property name returns null.
        /// </summary>
        public IUndoableCommand CreateReportParameterPropertyChangeCommand(
            ReportParameter parameter,
            string propertyName,
            DataSetReference newPropertyValue)
        {
            IUndoableCommand result = null;
            switch (propertyName)
            {
                case "DefaultValue":
                    if (parameter.HasDefaultValue)
                    {
                        if (parameter.DefaultValue.DataSetReference != null)
                        {
                            // For defaults only DataSetName and ValueField are compared, so a
                            // request that differs only in LabelField yields null.
                            if (!parameter.DefaultValue.DataSetReference.DataSetName.Equals(newPropertyValue.DataSetName)
                               || !parameter.DefaultValue.DataSetReference.ValueField.Equals(newPropertyValue.ValueField))
                            {
                                result = new DataSetReferenceToDataSetReferenceChangeCommand(parameter, propertyName,
                                                                                                    newPropertyValue);
                            }
                        }
                        else if (parameter.DefaultValue.Values != null)
                        {
                            result = new ValuesToDataSetReferenceChangeCommand(parameter, newPropertyValue);
                        }
                    }
                    else
                    {
                        // Without an existing default value, the null-to-reference command is
                        // used.
                        result = new NullToDataSetReferenceChangeCommand(parameter, propertyName, newPropertyValue);
                    }
                    break;
                case "ValidValues":
                    if (parameter.HasValidValues)
                    {
                        if (parameter.ValidValues.DataSetReference != null)
                        {
                            // A null request on valid values that come from a dataset builds a
                            // generic command that sets ValidValues to null.
                            if (newPropertyValue == null)
                            {
                                result =
                                    PropertyChangeCommand.
                                        CreateClassTypePropertyChangeCommand<ValidValues>(
                                            parameter, propertyName, null);
                            }
                            else if (parameter.ValidValues.DataSetReference.DataSetName != newPropertyValue.DataSetName
                               || parameter.ValidValues.DataSetReference.ValueField != newPropertyValue.ValueField
                               || parameter.ValidValues.DataSetReference.LabelField != newPropertyValue.LabelField)
                            {
                                result = new DataSetReferenceToDataSetReferenceChangeCommand(parameter, propertyName,
                                                                                                    newPropertyValue);
                            }
                        }
                        else if (parameter.ValidValues.ParameterValues != null)
                        {
                            // Requesting null while the valid values are a fixed list yields null.
                            if (newPropertyValue != null)
                            {
                                result = new ParameterValuesToDataSetReferenceChangeCommand(parameter, newPropertyValue);
                            }
                        }
                    }
                    else if (newPropertyValue != null)
                    {
                        result = new NullToDataSetReferenceChangeCommand(parameter, propertyName, newPropertyValue);
                    }
                    break;
            }

            return result;
        }
        
        /// <summary>
        /// Sets a parameter's valid values to a fixed list, choosing the command by the current
        /// ValidValues source; if valid values exist but have neither a dataset reference nor
        /// parameter values, the result is null.
        /// </summary>
        public IUndoableCommand CreateReportParameterPropertyChangeCommand(
            ReportParameter parameter,
            IList<ParameterValue> newPropertyValue)
        {
            IUndoableCommand result = null;
            if (parameter.HasValidValues == false)
            {
                result = new NullToParameterValuesChangeCommand(parameter, newPropertyValue);
            }
            else if (parameter.ValidValues.DataSetReference != null)
            {
                result = new DataSetReferenceToParameterValuesChangeCommand(parameter, newPropertyValue);
            }
            else if (parameter.ValidValues.ParameterValues != null)
            {
                result = new ParameterValuesToParameterValuesChangeCommand(parameter, newPropertyValue);
            }
            return result;
        }

        /// <summary>
        /// Sets a parameter's default to a fixed list of values, choosing by the current
        /// DefaultValue source. Unlike the valid-values overload, it never returns null: a default
        /// value with neither a dataset reference nor values is treated like no default at all.
        /// </summary>
        public IUndoableCommand CreateReportParameterPropertyChangeCommand(
            ReportParameter parameter,
            IList<string> newPropertyValue)
        {
            IUndoableCommand result = null;
            if (parameter.HasDefaultValue == false)
            {
                result = new NullToValuesChangeCommand(parameter, newPropertyValue);
            } else if (parameter.DefaultValue.DataSetReference != null)
            {
                result = new DataSetReferenceToValuesChangeCommand(parameter, newPropertyValue);
            }
            else if (parameter.DefaultValue.Values != null)
            {
                result = new ValuesToValuesChangeCommand(parameter, newPropertyValue);
            }
            else
            {
                result = new NullToValuesChangeCommand(parameter, newPropertyValue);
            }
            return result;
        }
                    
        /// <summary>
        /// Removes the named property; returns null when the parameter does not have it or the name
        /// is neither "DefaultValue" nor "ValidValues".
        /// </summary>
        public IUndoableCommand CreateReportParameterPropertyChangeCommand(
            ReportParameter parameter,
            string propertyName)
        {
            IUndoableCommand result = null;
            switch (propertyName)
            {
                case "DefaultValue":
                    if (parameter.HasDefaultValue)
                    {
                        result = new DefaultValueToNullChangeCommand(parameter);
                    }
                    break;
                case "ValidValues":
                    if (parameter.HasValidValues)
                    {
                        result = new ValidValuesToNullChangeCommand(parameter);
                    }
                    break;
            }
            return result;
        }
    }
}
