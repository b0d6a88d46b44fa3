/*
 * Builds and checks the prompt state of report parameters for the viewer. LoadReportParameters
 * rebuilds the visible and hidden parameter collections from the report definition, fills each
 * parameter's valid values and defaults from data sets or static expressions, and marks parameters
 * that depend on other parameters as cascading instead of loading them. Selections from the
 * previous visible collection are carried over to the rebuilt parameters. CheckForEmptyParameters
 * then decides whether any prompt still lacks a usable value. ResolveParameterChosenValue copies
 * the UI selections into each report parameter's ChosenValue list, coercing them to the declared
 * data type.
 */
using System;
using System.Collections.Generic;
using TorriRa.RDL;
using System.Collections.ObjectModel;
using System.Data.SqlClient;
using System.Data;

using TorriRa.RDL.DataAccess;
using TorriRa.BusinessLayer.Report;
using TorriRa.Common;
using DataSet = TorriRa.RDL.DataSet;
using DataRow = System.Data.DataRow;

namespace TorriRa.UI.Viewer
{
    internal static class ReportProcessor
    {
        /// <summary>
        /// Null passes through as null rather than becoming an empty string, so callers can tell a
        /// missing value from a blank one; the AllowBlank check and the label fallback in
        /// LoadReportParameters rely on that.
        /// </summary>
        internal static string ObjectToString(object value)
        {
            if (value == null)
                return null;
            else
                return value.ToString();
        }

        /// <summary>
        /// The branches form one else-if chain, so only the first matching rule decides the result.
        /// A multi-select parameter is judged only by its selection count, so HasError is never
        /// consulted for it.
        /// </summary>
        internal static bool CheckForEmptyParameter(VisibleParameter parameter)
        {
            bool emptyResult = false;
            if (parameter.MultiSelect)
            {
                if (parameter.SelectedValues.Count < 1)
                    emptyResult = true;
            }
            else
                if (!parameter.Nullable && parameter.SelectedValue == null)
                emptyResult = true;
            else
                if (parameter.Nullable && parameter.Values.Count > 0 && parameter.SelectedValue == null)
                {
                    emptyResult = true;
                    foreach (ParameterValue value in parameter.Values)
                        if (value.Value == null)
                            emptyResult = false;
                }
                else
                    if (parameter.Values.Count > 0 && parameter.SelectedValue.ToString() == String.Empty)
                    emptyResult = true;
                else
                        if (!parameter.AllowBlank && ObjectToString(parameter.SelectedValue) == String.Empty)
                    emptyResult = true;
                    else
                            if (parameter.HasError)
                        emptyResult = true;

            return emptyResult;
        }

        /// <summary>
        /// Carries a selection from the previous version of the same parameter (matched by
        /// LocateTmpVisibleParameter) into the freshly built one, overwriting any default that
        /// LoadReportParameters has just applied. When nothing is found, or the old parameter had
        /// neither multi-selections nor a single value, the new parameter keeps its defaults.
        /// </summary>
        internal static void MigrateSelectedValuesFromTmpCollection(VisibleParameter param, ObservableCollection<VisibleParameter> paramCollection)
        {
            VisibleParameter foundTmpParam = LocateTmpVisibleParameter(param, paramCollection);

            if (foundTmpParam != null)
            {
                // migrate selected values from foundVisibleParameter
                if (param.MultiSelect && foundTmpParam.SelectedValues.Count > 0)
                {
                    // Only earlier selections that are still among the new valid values survive; a
                    // selection list of [1, 5] against valid values [1, 2] becomes [1].
                    param.SelectedValues.Clear();
                    foreach (object selVal in foundTmpParam.SelectedValues)
                        if (param.FindParameterValueByValue(selVal) != null)
                            param.SelectedValues.Add(selVal);
                    return;
                }

                if (foundTmpParam.SelectedValue != null)
                {
                    object selVal = foundTmpParam.SelectedValue;
                    // With no valid-value list the parameter is free entry, so any earlier value
                    // is accepted as is.
                    if (param.Values.Count < 1)
                    {
                        param.SelectedValue = selVal;
                        return;
                    }

                    if (param.FindParameterValueByValue(selVal) != null)
                    {
                        param.SelectedValue = selVal;
                        return;
                    }
                    else
                    {
                        // An earlier value that is no longer a valid choice is cleared instead of
                        // being kept.
                        param.SelectedValue = null;
                        return;
                    }
                }
            }
        }

