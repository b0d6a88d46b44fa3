/*
 * Prompts for the parameter values of a stored procedure or function and then fetches the shape of
 * its result. The constructor wraps each DbParameter in a ParameterValuePair and hands the pairs
 * to the control. OKAction checks the entered values, copies them onto the DbParameters and asks
 * SchemaProvider for the schema using the DbCommand. IsReturning reports whether this succeeded,
 * and ObjectToBeReturned yields the fetched schema or the cached table, so it is meant to be read
 * after OKAction.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Data.Common;
 
using TorriRa.UI.Templates;
using TorriRa.Common;
using TorriRa.BusinessLayer.DataAccess.Schema;
using System.Windows;
using System.Windows.Data;
using System.Data;

namespace TorriRa.UI.Controls
{
    public class StoredProcedureParameterPromptControlPresenter :  IModalDialogPresenter
    {

        /// <summary>
        /// False until OKAction succeeds; it is set to false again when validation or the schema
        /// query fails.
        /// </summary>
        bool _allParametersHaveValues;
        List<DbParameter> _parametersList;
        List<ParameterValuePair> _parameterValuePairs;
        StoredProcedureParameterPromptControl _ctrl;

        UI.WizardPanes.QueryBuilder.QueryDataType _type;
        SchemaProvider _schemaProvider;

        /// <summary>
        /// Fallback result, returned when no schema was fetched and every pair can revert to its
        /// cached value.
        /// </summary>
        DataTable _cachedDataTable;
        DataTable _tableSchema;
        DbCommand _dbCommand;

        public StoredProcedureParameterPromptControlPresenter(List<DbParameter> parametersList, DataTable cachedDataTable, DbCommand dbCommand, WizardPanes.QueryBuilder.QueryDataType type, SchemaProvider schemaProvider)
        {
            _cachedDataTable = cachedDataTable;
            _schemaProvider = schemaProvider;
            _dbCommand = dbCommand;
            _type = type;
            _parametersList = parametersList;
            _parameterValuePairs = new List<ParameterValuePair>(_parametersList.Count);
            foreach (DbParameter parm in _parametersList)
            {
                _parameterValuePairs.Add(new ParameterValuePair(parm));
            }

            _ctrl = new StoredProcedureParameterPromptControl(_parameterValuePairs);
        }

        public BindingBase GetDialogTitleBinding()
        {
            Binding binding = new Binding();
            // StoredProcedures gets its own title; every other query type gets the functions
            // title.
            if (_type == UI.WizardPanes.QueryBuilder.QueryDataType.StoredProcedures)
            {
                binding.Source = CommonResources.GetString("UIControl.StoredProcedureParameterPromptControl.StoredProceduresTitle");
            }
            else
            {
                binding.Source = CommonResources.GetString("UIControl.StoredProcedureParameterPromptControl.FunctionsTitle");
            }
            return binding;
        }

        public bool IsReturning
        {
            get
            {
                return _allParametersHaveValues;
            }
        }

        public object ObjectToBeReturned
        {
            get 
            {
                // With no fetched schema and a cache present, each pair is asked to revert; one
                // false result returns the still-null schema, otherwise the cache is returned,
                // including when there are no parameters.
                if (_tableSchema == null && _cachedDataTable != null)
                {
                    foreach (ParameterValuePair paramPair in _parameterValuePairs)
                    {
                        if (paramPair.RevertToCacheValue() == false)
                        {
                            return _tableSchema;
                        }
                    }

                    return _cachedDataTable;
                }
                return _tableSchema;
            } 
        }

        public bool OKAction()
        {
            bool emptyInput = false;
            bool validationError = false;
            // The scan stops at the first problem and checks emptiness before HasError for each
            // pair, so a type error in the first pair is reported even if a later pair is empty.
            foreach (ParameterValuePair pair in _parameterValuePairs)
            {
                // Both null and a value whose text is empty count as missing input.
                if (pair.ParameterValue == null || string.IsNullOrEmpty(pair.ParameterValue.ToString()))
                {
                    emptyInput = true;
                    break;
                }
                else if (pair.HasError)
                {
                    validationError = true;
                    break;
                }
            }

            if (emptyInput)
            {
                MessageBoxTools.ShowOKMessage(CommonResources.GetString("UIControl.StoredProcedureParameterPromptControlPreseneter.EmptyParameterValueErrorMessage"), MessageBoxTools.MessageBoxType.Error);
            }
            else if (validationError)
            {
                MessageBoxTools.ShowOKMessage(CommonResources.GetString("UIControl.StoredProcedureParameterPromptControlPreseneter.ParameterValueTypeErrorMessage"), MessageBoxTools.MessageBoxType.Error);
            }
            else
            {
                // Values are copied onto the DbParameter objects only when every pair is valid,
                // and before the schema query runs.
                foreach (ParameterValuePair pair in _parameterValuePairs)
                {
                    pair.Parameter.Value = pair.ParameterValue;
                }
            }

            _allParametersHaveValues = !emptyInput && !validationError;

            if (_allParametersHaveValues)
            {
                try
                {
                    // TableFunctions uses the table-valued function schema call; every other type
                    // uses the stored procedure call.
                    if (_type == WizardPanes.QueryBuilder.QueryDataType.TableFunctions)
                    {
                        _tableSchema = _schemaProvider.GetTableValuedFunctionSchema(_dbCommand);
                    }
                    else
                    {
                        _tableSchema = _schemaProvider.GetStoredProcedureSchema(_dbCommand);
                    }
                }
                catch (Exception ex)
                {
                    // The exception text is shown to the user, and the dialog is not allowed to
                    // return, while _tableSchema keeps its earlier value.
                    MessageBoxTools.ShowOKMessage(ex.Message, MessageBoxTools.MessageBoxType.Error);
                    _allParametersHaveValues = false;
                }
            }

            return _allParametersHaveValues;
        }

        public void TryFocus()
        {
            return ;
        }

        public FrameworkElement View
        {
            get
            {
                return _ctrl;
            }
        }
    }
}