        private static VisibleParameter LocateTmpVisibleParameter(VisibleParameter param, ObservableCollection<VisibleParameter> paramCollection)
        {
            // Matches on == between the Parameter properties and returns the first hit, or null
            // when no entry matches.
            foreach(VisibleParameter foundParam in paramCollection)
                if(param.Parameter == foundParam.Parameter)
                    return foundParam;
            return null;
        }

        /// <summary>
        /// Returns true when the data set's results depend on a report parameter. Any query
        /// parameter whose expression mentions "Parameters!" is enough. Otherwise the result is
        /// true only when some calculated field (no DataField) mentions "Parameters!" and one of
        /// the two named fields is itself calculated and refers to a parameter or another field.
        /// The two field names are treated alike, so their order does not matter.
        /// </summary>
        internal static bool ContainsParameterReference(DataSet dataset, string field1, string field2)
        {
            bool foundParameter = false;

            foreach (QueryParameter queryParameter in dataset.Query.QueryParameters)
                if (queryParameter.Value.Source.Contains("Parameters!"))
                    return true;

            foreach (Field tmpF in dataset.Fields)
                if (string.IsNullOrEmpty(tmpF.DataField) && tmpF.Value.Source.Contains("Parameters!"))
                    foundParameter = true;

            if (!string.IsNullOrEmpty(field1))
            {
                Field field = dataset.Fields[field1];
                if (foundParameter && field != null && string.IsNullOrEmpty(field.DataField))
                    if (field.Value.Source.Contains("Parameters!") || field.Value.Source.Contains("Fields!"))
                        return true;
            }
            if (!string.IsNullOrEmpty(field2))
            {
                Field field = dataset.Fields[field2];
                if (foundParameter && field != null && string.IsNullOrEmpty(field.DataField))
                    if (field.Value.Source.Contains("Parameters!") || field.Value.Source.Contains("Fields!"))
                        return true;
            }
            return false;
        }

        /// <summary>
        /// Evaluates valueField for each row of the first table and returns the distinct non-null
        /// results in row order, or null when the data set yields no data. Rows giving 1, 1, null,
        /// 2 produce [1, 2]; duplicates are detected by List.Contains.
        /// </summary>
        internal static List<Object> GetValuesFromDataSet(Report rdlReport, IReportLink reportLink, DataSet dataset, string valueField)
        {
            System.Data.DataSet dsData = dataset.GetData();

            if (dsData == null)
                return null;

            // The row count is only an initial capacity; nulls and duplicates make the list
            // shorter.
            List<Object> results = new List<Object>(dsData.Tables[0].Rows.Count);

            foreach (DataRow row in dsData.Tables[0].Rows)
            {
                // The current row is set on the data set while its fields are evaluated, and reset
                // to null after the loop.
                dataset.DataRow = row;

                Field currentField = dataset.Fields[valueField];
                Expression valueExpr;

                // A data-bound field reads the row column that has the same name as the field and
                // wraps its text in a new Expression; a calculated field uses its own expression
                // instead.
                if (!String.IsNullOrEmpty(currentField.DataField))
                    valueExpr = new Expression(rdlReport, reportLink, row[valueField].ToString());
                else
                    valueExpr = currentField.Value;

                object value = valueExpr.Evaluate();

                if (value != null)
                {
                    object resultObject = value;

                    if (!results.Contains(resultObject))
                       results.Add(resultObject);
                }
            }
            dataset.DataRow = null;

            return results;
        }

        /// <summary>
        /// Builds label/value pairs from the first table of the data set, or returns null when no
        /// data is returned. When labelField is empty the label is the value's text. A pair is
        /// dropped only when both its value and its label match one already collected.
        /// LoadReportParameters passes the value field as labelField when no label field is
        /// configured.
        /// </summary>
        internal static List<ParameterValue> GetValuesFromDataSet(Report rdlReport, IReportLink reportLink, DataSet dataset, string labelField, string valueField)
        {
            System.Data.DataSet dsData = dataset.GetData();

            if (dsData == null)
                return null;

            List<ParameterValue> results = new List<ParameterValue>();

            foreach (DataRow row in dsData.Tables[0].Rows)
            {
                dataset.DataRow = row;

                Field valueF = dataset.Fields[valueField];
                String label = null;
                Expression valueExpr;

                if (!String.IsNullOrEmpty(valueF.DataField))
                    valueExpr = new Expression(rdlReport, reportLink, row[valueField].ToString());
                else
                    valueExpr = valueF.Value;

                object resultValue = valueExpr.Evaluate();

                if (!string.IsNullOrEmpty(labelField))
                {
                    Field labelF = dataset.Fields[labelField];
                    Expression labelExpr;

                    if (!String.IsNullOrEmpty(labelF.DataField))
                        labelExpr = new Expression(rdlReport, reportLink, row[labelField].ToString());
                    else
                        labelExpr = labelF.Value;

                    object labelValue = labelExpr.Evaluate();
                    // A label expression that evaluates to null leaves the label null.
                    if (labelValue != null)
                        label = labelValue.ToString();
                }
                else
                    label = resultValue.ToString();

                ParameterValue parameterValue = new ParameterValue(label, resultValue);
                if (!ContainsParameterValue(results, parameterValue))
                    results.Add(parameterValue);
            }
            dataset.DataRow = null;

            return results;
        }

        /// <summary>
        /// Values are compared with RDLUtil.CompareObjects and labels with string equality, so the
        /// same value under two different labels counts as two entries.
        /// </summary>
        internal static bool ContainsParameterValue(IEnumerable<ParameterValue> parameters, ParameterValue paramValue)
        {
            foreach (ParameterValue value in parameters)
                if (RDLUtil.CompareObjects(value.Value, paramValue.Value) == 0 && value.Label == paramValue.Label)
                    return true;
            return false;
        }

        /// <summary>
        /// Fills ChosenValue for every parameter in list order and wraps any failure in a
        /// DataAccessException with a resource key. Because every failure is rethrown, the method
        /// returns true whenever it returns.
        /// </summary>
        internal static bool ResolveParameterChosenValue(ObservableCollection<VisibleParameter> paramList)
        {
            bool parmsResolved = false;
            try
            {
                foreach (VisibleParameter param in paramList)
                    SetChosenValueList(param);
                parmsResolved = true;
            }
            catch (Exception ex)
            {
                throw new DataAccessException(ex, "Designer.ErrorResolvingQueryParameters");
            }
            return parmsResolved;
        }

        /// <summary>
        /// ChosenValue is cleared first so that repeated calls replace the earlier choice rather
        /// than appending to it.
        /// </summary>
        internal static void SetChosenValueList(VisibleParameter param)
        {
            param.Parameter.ChosenValue.Clear();
            object selVal;

            if (param.Values.Count > 0)
            {
                if (!param.Parameter.MultiValue)
                {
                    // An empty-string selection and a null selection on a nullable parameter are
                    // stored as they are, without type conversion.
                    if ((string)param.SelectedValue == "")
                        param.Parameter.ChosenValue.Add("");
                    else
                        if (param.Parameter.Nullable && param.SelectedValue == null)
                            param.Parameter.ChosenValue.Add(null);
                        else
                        {
                            // The selection is looked up in the valid values, and the stored value
                            // of the match is what gets converted to the parameter's data type.
                            selVal = param.FindParameterValueByValue(param.SelectedValue).Value;
                            VisibleParameter.EnforceParameterValueDataType(ref selVal, param.Parameter.DataType);
                            param.Parameter.ChosenValue.Add(selVal);
                        }
                }
                else
                    foreach (object value in param.SelectedValues)
                    {
                        selVal = param.FindParameterValueByValue(value).Value;
                        VisibleParameter.EnforceParameterValueDataType(ref selVal, param.Parameter.DataType);
                        param.Parameter.ChosenValue.Add(selVal);
                    }
            }
            else
            {
                // A free-entry parameter with no valid values passes its selected value straight
                // to the type conversion.
                selVal = param.SelectedValue;
                VisibleParameter.EnforceParameterValueDataType(ref selVal, param.Parameter.DataType);
                param.Parameter.ChosenValue.Add(selVal);
            }
        }

        internal static object GetValueFromVisibleDefaultValue(VisibleParameter vp, object defaultValue)
        {
            if (vp.Values.Count > 0)
            {
                ParameterValue foundParamValue = vp.FindParameterValueByValue(defaultValue);
                // FindParameterValueByValue may find nothing when defaultValue is not among the
                // valid values; null is returned in that case.
                if (foundParamValue == null)
                    return null;
                return foundParamValue.Value;
            }
            // With no valid-value list, the default is returned unchanged.
            return defaultValue;
        }

        /// <summary>
        /// The existing visible parameters are copied aside before both collections are cleared, so
        /// their selections can be migrated into the rebuilt parameters. A parameter with a prompt
        /// that is not hidden goes to visibleParameters; every other parameter goes to
        /// nonVisibleParameters. A referenced data set that does not exist raises an exception
        /// naming the data set and the parameter.
        /// </summary>
        internal static void LoadReportParameters(Report rdlReport, ref VisibleParameters visibleParameters, ref ObservableCollection<VisibleParameter> nonVisibleParameters)
        {
            ObservableCollection<VisibleParameter> collectionOfTmpParams = new ObservableCollection<VisibleParameter>();

            foreach (VisibleParameter param in visibleParameters)
                collectionOfTmpParams.Add(param);
            visibleParameters.Clear();
            nonVisibleParameters.Clear();

            foreach (ReportParameter param in rdlReport.ReportParameters)
            {
                VisibleParameter vp = new VisibleParameter(param);

                // Cascading parameters are skipped here; their values cannot be computed until the
                // parameters they depend on have been chosen.
                if (vp.Parameter.HasValidValues && !vp.isCascading)
                {
                    if (vp.Parameter.ValidValues.DataSetReference != null)
                    {
                        DataSet dataSet = rdlReport.DataSets[vp.Parameter.ValidValues.DataSetReference.DataSetName];
                        if (dataSet != null)
                        {
                            if (!ContainsParameterReference(dataSet,
                                            vp.Parameter.ValidValues.DataSetReference.ValueField,
                                            vp.Parameter.ValidValues.DataSetReference.LabelField))
                            {
                                // Without a label field the value field is used for both label and
                                // value, so each label is the text of its value.
                                if (String.IsNullOrEmpty(vp.Parameter.ValidValues.DataSetReference.LabelField))
                                    vp.Values = GetValuesFromDataSet(rdlReport,
                                                        vp.Parameter.ValidValues, dataSet,
                                                        vp.Parameter.ValidValues.DataSetReference.ValueField,
                                                        vp.Parameter.ValidValues.DataSetReference.ValueField);
                                else
                                    vp.Values = GetValuesFromDataSet(rdlReport,
                                                        vp.Parameter.ValidValues, dataSet,
                                                        vp.Parameter.ValidValues.DataSetReference.LabelField,
                                                        vp.Parameter.ValidValues.DataSetReference.ValueField);
                            }
                            else
                            {
                                // A valid-value data set that depends on parameters is not
                                // queried; the parameter is marked cascading and its list left
                                // empty.
                                vp.isCascading = true;
                                vp.Values.Clear();
                            }
                        }
                        else
                            throw new Exception(string.Format(CommonResources.GetString("ReportViewerHost.DatasetDoesNotExist"), vp.Parameter.ValidValues.DataSetReference.DataSetName, vp.DisplayName));
                    }
                    else
                        if (vp.Parameter.ValidValues.ParameterValues != null)
                        {
                            foreach (TorriRa.RDL.ParameterValue item in vp.Parameter.ValidValues.ParameterValues)
                            {
                                // Static valid values are evaluated only when their value
                                // expression does not mention a parameter; an empty source is
                                // evaluated too.
                                if (string.IsNullOrEmpty(item.Value.Source) ||
                                    !item.Value.Source.Contains("Parameters!"))
                                {
                                    IList<Object> resultValues = RDLUtil.EvaluateExpression(item.Value);
                                    IList<Object> resultLabels = RDLUtil.EvaluateExpression(item.Label);

                                    // A null evaluation result becomes a one-element list holding
                                    // null, so a single null value or label still produces one
                                    // entry.
                                    if (resultValues == null)
                                    {
                                        resultValues = new List<object>(1);
                                        resultValues.Add(null);
                                    }

                                    if (resultLabels == null)
                                    {
                                        resultLabels = new List<object>(1);
                                        resultLabels.Add(null);
                                    }

                                    bool useValueForLabels = (string.IsNullOrEmpty(item.Label.Source) || resultLabels == null);

                                    // When both lists come from expressions they must have the
                                    // same length, since values and labels are paired by index.
                                    // When the label source is empty each value's own text is used
                                    // as its label.
                                    if (resultValues != null && !useValueForLabels && resultValues.Count != resultLabels.Count)
                                        throw new Exception(String.Format(TorriRa.Common.CommonResources.GetString("Designer.Error.ReportParameterValueLabelMismatch"), vp.Parameter.DisplayName));

                                    if (resultValues != null)
                                    {
                                        for (int i = 0; i < resultValues.Count; i++)
                                        {
                                            // Values and labels are stored as strings, not in
                                            // their evaluated types.
                                            string valueStr = ObjectToString(resultValues[i]);
                                            string labelStr = ObjectToString(useValueForLabels ? (Object)valueStr : resultLabels[i]);

                                            // A null label is shown as Constants.NullValueString.
                                            if (labelStr == null)
                                                labelStr = Constants.NullValueString;

                                            ParameterValue paramValue = new ParameterValue(labelStr, valueStr);

                                            if (!ContainsParameterValue(vp.Values, paramValue))
                                                vp.Values.Add(paramValue);

                                            // A successfully added value clears any earlier error
                                            // on the parameter.
                                            if (vp.HasError)
                                            {
                                                vp.HasError = false;
                                                vp.ErrorString = string.Empty;
                                            }
                                        }
                                    }
                                    else
                                        throw new Exception(String.Format(TorriRa.Common.CommonResources.GetString("Designer.Error.ReportParameterValueLabelMismatch"),
                                                                vp.Parameter.DisplayName));
                                }
                                else
                                {
                                    // Clearing here drops values added by earlier items in the
                                    // list; items after this one still append their values.
                                    vp.isCascading = true;
                                    vp.Values.Clear();
                                }
                            }
                        }
                }

                // Defaults are computed only for non-cascading parameters, and this includes
                // parameters that became cascading in the valid-values step above.
                if (vp.Parameter.HasDefaultValue && !vp.isCascading)
                {
                    if (vp.Parameter.DefaultValue.DataSetReference != null)
                    {
                        DataSet dataSet = rdlReport.DataSets[vp.Parameter.DefaultValue.DataSetReference.DataSetName];
                        if (dataSet != null)
                        {
                            // The label and value field names are passed in the opposite order
                            // from the valid-values call, which ContainsParameterReference treats
                            // the same way.
                            if (!ContainsParameterReference(dataSet,
                                                vp.Parameter.DefaultValue.DataSetReference.LabelField,
                                                vp.Parameter.DefaultValue.DataSetReference.ValueField))
                            {
                                if (String.IsNullOrEmpty(vp.Parameter.DefaultValue.DataSetReference.LabelField))
                                    vp.defaultValues = GetValuesFromDataSet(rdlReport,
                                                        vp.Parameter.DefaultValue, dataSet,
                                                        vp.Parameter.DefaultValue.DataSetReference.ValueField);
                                else
                                {
                                    List<Object> lstLabelValues = GetValuesFromDataSet(rdlReport,
                                                            vp.Parameter.DefaultValue, dataSet,
                                                            vp.Parameter.DefaultValue.DataSetReference.LabelField);
                                    // Label-field values are mapped to the matching entry in
                                    // vp.Values. GetValueFromVisibleDefaultValue returns null for
                                    // a label that matches no valid value.
                                    foreach (Object labelValue in lstLabelValues)
                                    {
                                        Object objVal = GetValueFromVisibleDefaultValue(vp, labelValue);
                                        vp.defaultValues.Add(objVal);
                                    }
                                }

                                // A multi-value parameter selects every default and has no single
                                // selection.
                                if (param.MultiValue)
                                {
                                    foreach (Object valIt in vp.defaultValues)
                                        vp.SelectedValues.Add(valIt);
                                    vp.SelectedValue = null;
                                }
                                else
                                {
                                    // If the data set returns no rows, defaultValues stays empty
                                    // and no value is selected.
                                    vp.SelectedValue = vp.defaultValues.Count > 0 ? vp.defaultValues[0] : null;
                                    vp.SelectedValues.Clear();
                                }
                            }
                            else
                            {
                                vp.isCascading = true;
                                vp.defaultValues.Clear();
                            }
                        }
                        else
                            throw new Exception(string.Format(CommonResources.GetString("ReportViewerHost.DatasetDoesNotExist"), vp.Parameter.DefaultValue.DataSetReference.DataSetName, vp.DisplayName));
                    }
                    else
                    {
                        // Each default expression that does not mention a parameter is evaluated;
                        // every result is turned into text and mapped onto the matching valid
                        // value.
                        foreach (Expression expr in vp.Parameter.DefaultValue.Values)
                        {
                            if (!expr.ToString().Contains("Parameters!"))
                            {
                                IList<Object> resultValues = RDLUtil.EvaluateExpression(expr);
                                if (resultValues != null)
                                    foreach (Object resVal in resultValues)
                                        vp.defaultValues.Add(GetValueFromVisibleDefaultValue(vp, ObjectToString(resVal)));
                                else
                                    vp.defaultValues.Add(GetValueFromVisibleDefaultValue(vp, null));

                                // Multi-value selections receive the text of each result rather
                                // than the mapped value.
                                if (param.MultiValue)
                                {
                                    if (resultValues != null)
                                        foreach (Object strVal in resultValues)
                                            vp.SelectedValues.Add(ObjectToString(strVal));
                                }
                                else
                                    vp.SelectedValue = vp.defaultValues[0];
                            }
                            else
                            {
                                // A default that depends on a parameter marks the parameter
                                // cascading and discards the defaults gathered so far.
                                vp.isCascading = true;
                                vp.defaultValues.Clear();
                            }
                        }
                    }
                    // A nullable parameter that ends up with no default gets
                    // Constants.NullValueString as its only default value.
                    if (vp.Nullable && vp.defaultValues.Count == 0)
                        vp.defaultValues.Add(Constants.NullValueString);
                }

                if (!string.IsNullOrEmpty(vp.Parameter.Prompt) && !vp.Parameter.Hidden)
                {
                    // Only visible parameters take over earlier selections; hidden ones keep their
                    // computed defaults.
                    MigrateSelectedValuesFromTmpCollection(vp, collectionOfTmpParams);
                    visibleParameters.Add(vp);
                }
                else
                    nonVisibleParameters.Add(vp);
            }
        }

        /// <summary>
        /// Every parameter is checked, without stopping at the first empty one, and the result is
        /// true if at least one of them is empty.
        /// </summary>
        internal static bool CheckForEmptyParameters(VisibleParameters visibleParameters)
        {
            bool exitResult = false;
            foreach (VisibleParameter param in visibleParameters)
                if (CheckForEmptyParameter(param))
                    exitResult = true;
            return exitResult;
        }
    }
}
