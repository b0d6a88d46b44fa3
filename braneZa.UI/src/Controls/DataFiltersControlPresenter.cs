/*
 * Backs a modal dialog for editing the filters of a data set or data region. Each edit the view
 * raises becomes an undoable command on a private WizardCommandManager that starts at a milestone.
 * OKAction folds that stack into one command and records it on the main command manager without
 * running it again; UndoAll rolls back to the milestone. A per-filter cache of candidate values
 * (PotentialValues) is filled from the filter's current values and from field sample data, and is
 * kept in step as values change. Filter values can be bound to report parameters, and the
 * presenter creates, retypes and deletes only the parameters it made itself.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Markup;
using TorriRa.BusinessLayer;
using TorriRa.BusinessLayer.Report;
using TorriRa.Common;
using TorriRa.RDL;
using TorriRa.Sdk.Commands;
using TorriRa.UI.Templates;
using TorriRa.UI.ValueConverters;
using TorriRa.UI.WizardPanes;
using Expression = TorriRa.RDL.Expression;

namespace TorriRa.UI.Controls
{
    ///<summary>
    ///presenter for DataFilter design view
    ///</summary>
    internal sealed class DataFiltersControlPresenter : IModalDialogPresenter, IDisposable
    {
        /// <summary>
        /// Takes the fields from the data set named by the region's DataSetName. If the report has
        /// no such data set, GetDataRegionFields returns null and the chained constructor throws
        /// ArgumentNullException for "fields".
        /// </summary>
        public DataFiltersControlPresenter(DataRegion dataRegion, ICommandManager cmdMgr)
            : this(GetDataRegionFields(dataRegion), dataRegion.Filters, cmdMgr)
        {
            // The title format resource takes one argument, the region's display name, and the
            // public constructors are the only places that set this field.
            _dialogTitle = string.Format(CommonResources.GetString(
                                             "Designer.DataFilters.DialogTitleFmt"), dataRegion.DisplayName);
        }

        /// <summary>
        /// Uses the data set's own fields and filters directly, with the same title format as the
        /// data-region constructor.
        /// </summary>
        public DataFiltersControlPresenter(DataSet dataSet, ICommandManager cmdMgr)
            : this(dataSet.Fields, dataSet.Filters, cmdMgr)
        {
            _dialogTitle = string.Format(CommonResources.GetString(
                                             "Designer.DataFilters.DialogTitleFmt"), dataSet.DisplayName);
        }

        /// <summary>
        /// Shared setup: checks arguments, binds the view's lists straight to the live Fields and
        /// Filters collections, and wires every view callback to a handler here.
        /// </summary>
        DataFiltersControlPresenter(Fields fields, Filters filters, ICommandManager cmdMgr)
        {
            if (fields == null)
                throw new ArgumentNullException("fields");
            if (filters == null)
                throw new ArgumentNullException("filters");
            if (cmdMgr == null)
                throw new ArgumentNullException("cmdMgr");

            _fields = fields;
            _filters = filters;


            _mainCmdMgr = cmdMgr;
            // Edits made in the dialog go to this local manager rather than the main one, so they
            // can be rolled back or collapsed into one command when the dialog closes.
            _cmdMgr = new WizardCommandManager();
            // UndoAll undoes back to this milestone, so it must be set before any command runs.
            _cmdMgr.AddMilestone();

            _PotentialFilterValues = new Dictionary<Filter, PotentialValues>();
            // The view gets seven delegates: operator change, deletion, value change, value
            // loading, move, and getting and setting whether a value prompts.
            _view = new DataFiltersControl(
                new FilterOperatorChangeHandler(HandleFilterOperatorChange),
                new FilterChangeHandler(HandleFilterDeletion),
                new FilterValueChangeHandler(HandleFilterValueChange),
                new FilterLoadValuesHandler(HandleFilterLoadValues),
                new FilterMoveHandler(HandleFilterMove),
                new GetIsFilterValueReportParameterHandler(HandleGetFilterIsPrompt),
                new TrySetIsFilterValueReportParameterHandler(HandleSetFilterIsPrompt));

            _view._fieldsList.ItemsSource = _fields;
            _view._filtersList.ItemsSource = _filters;
            _view.RequestingFieldFilter += _view_RequestingFieldFilter;
            _view.FilterExpressionChange += _view_FilterExpressionChange;
        }

        /// <summary>
        /// Holds the formatted title handed out by GetDialogTitleBinding; it stays empty only if
        /// neither public constructor set it.
        /// </summary>
        private readonly string _dialogTitle = string.Empty;

        /// <summary>
        /// Report parameters this presenter created while the dialog was open. Only these get their
        /// DataType, Prompt, MultiValue and ValidValues adjusted, and only these are deleted when a
        /// value stops prompting or gets a different parameter.
        /// </summary>
        private readonly List<ReportParameter> _parametersCreated
            = new List<ReportParameter>();

        /// <summary>
        /// Adds a filter for the field the user picked: the field's default expression, the Equal
        /// operator and one empty value, all as one undoable command.
        /// </summary>
        private void _view_RequestingFieldFilter(
            object sender, RequestingFieldFilterEventArgs args)
        {
            string filterExpression = RDLUtil.GetDefaultFieldExpression(args.FieldToFilter, null);
            _cmdMgr.DoCommand(new AddFilterCommand(_filters, filterExpression,
                                                   FilterOperator.Equal,
                                                   string.Empty));
        }

        /// <summary>
        /// Reacts to a filter's expression being switched to another field. Nothing happens unless
        /// the filter already has a cache entry, that is, unless its values were loaded at least
        /// once.
        /// </summary>
        private void _view_FilterExpressionChange(object sender, FilterExpressionChangeEventArgs args)
        {
            PotentialValues pvalues;
            if (_PotentialFilterValues.TryGetValue(args.Filter, out pvalues))
            {
                // Replaces the expression's source first, because the prompt rebinding and the
                // sample reload below both read the new field from it.
                _cmdMgr.DoCommand(new UpdateExpressionCommand(args.Filter.FilterExpression,
                                                              args.NewFilterExpression));

                // Paired with the reselect call at the end of the method; together they bracket
                // every change made to the cached values that the value control shows.
                _view.GetFilterValueCtrl(args.Filter).WpfBugWorkaroundUnselectEverything();

                // The index used here is that of the filter's first value, used as an index into
                // the filter's own values. HandleGetFilterIsPrompt
                // returns false when it is out of range.
                int indexof = 0;

                // If the first value is bound to a parameter, the same parameter is applied again
                // so it picks up the new field's type, prompt and valid values. Otherwise every
                // value is set to an empty string.
                if (HandleGetFilterIsPrompt(args.Filter, indexof))
                {
                    FunctionReportParameter expr;
                    if (TryGetFunctionReportParameterFromExpr(args.Filter.FilterValues[indexof], out expr))
                        HandleSetFilterIsPrompt(args.Filter, indexof, true, expr.Parameter);
                }
                else
                {
                    //reset FilterValues to empty
                    foreach (Expression oldValue in args.Filter.FilterValues)
                        _cmdMgr.DoCommand(new UpdateExpressionCommand(oldValue,
                                                                      String.Empty));
                }

                // Clear calls the overridden ClearItems, which also resets IsSampleDataLoaded, so
                // the reload below fetches sample data for the new field instead of keeping the
                // old field's values.
                pvalues.Clear();

                {
                    IEnumerable reloadedValues;
                    // The reload fills the same PotentialValues object that pvalues refers to,
                    // because the dictionary entry already exists. That is why pvalues can be
                    // indexed right after this call.
                    HandleFilterLoadValues(args.Filter, true, out reloadedValues);
                }


                string[] newValues;

                switch (args.Filter.Operator)
                {
                    // Between gets the first and last cached values as its bounds. After the
                    // reload the first entries are the filter's current values, and for a plain
                    // field the empty string and "=Nothing" follow.
                    case FilterOperator.Between:
                        newValues = new[]
                                        {
                                            pvalues[0].ToString(),
                                            pvalues[pvalues.Count-1].ToString()
                                        };
                        break;

                    case FilterOperator.Equal:
                    case FilterOperator.NotEqual:
                    case FilterOperator.GreaterThanOrEqual:
                    case FilterOperator.GreaterThan:
                    case FilterOperator.LessThanOrEqual:
                    case FilterOperator.LessThan:
                        newValues = new[]
                                        {
                                            pvalues[0].ToString()
                                        };
                        break;

                    // TopN, BottomN, the percent operators and In get no new default values here,
                    // so their existing values stay as they are.
                    default:
                        newValues = null;
                        break;
                }

                // When the first value prompts, the default values are skipped so the parameter
                // binding made above stays in place.
                if (newValues != null && !HandleGetFilterIsPrompt(args.Filter, indexof))
                {
                    IUndoableCommand cmd =
                        new SetFilterOperatorAndValues(
                            args.Filter,
                            args.Filter.Operator,
                            newValues);
                    _cmdMgr.DoCommand(cmd);

                }

                _view.GetFilterValueCtrl(args.Filter).WpfBugWorkaroundReselectEverything();
            }
        }

        /// <summary>
        /// Returns the cached candidate list for a filter and builds or extends it when there is no
        /// entry, the entry is empty, or sample data is asked for. Sample data is fetched at most
        /// once per list until the list is cleared. The wait cursor is restored in the finally
        /// block even if loading throws.
        /// </summary>
        private void HandleFilterLoadValues(Filter filter, bool includeSampleData, out IEnumerable values)
        {
            Cursor beforeCursor = _view.Cursor;
            _view.Cursor = Cursors.Wait;
            try
            {
                PotentialValues existingValues;
                if (!_PotentialFilterValues.TryGetValue(filter, out existingValues)
                    || (existingValues.Count == 0)
                    || includeSampleData)
                {
                    if (existingValues == null)
                        existingValues = new PotentialValues();

                    foreach (Expression expr in filter.FilterValues)
                    {
                        object storedValue;
                        FunctionReportParameter ignored;
                        // A value bound to a parameter is cached as the Expression object itself,
                        // and any other value as its source text. GetCurrentFilterValues can match
                        // either form, by reference or by text.
                        if (TryGetFunctionReportParameterFromExpr(expr, out ignored))
                        {
                            storedValue = expr;
                        }
                        else
                        {
                            storedValue = expr.Source;
                        }

                        // The Contains check keeps duplicate values out of the list, so a filter
                        // with two equal values adds one entry.
                        if (!existingValues.Contains(storedValue))
                            existingValues.Add(storedValue);
                    }

                    if (includeSampleData && (existingValues.IsSampleDataLoaded == false))
                    {
                        GetSampleDataForFilterHelper(filter, existingValues);
                        existingValues.IsSampleDataLoaded = true;
                    }

                    // Writing the entry back stores a newly created list; for an existing list it
                    // is the same object.
                    _PotentialFilterValues[filter] = existingValues;
                }
                values = existingValues;
            }
            finally
            {
                _view.Cursor = beforeCursor;
            }
        }

        //works in conjunction with HandleFilterOperatorChange
        internal static string GetFilterValuesString(Filter filter)
        {
            if ((filter.Operator == FilterOperator.BottomN) ||
                (filter.Operator == FilterOperator.TopN))
            {
                decimal parsed;
                // First tries the value's text as a decimal in the current culture. If that fails,
                // a single-argument system function whose argument is a numeric constant is used
                // instead, rounded to a whole number. For example, a constant of 7 gives "7".
                bool canConvert = decimal.TryParse(filter.FilterValues[0].ToString(),
                                                   out parsed);

                if (canConvert)
                    return parsed.ToString();


                FunctionSystem internalExpression = filter.FilterValues[0].InternalExpression as FunctionSystem;
                if (internalExpression != null && internalExpression.Args.Length == 1)
                {
                    Constant constant = internalExpression.Args[0] as Constant;
                    if (constant != null)
                    {
                        switch (constant.TypeCode())
                        {
                            case TypeCode.Byte:
                            case TypeCode.SByte:
                            case TypeCode.Int16:
                            case TypeCode.UInt16:
                            case TypeCode.Int32:
                            case TypeCode.UInt32:
                            case TypeCode.Int64:
                            case TypeCode.UInt64:
                            case TypeCode.Double:
                            case TypeCode.Decimal:

                                // Math.Round with no mode rounds halves to the even neighbour, so
                                // 2.5 gives "2" and 3.5 gives "4".
                                decimal value = Math.Round(constant.EvaluateDecimal(), 0);
                                return value.ToString();
                        }
                    }
                }

                // Falls back to the same default text that HandleFilterOperatorChange puts inside
                // "=CInt(...)".
                return CommonResources.GetString("Designer.DataFilter.DefaultValue.TopBottomN");
            }

            if (filter.Operator == FilterOperator.BottomPercent ||
                filter.Operator == FilterOperator.TopPercent)
            {
                decimal parsed;
                bool canConvert = decimal.TryParse(filter.FilterValues[0].ToString(),
                                                   out parsed);

                if (canConvert)
                    return parsed.ToString();


                FunctionSystem internalExpression = filter.FilterValues[0].InternalExpression as FunctionSystem;
                if (internalExpression != null && internalExpression.Args.Length == 1)
                {
                    Constant constant = internalExpression.Args[0] as Constant;
                    if (constant != null)
                    {
                        switch (constant.TypeCode())
                        {
                            case TypeCode.Byte:
                            case TypeCode.SByte:
                            case TypeCode.Int16:
                            case TypeCode.UInt16:
                            case TypeCode.Int32:
                            case TypeCode.UInt32:
                            case TypeCode.Int64:
                            case TypeCode.UInt64:
                            case TypeCode.Double:
                            case TypeCode.Decimal:

                                // Percent values are not rounded: a constant of 12.5 shows as
                                // "12.5".
                                return constant.EvaluateDecimal().ToString();
                        }
                    }
                }

                return CommonResources.GetString("Designer.DataFilter.DefaultValue.TopBottomPercent");
            }

            if (filter.Operator == FilterOperator.In)
            {
                // A lone value bound to a parameter shows as empty, because the parameter supplies
                // the actual values.
                if ((filter.FilterValues.Count == 1) &&
                    (TryGetFunctionReportParameterFromExpr(filter.FilterValues[0],
                                                           out _)))
                {
                    return string.Empty;
                }

                string[] stringValues = new string[filter.FilterValues.Count];
                int i = 0;
                foreach (Expression valueExpr in filter.FilterValues)
                {
                    // A named internal expression is shown by its name. Any other value is
                    // converted to text by RdlExpressionConverter using the current UI culture.
                    IInternalNamedExpression internalExpr = valueExpr.InternalExpression as IInternalNamedExpression;
                    string valueAsString;
                    if (internalExpr == null)
                    {
                        object result =
                            RdlExpressionConverter.Instance.Convert(valueExpr.ToString(), typeof (string), null,
                                                                    CultureInfo.CurrentUICulture);
                        valueAsString = result.ToString();
                    }
                    else
                    {
                        valueAsString = internalExpr == null ? valueExpr.ToString() : internalExpr.Name;
                    }
                    stringValues[i++] = valueAsString;
                }

                // The parts are joined with the localized delimiter, so values "A" and "B" give
                // "A", the delimiter, then "B".
                return string.Join(CommonResources.GetString("Designer.DataFilters.MultiValueDelimiter"), stringValues);
            }

            throw new InvalidOperationException();
        }

        #region internal implementation        
        /// <summary>
        /// An observable list, so controls bound to it update as entries are added, inserted or
        /// removed.
        /// </summary>
        private sealed class PotentialValues : ObservableCollection<object>
        {
            private bool _isSampleDataLoaded;
            internal bool IsSampleDataLoaded
            {
                get { return _isSampleDataLoaded; }
                set { _isSampleDataLoaded = value; }
            }

            /// <summary>
            /// Clearing also drops the sample-loaded flag, so the next HandleFilterLoadValues call
            /// with includeSampleData fetches samples again.
            /// </summary>
            protected override void ClearItems()
            {
                base.ClearItems();
                _isSampleDataLoaded = false;
            }
        }

        /// <summary>
        /// Wraps one argument in an RDL conversion call: "CInt" and 5 give "=CInt(5)".
        /// </summary>
        private const string SingleArgRdlExprFmt = "={0}({1})";

        /// <summary>
        /// Adds sample candidates to a filter's cached list. When the filter expression is a plain
        /// field reference, the field's unique sample values are turned into RDL literals. When a
        /// DateTime field is wrapped in a Day, Month, Year or Weekday function, the list is
        /// replaced with a fixed range of integers.
        /// </summary>
        private void GetSampleDataForFilterHelper(
            Filter filter, IList<object> items)
        {
            FunctionField fieldExpr;
            FunctionSystem fieldExprSys;
            DataFieldConverter.GetFieldFromExpression(filter.FilterExpression, out fieldExpr, out fieldExprSys);
            // This branch needs the filter expression itself to be the field reference, not the
            // field wrapped in a function.
            if (fieldExpr != null && (filter.FilterExpression.InternalExpression is FunctionField))
            {
                Field fieldToFilter = fieldExpr.Fld;
                if (fieldToFilter != null)
                {
                    // The empty string and "=Nothing" are added before any samples, so for a plain
                    // field they come right after the filter's current values.
                    if (!items.Contains(string.Empty))
                        items.Add(string.Empty);
                    if (!items.Contains("=Nothing"))
                        items.Add("=Nothing");

                    IEnumerable fieldUniqueSampleValues
                        = fieldToFilter.GetSampleUniqueValues(true);
                    foreach (object uniqueValue in fieldUniqueSampleValues)
                    {
                        bool canAdd = true;
                        object output = uniqueValue;
                        // Each sample is turned into a typed conversion call: a DateTime through
                        // ConvertDateTimeToExpr, an int 42 into "=CInt(42)", a double into
                        // "=CDbl(...)" with invariant formatting. Null, DBNull and array values
                        // are skipped. Types not listed, such as strings, are added unchanged.
                        if (uniqueValue is DateTime)
                        {
                            DateTime dateTime = (DateTime) uniqueValue;
                            output = ConvertDateTimeToExpr(ref dateTime);
                        }
                        else
                        {
                            if (uniqueValue is DBNull || uniqueValue == null)
                            {
                                canAdd = false;
                            }
                            else
                            {
                                if (uniqueValue is int)
                                {
                                    output = string.Format(SingleArgRdlExprFmt, "CInt", uniqueValue);
                                }
                                else
                                {
                                    if (uniqueValue is short)
                                    {
                                        output = string.Format(SingleArgRdlExprFmt, "CShort", uniqueValue);
                                    }
                                    else
                                    {
                                        if (uniqueValue is long)
                                        {
                                            output = string.Format(SingleArgRdlExprFmt, "CLng", uniqueValue);
                                        }
                                        else
                                        {
                                            if (uniqueValue is bool)
                                            {
                                                output = string.Format(SingleArgRdlExprFmt, "CBool", uniqueValue);
                                            }
                                            else
                                            {
                                                if (uniqueValue is float)
                                                {
                                                    // Float and double use the invariant culture, so the
                                                    // separator is always a period, as in "=CSng(1.5)",
                                                    // whatever the user's locale.
                                                    output = string.Format(CultureInfo.InvariantCulture, SingleArgRdlExprFmt, "CSng", uniqueValue);
                                                }
                                                else
                                                {
                                                    if (uniqueValue is double)
                                                    {
                                                        output = string.Format(CultureInfo.InvariantCulture, SingleArgRdlExprFmt, "CDbl",
                                                                               uniqueValue);
                                                    }
                                                    else
                                                    {
                                                        if (uniqueValue is decimal)
                                                        {
                                                            // The custom format drops trailing zeros and uses no
                                                            // exponent. For example, 1.500m becomes
                                                            // "=CDec(1.5)". The decimal separator is always a
                                                            // period.
                                                            output = string.Format(SingleArgRdlExprFmt, "CDec",
                                                                                   ((decimal) uniqueValue).ToString(
                                                                                       "0.###################",
                                                                                       CultureInfo.InvariantCulture));
                                                        }
                                                        else
                                                        {
                                                            if (uniqueValue is char)
                                                            {
                                                                output = string.Format(SingleArgRdlExprFmt, "CChar",
                                                                                       uniqueValue);
                                                            }
                                                            else
                                                            {
                                                                if (uniqueValue is byte)
                                                                {
                                                                    output = string.Format(SingleArgRdlExprFmt, "CByte",
                                                                                           uniqueValue);
                                                                }
                                                                else
                                                                {
                                                                    if (uniqueValue.GetType().IsArray)
                                                                    {
                                                                        canAdd = false;
                                                                    }
                                                                }
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }

                        // Duplicate check on the converted value, so two samples that produce the
                        // same text are stored once.
                        if (canAdd && (!items.Contains(output)))
                        {
                            items.Add(output);
                        }
                    }
                }
            }
            else if (fieldExpr != null && fieldExprSys != null && fieldExpr.TypeCode() == TypeCode.DateTime)
            {
                DateTimeFieldOperation? dtfo = DataFieldConverter.GetDateTimeFieldOperation(fieldExprSys);
                if (dtfo.HasValue)
                {
                    int? minNum = null;
                    int? maxNum = null;

                    switch (dtfo.Value)
                    {
                        // Day yields =CInt(1) through =CInt(31) in ascending order, since
                        // direction is +1 from 1 up to 31.
                        case DateTimeFieldOperation.Day:
                            minNum = 1;
                            maxNum = 31;
                            break;

                        case DateTimeFieldOperation.Month:
                            minNum = 1;
                            maxNum = 12;
                            break;

                        case DateTimeFieldOperation.Year:
                            // Year counts from the current year toward current year minus the
                            // constant. When that constant is positive, direction is -1 and the
                            // list runs newest year first.
                            minNum = DateTime.Now.Year;
                            maxNum = minNum.Value - Constants.DataFilterYearNumYearsInPastToShow;
                            break;

                        case DateTimeFieldOperation.Weekday:
                            minNum = 1;
                            maxNum = 7;
                            break;
                    }

                    if (minNum.HasValue && maxNum.HasValue)
                    {
                        // low and high bound the loop whichever way it counts, and direction gives
                        // the step sign, so the same loop serves both rising and falling ranges.
                        int low = Math.Min(minNum.Value, maxNum.Value);
                        int high = Math.Max(minNum.Value, maxNum.Value);
                        int direction = Math.Sign(maxNum.Value - minNum.Value);

                        // Clear removes the filter's current values added by the caller and resets
                        // IsSampleDataLoaded. The caller sets the flag back to true after this
                        // method returns.
                        items.Clear();
                        for (int i = minNum.Value; (low <= i && i <= high); i += direction)
                        {
                            items.Add(string.Format(SingleArgRdlExprFmt, "CInt", i.ToString()));
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The dialog owner's command manager. It only receives the collapsed command in OKAction.
        /// </summary>
        private readonly ICommandManager _mainCmdMgr;
        /// <summary>
        /// The dialog-local manager that every handler here runs commands on.
        /// </summary>
        private readonly WizardCommandManager _cmdMgr;
        private readonly DataFiltersControl _view;
        private readonly Fields _fields;
        private readonly Filters _filters;
        /// <summary>
        /// Cache of candidate values per filter, keyed by the Filter object. Entries are created in
        /// HandleFilterLoadValues and cleared on Dispose.
        /// </summary>
        private readonly Dictionary<Filter, PotentialValues> _PotentialFilterValues;

        /// <summary>
        /// Picks values that fit the new operator and applies the operator and values together in
        /// one undoable command, so one undo restores both.
        /// </summary>
        private void HandleFilterOperatorChange(
            object sender, FilterOperatorChangeEventArgs args)
        {
            string[] newValues = null;
            string constant = null;

            switch (args.Operator)
            {
                // Between takes the first and last cached candidates when there are any. Otherwise
                // it gets two empty bounds.
                case FilterOperator.Between:
                    PotentialValues pvalues;
                    if (_PotentialFilterValues.TryGetValue(args.Filter, out pvalues)
                        && (pvalues.Count > 0))
                    {
                        newValues = new []
                                        {
                                            pvalues[0].ToString(),
                                            pvalues[pvalues.Count - 1].ToString()
                                        };
                    }
                    else
                    {
                        newValues = new[]
                                        {
                                            string.Empty,
                                            string.Empty,
                                        };
                    }
                    break;

                case FilterOperator.TopN:
                case FilterOperator.BottomN:
                    {
                        if (args.Filter.FilterValues.Count > 0)
                        {
                            FunctionReportParameter ignored;
                            if (TryGetFunctionReportParameterFromExpr(args.Filter.FilterValues[0], out ignored))
                            {
                                //do not force the user to use a constant -- that's what prompts are for
                                newValues = new[] { args.Filter.FilterValues[0].Source };
                            }
                            else
                            {
                                // Group 1 is read as the conversion function and group 2 as its
                                // argument. Only CInt and CSng arguments that parse as doubles are
                                // carried over.
                                Match match = RdlExpressionConverter.RdlExpressionFmt.Match(
                                    args.Filter.FilterValues[0].Source);

                                if (match.Groups.Count == 3)
                                {
                                    string functionMatch = match.Groups[1].ToString();
                                    string argMatch = match.Groups[2].ToString();

                                    switch (functionMatch)
                                    {
                                        case "CInt":
                                        case "CSng":
                                            double prevValue;
                                            if (double.TryParse(argMatch, out prevValue))
                                            {
                                                // The previous number is rounded and kept at zero or
                                                // above, then written without decimals.
                                                // "=CSng(12.6)" becomes "=CInt(13)" and "=CInt(-4)"
                                                // becomes "=CInt(0)".
                                                double val = Math.Max(0, Math.Round(prevValue));
                                                constant = val.ToString("F0");
                                            }
                                            break;
                                    }
                                }
                            }
                        }

                        // When no parameter is kept and no number is recovered, the localized
                        // default is wrapped in "=CInt(...)".
                        if (newValues == null)
                            newValues = new[]
                                            {
                                                "=CInt(" + (constant
                                                                ??
                                                                CommonResources.
                                                                    GetString(
                                                                        "Designer.DataFilter.DefaultValue.TopBottomN")) +
                                                ")",
                                            };
                    }
                    break;

                case FilterOperator.BottomPercent:
                case FilterOperator.TopPercent:
                    {
                        if (args.Filter.FilterValues.Count > 0)
                        {
                            FunctionReportParameter ignored;
                            if (TryGetFunctionReportParameterFromExpr(args.Filter.FilterValues[0], out ignored))
                            {
                                //do not force the user to use a constant -- that's what prompts are for
                                newValues = new[] { args.Filter.FilterValues[0].Source };
                            }
                            else
                            {
                                Match match = RdlExpressionConverter.RdlExpressionFmt.Match(
                                    args.Filter.FilterValues[0].Source);

                                if (match.Groups.Count == 3)
                                {
                                    string functionMatch = match.Groups[1].ToString();
                                    string argMatch = match.Groups[2].ToString();

                                    switch (functionMatch)
                                    {
                                        case "CInt":
                                        case "CSng":
                                            double prevValue;
                                            if (double.TryParse(argMatch, out prevValue))
                                            {
                                                // Percentages are clamped to the range 0 to 100
                                                // without rounding, so "=CInt(150)" becomes
                                                // "=CSng(100)" and "=CSng(12.5)" stays 12.5.
                                                double val = Math.Max(0, Math.Min(prevValue, 100));
                                                constant = val.ToString();
                                            }
                                            break;
                                    }
                                }
                            }
                        }

                        if (newValues == null)
                            newValues = new[]
                                            {
                                                "=CSng(" + (constant
                                                                ??
                                                                CommonResources.
                                                                    GetString(
                                                                        "Designer.DataFilter.DefaultValue.TopBottomPercent")) +
                                                ")",
                                            };
                    }
                    break;

                // Every other operator keeps only the first existing value's source, or one empty
                // value if there is none. Extra values, for example from In or Between, are
                // dropped.
                default:
                    if (args.Filter.FilterValues.Count > 0)
                    {
                        newValues = new[]
                                        {
                                            args.Filter.FilterValues[0].Source
                                        };
                    }
                    else
                    {
                        newValues = new[]
                                        {
                                            string.Empty
                                        };
                    }
                    break;
            }

            IUndoableCommand cmd =
                new SetFilterOperatorAndValues(
                    args.Filter,
                    args.Operator,
                    newValues);
            _cmdMgr.DoCommand(cmd);
        }

        /// <summary>
        /// A null NewValue removes the value at ValueIndex. An index at or past the end appends a
        /// value. Otherwise the value at that index is updated in place.
        /// </summary>
        private void HandleFilterValueChange(
            object sender, FilterValueChangedEventArgs args)
        {
            IUndoableCommand cmd = null;

            if (args.NewValue == null)
            {
                cmd = new RemoveFilterValueCommand(
                    args.Filter.FilterValues,
                    args.Filter.FilterValues[args.ValueIndex]);
            }
            else if (args.ValueIndex >= args.Filter.FilterValues.Count)
            {
                cmd = new AddFilterValueCommand(
                    args.Filter.FilterValues,
                    args.NewValue.ToString());
            }
            else
            {
                string newValue = null;
                switch (args.Filter.Operator)
                {
                    case FilterOperator.BottomN:
                    case FilterOperator.TopN:
                        // Only decimal input is wrapped, using the current culture's ToString:
                        // decimal 5 under TopN becomes "=CInt(5)" and under TopPercent becomes
                        // "=CSng(5)". Any other object is stored as its ToString text.
                        if (args.NewValue is decimal)
                        {
                            newValue = "=CInt(" +
                                       args.NewValue +
                                       ")";
                        }
                        break;

                    case FilterOperator.BottomPercent:
                    case FilterOperator.TopPercent:
                        if (args.NewValue is decimal)
                        {
                            newValue = "=CSng(" +
                                       args.NewValue +
                                       ")";
                        }
                        break;
                }

                if (newValue == null)
                {
                    newValue = args.NewValue.ToString();
                }

                cmd = new UpdateExpressionCommand(args.Filter.FilterValues[args.ValueIndex],
                                                  newValue);
            }

            if (cmd != null)
            {
                _cmdMgr.DoCommand(cmd);

                PotentialValues values;
                // A new non-null value is put at the front of the cached list, if the list exists
                // and lacks it, so it can be picked again in the value control.
                if (_PotentialFilterValues.TryGetValue(args.Filter, out values)
                    && (args.NewValue != null)
                    && (!values.Contains(args.NewValue)))
                {
                    values.Insert(0, args.NewValue);
                }
            }
        }

        /// <summary>
        /// Produces a "=CDate(\"...\")" literal. A DateTime at exactly midnight is written with the
        /// date-only format from resources; a value with a time part goes through the final branch
        /// using the default ToString of the current culture. The ref argument is read, not
        /// changed.
        /// </summary>
        private static object ConvertDateTimeToExpr(ref DateTime dateTime)
        {
            string dateTimeToString;
            bool isTimeOnly = dateTime.TimeOfDay == TimeSpan.Zero;
            bool isDateOnly = dateTime.Day == 0 && dateTime.Month == 0 && dateTime.Year == 0;

            if (isTimeOnly && !isDateOnly)
            {
                dateTimeToString = dateTime.ToString(CommonResources.GetString("Designer.DataFilter.DateTime.DateOnlyFormat"));
            }
            else if (!isTimeOnly && isDateOnly != false)
            {
                dateTimeToString = dateTime.ToString(CommonResources.GetString("Designer.DataFilter.DateTime.TimeOnlyFormat"));
            }
            else
            {
                dateTimeToString = dateTime.ToString();
            }

            return "=CDate(\"" + dateTimeToString + "\")";
        }

        /// <summary>
        /// Before the filter is removed, each value goes through HandleSetFilterIsPrompt with
        /// prompting off. This resets parameter-bound values and deletes parameters this presenter
        /// created for them.
        /// </summary>
        private void HandleFilterDeletion(
            object sender, FilterEventArgs args)
        {
            for (int i = 0; i < args.Filter.FilterValues.Count; i++)
            {
                FunctionReportParameter rp;
                TryGetFunctionReportParameterFromExpr(args.Filter.FilterValues[i], out rp);
                HandleSetFilterIsPrompt(args.Filter, i, false, rp == null ? null : rp.Parameter);
            }

            IUndoableCommand cmd =
                new RemoveFilterCommand(_filters, args.Filter);
            _cmdMgr.DoCommand(cmd);
        }

        private void HandleFilterMove(
            object sender, FilterMoveEventArgs args)
        {
            // The target index is the filter's current index plus or minus one. Index 0 moving up
            // gives -1, and the last filter moving down gives Count; both fail the range check and
            // nothing is done.
            int offset = args.MoveUp ? -1 : 1;
            offset += _filters.IndexOf(args.Filter);

            if (0 <= offset && offset < _filters.Count)
            {
                IUndoableCommand cmd =
                    new MoveFilterCommand(_filters, args.Filter, offset);
                _cmdMgr.DoCommand(cmd);
            }
        }

        /// <summary>
        /// Tells whether the value at fvIdx is bound to a report parameter, either directly or as
        /// an argument of a system function. An index out of range gives false.
        /// </summary>
        private bool HandleGetFilterIsPrompt(Filter filter, int fvIdx)
        {
            if ((0 <= fvIdx) && (fvIdx < filter.FilterValues.Count))
            {
                FunctionReportParameter expr;
                Expression filterValue = filter.FilterValues[fvIdx];
                return TryGetFunctionReportParameterFromExpr(filterValue, out expr);
            }

            return false;
        }

        /// <summary>
        /// Binds or unbinds one filter value and a report parameter, and returns whether the value
        /// is bound afterwards. Nothing changes unless the filter expression contains a field
        /// reference and a data type can be derived from it.
        /// </summary>
        private bool HandleSetFilterIsPrompt(Filter filter, int fvIdx,
                                             bool wantPrompting,
                                             ReportParameter parameterToUse)
        {
            FunctionField fieldExpr;
            FunctionSystem fieldExprSys;
            DataFieldConverter.GetFieldFromExpression(filter.FilterExpression, out fieldExpr, out fieldExprSys);

            if (fieldExpr != null)
            {
                FilterOperator operatorToUse = filter.Operator;
                // For Between the prompt text uses >= for the first bound and <= for the others.
                // Any given parameter is ignored, so each bound gets its own newly created
                // parameter.
                if (filter.Operator == FilterOperator.Between)
                {
                    //hardcode a filter operator set now
                    operatorToUse = (fvIdx == 0) ? FilterOperator.GreaterThanOrEqual : FilterOperator.LessThanOrEqual;
                    parameterToUse = null;
                }

                DataType? type = DataFieldConverter.GetDataTypeFromExpression(filter.FilterExpression);
                if (type != null)
                {
                    if (wantPrompting)
                    {
                        // fieldFunction is the date function around the field, such as "Month", or
                        // null for a plain field. It chooses the prompt wording and any generated
                        // valid values.
                        string fieldFunction = (fieldExprSys == null) ? null : fieldExprSys.Func;

                        CompositeCommand cc = new CompositeCommand(2);

                        //remove any old report parameters
                        FunctionReportParameter pastRpFuncExpr;
                        // The old parameter is deleted only if it differs from the one being
                        // applied and this presenter created it. Parameters that were already in
                        // the report are never deleted here.
                        if (TryGetFunctionReportParameterFromExpr(filter.FilterValues[fvIdx], out pastRpFuncExpr) 
                            && (parameterToUse != pastRpFuncExpr.Parameter)
                            && _parametersCreated.Contains(pastRpFuncExpr.Parameter))
                        {
                            cc.Add(new DeleteReportParameterCommand(pastRpFuncExpr.Parameter));
                        }

                        // The apply command is inserted at the front of the composite, ahead of
                        // any delete, so the value is rebound in the same step that removes the
                        // old parameter.
                        cc.Insert(0, 
                            ApplyReportParamToFilterValue(
                                filter, 
                                parameterToUse,
                                GetParameterPromptString(fieldExpr.Fld, operatorToUse, fieldFunction),
                                type.Value,
                                filter.Operator == FilterOperator.In, 
                                fvIdx, 
                                fieldExpr,
                                fieldFunction)
                                );

                        _cmdMgr.DoCommand(cc);
                    }
                    else
                    {
                        FunctionReportParameter pastRpFuncExpr;
                        // Turning prompting off only acts on a value that is currently bound: it
                        // resets the value to empty and deletes the parameter if this presenter
                        // created it.
                        if (TryGetFunctionReportParameterFromExpr(filter.FilterValues[fvIdx], out pastRpFuncExpr))
                        {
                            CompositeCommand cc = new CompositeCommand(2);

                            if (_parametersCreated.Contains(pastRpFuncExpr.Parameter))
                            {
                                cc.Add(new DeleteReportParameterCommand(pastRpFuncExpr.Parameter));
                            }

                            cc.Insert(0,
                                RemoveReportParamFromFilterValue(
                                    filter, pastRpFuncExpr.Parameter, fvIdx,
                                    string.Empty));

                            _cmdMgr.DoCommand(cc);

                            PotentialValues values;
                            if (_PotentialFilterValues.TryGetValue(filter, out values))
                            {
                                // The value object, if found in the cached candidates, is removed
                                // between the unselect and reselect calls on the value control.
                                int valuesIndexof = values.IndexOf(filter.FilterValues[fvIdx]);
                                if (valuesIndexof >= 0)
                                {
                                    _view.GetFilterValueCtrl(filter).WpfBugWorkaroundUnselectEverything();                                        
                                    values.RemoveAt(valuesIndexof);
                                    _view.GetFilterValueCtrl(filter).WpfBugWorkaroundReselectEverything();
                                }
                            }
                        }
                    }
                }
            }

            return HandleGetFilterIsPrompt(filter, fvIdx);
        }

        /// <summary>
        /// Builds the base name for a new parameter from the data set two levels above the field
        /// plus the field expression's name. Data set "Sales" and name "Region" give
        /// "Sales_Region". Without that data set, the name alone is used.
        /// </summary>
        private static string GetDefaultParameterName(FunctionField fieldExpr)
        {
            DataSet parentDataSet = (fieldExpr.Fld.ParentElement == null
                                         ? null
                                         : fieldExpr.Fld.ParentElement.ParentElement) as DataSet;
            if (parentDataSet != null)
            {
                return parentDataSet.Name + "_" + fieldExpr.Name;
            }
            else
            {
                return fieldExpr.Name;
            }
        }

        /// <summary>
        /// Looks up the region's data set by name in its report and returns its fields, or null
        /// when there is no match.
        /// </summary>
        private static Fields GetDataRegionFields(DataRegion dataRegion)
        {
            DataSet ds =
                dataRegion.OwnerReport.DataSets[dataRegion.DataSetName];
            if (ds != null)
            {
                return ds.Fields;
            }
            return null;
        }

        /// <summary>
        /// Builds one composite command that binds a filter value to a parameter, creating the
        /// parameter first when none is given. The parameter's type, prompt, multi-value flag and
        /// valid values are adjusted only when this presenter created it.
        /// </summary>
        private IUndoableCommand ApplyReportParamToFilterValue(
            Filter filter, ReportParameter parameter, string parameterPrompt, DataType dataType, bool isMultiValue, int fvIdx,
            FunctionField fieldToFilter, string fieldFunction)
        {
            CompositeCommand cmd = new CompositeCommand(4);

            string convertFunc = null;
            if (parameter == null)
            {
                //param null, so create it first                
                parameter = new ReportParameter(filter.OwnerReport,
                                                filter.OwnerReport.ReportParameters,
                                                filter.OwnerReport.DefaultName(
                                                    IdentifiableKeyType.Name,
                                                    IdentifiableElementType.ReportParameter,
                                                    GetDefaultParameterName(fieldToFilter)),
                                                dataType);
                cmd.Add(new AddReportParameterCommand(
                            filter.OwnerReport,
                            parameter));   
                _parametersCreated.Add(parameter);
            }

            bool isDataType = true;
            // Top and Bottom operators force a Float or Integer parameter and turn off data-set
            // valid values, since the parameter holds a count or a percentage rather than a field
            // value.
            if (filter.Operator == FilterOperator.TopPercent || filter.Operator == FilterOperator.BottomPercent)
            {
                dataType = DataType.Float;
                isDataType = false;
            }
            else
            if (filter.Operator == FilterOperator.TopN || filter.Operator == FilterOperator.BottomN)
            {
                dataType = DataType.Integer;
                isDataType = false;
            }
            else if (fieldToFilter.TypeCode() != TypeCode.String || dataType != DataType.String)
            {
                if (fieldToFilter.TypeCode() != TypeCode.Int32 || dataType != DataType.Integer)
                {
                    if (fieldToFilter.TypeCode() != TypeCode.Boolean || dataType != DataType.Boolean)
                    {
                        if (fieldToFilter.TypeCode() != TypeCode.DateTime || dataType != DataType.DateTime)
                        {
                            if (fieldToFilter.TypeCode() != TypeCode.Single || dataType != DataType.Float)
                            {
                                convertFunc = RDLUtil.ConvertTypeCodeToVBConversion(fieldToFilter.TypeCode());
                            }
                        }
                    }
                }
            }

            bool weWereResponsible = _parametersCreated.Contains(parameter);

            if (weWereResponsible)
            {
                if (parameter.DataType != dataType)
                {
                    cmd.Add(ReportParameterPropertyCommandFactory.Instance.CreateReportParameterPropertyChangeCommand(parameter,
                                                                  "DataType", dataType));
                }

                if (!string.Equals(parameterPrompt, parameter.Prompt, StringComparison.CurrentCulture))
                {
                    cmd.Add(ReportParameterPropertyCommandFactory.Instance.CreateReportParameterPropertyChangeCommand(parameter,
                                                                  "Prompt", parameterPrompt));
                }

                if (parameter.MultiValue != isMultiValue)
                {
                    cmd.Add(ReportParameterPropertyCommandFactory.Instance.CreateReportParameterPropertyChangeCommand(parameter,
                                                                  "MultiValue", isMultiValue));
                }

                // In uses one multi-value parameter, so every value after the first is removed.
                // The loop runs from the last index down to 1 and leaves index 0.
                if (filter.Operator == FilterOperator.In)
                {
                    //We're transitioning from Between to In, so make sure there is only one filter value
                    for (int index = filter.FilterValues.Count-1; index > 0; index--)
                    {
                        cmd.Add(new RemoveFilterValueCommand(filter.FilterValues, filter.FilterValues[index]));                            
                    }
                }

                bool addProperty = false;
                List<ParameterValue> generatedValues = null;

                switch (fieldFunction)
                {
                    // Month gets twelve fixed valid values, =CInt(1) to =CInt(12), labelled with
                    // the culture's month names. Weekday gets seven, named starting from the
                    // system's first day of the week. Day gets 31, labelled 1 to 31.
                    case "Month":
                        generatedValues = new List<ParameterValue>(12);
                        for (int i = 1; i <= 12; i++)
                        {
                            ParameterValue pv = new ParameterValue(filter.OwnerReport, parameter.ValidValues);
                            pv.Value.SetSourceAndValidate("=CInt(" + i.ToString() + ")");
                            pv.Label.SetSourceAndValidate(Microsoft.VisualBasic.DateAndTime.MonthName(i));
                            generatedValues.Add(pv);
                        }
                        break;
                    case "Weekday":
                        generatedValues = new List<ParameterValue>(7);
                        for (int i = 1; i <= 7; i++)
                        {
                            ParameterValue pv = new ParameterValue(filter.OwnerReport, parameter.ValidValues);
                            pv.Value.SetSourceAndValidate("=CInt(" + i.ToString() + ")");
                            pv.Label.SetSourceAndValidate(Microsoft.VisualBasic.DateAndTime.WeekdayName(i, false, Microsoft.VisualBasic.FirstDayOfWeek.System));
                            generatedValues.Add(pv);
                        }
                        break;
                    case "Day":
                        generatedValues = new List<ParameterValue>(31);
                        for (int i = 1; i <= 31; i++)
                        {
                            ParameterValue pv = new ParameterValue(filter.OwnerReport, parameter.ValidValues);
                            pv.Value.SetSourceAndValidate("=CInt(" + i.ToString() + ")");
                            pv.Label.SetSourceAndValidate(i.ToString());
                            generatedValues.Add(pv);
                        }
                        break;
                    case "Year":
                        // Year generates no list; it only adds a ValidValues property command
                        // given no value.
                        addProperty = true;
                        break;
                }

                if (addProperty)
                {
                    cmd.Add(ReportParameterPropertyCommandFactory.Instance.CreateReportParameterPropertyChangeCommand(parameter,
                                                                  "ValidValues"));
                }
                else if (generatedValues == null)
                {
                    DataSet fieldDataSet =
                        (DataSet)fieldToFilter.Fld.ParentElement.ParentElement;
                    DataSetReference dataSetReference = null;
                    if (isDataType)
                    {
                        dataSetReference =
                            new DataSetReference(
                                filter.OwnerReport,
                                parameter,
                                fieldDataSet.Name,
                                fieldToFilter.Fld.Name);
                    }

                    cmd.Add(ReportParameterPropertyCommandFactory.Instance.CreateReportParameterPropertyChangeCommand(parameter,
                                                                  "ValidValues", dataSetReference));
                }
                else
                {
                    cmd.Add(ReportParameterPropertyCommandFactory.Instance.CreateReportParameterPropertyChangeCommand(parameter,
                                                                  generatedValues));
                }
            }

            // With no conversion the value becomes "=Parameters!Sales_Region.Value". With a
            // conversion F it becomes "=F(Parameters!Sales_Region.Value)".
            string newFilterValue = (string.IsNullOrEmpty(convertFunc))
                                    ? "=Parameters!" + parameter.Name + ".Value"
                                    : string.Format("={0}(Parameters!{1}.Value)", convertFunc, parameter.Name);

            // This value update is always the last part of the composite, whether or not the
            // parameter was created here.
            cmd.Add(new UpdateExpressionCommand(filter.FilterValues[fvIdx],
                                            newFilterValue,
                                            true));

            return cmd;
        }

        /// <summary>
        /// Sets the value at fvIdx to newFilterValue; callers here pass an empty string.
        /// </summary>
        private static IUndoableCommand RemoveReportParamFromFilterValue(
            Filter filter, ReportParameter reportParam, int fvIdx, string newFilterValue)
        {   
            return new UpdateExpressionCommand(filter.FilterValues[fvIdx],
                                                newFilterValue);
        }

        /// <summary>
        /// Prompt string for the report parameter that a filter value is bound to
        /// </summary>
        private static string GetParameterPromptString(Field fieldName, FilterOperator filterOperator, string fieldFunction)
        {
            DateTimeFieldOperation? ofieldFunction = null;

            // Enum.Parse ignores case and throws on a null or unknown name. The catch leaves
            // ofieldFunction empty, so a plain field or any non-date function is shown by its
            // display name alone.
            try
            {
                ofieldFunction = (DateTimeFieldOperation)Enum.Parse(typeof(DateTimeFieldOperation), fieldFunction, true);
            }catch{}

            string fieldNameAndFunction;

            if (ofieldFunction.HasValue)
            {
                // The resource key ends in the function name, for example
                // "Designer.DataFilter.DateTime.FieldFmt.Month", and is formatted with the field's
                // display name.
                fieldNameAndFunction = string.Format(CommonResources.GetString("Designer.DataFilter.DateTime.FieldFmt." + ofieldFunction.Value.ToString()), fieldName.DisplayName);
            }
            else
            {
                fieldNameAndFunction = fieldName.DisplayName;
            }

            switch (filterOperator)
            {
                // Equal shows only the field text. Every other operator adds the operator text
                // through the PromptFmt resource.
                case FilterOperator.Equal:
                    return fieldNameAndFunction;

                default:
                    return string.Format(CommonResources.GetString(
                        "Designer.DataFilter.PromptFmt"), fieldNameAndFunction,
                        GetFilterOperatorString(fieldName, filterOperator));
            }
        }

        //works in conjunction with HandleFilterOperatorChange
        internal static string GetFilterOperatorString(Field fieldToFilter, FilterOperator filterOperator)
        {
            const string operatorToStringFollwing = "Designer.DataFilter.FilterOperator.";
            string normalResStr;
            string adjustedResStr;
            string finalResStr;

            normalResStr = operatorToStringFollwing + filterOperator.ToString();

            switch(RDLUtil.ConvertToDataType(fieldToFilter.TypeName))
            {
                case DataType.DateTime:
                    adjustedResStr = normalResStr + ".DateTime";

                    if(filterOperator == FilterOperator.GreaterThanOrEqual ||
                       filterOperator == FilterOperator.GreaterThan ||
                       filterOperator == FilterOperator.LessThanOrEqual ||
                       filterOperator == FilterOperator.LessThan ||
                       filterOperator == FilterOperator.TopN ||
                       filterOperator == FilterOperator.BottomN ||
                       filterOperator == FilterOperator.TopPercent ||
                       filterOperator == FilterOperator.BottomPercent)
                        finalResStr = adjustedResStr;
                    else
                        finalResStr = normalResStr;

                    break;

                default:
                    finalResStr = normalResStr;
                    break;
            }

            return CommonResources.GetString(finalResStr);
        }

        /// <summary>
        /// Picks the entries of availableItems that match the current values, either as the same
        /// object or by equal ToString text. For In, each filter value takes its first match. For
        /// other operators only the value at fvIdx is matched, and an index past the end gives an
        /// empty array.
        /// </summary>
        internal static IEnumerable GetCurrentFilterValues(Filter filter, int fvIdx, IEnumerable availableItems)
        {
            if (filter.Operator == FilterOperator.In)
            {
                IEnumerable values = filter.FilterValues;
                List<object> selectedItems = new List<object>();
                foreach (Expression value in values)
                {
                    foreach (object item in availableItems)
                    {
                        if (ReferenceEquals(item, value) ||
                            item.ToString() == value.ToString())
                        {
                            selectedItems.Add(item);
                            break;
                        }
                    }
                }
                return selectedItems;
            }
            else
            {
                if (fvIdx < filter.FilterValues.Count)
                {
                    Expression currentValueExpr = filter.FilterValues[fvIdx];
                    string currentValue = currentValueExpr.ToString();

                    List<object> selectedItems = new List<object>(1);
                    foreach (object item in availableItems)
                    {
                        if (ReferenceEquals(item, currentValueExpr) ||
                            item.ToString() == currentValue)
                        {
                            selectedItems.Add(item);
                            break;
                        }
                    }
                    return selectedItems;
                }

                return new object[0];
            }
        }

        #endregion

        /// <summary>
        /// Undoes every command run since the constructor's milestone, discarding the dialog's
        /// edits.
        /// </summary>
        public void UndoAll()
        {
            _cmdMgr.UndoUpToLastMilestone(true);
        }

        /// <summary>
        /// Finds a report parameter reference either as the whole expression or as a direct
        /// argument of a system function, so "=CInt(Parameters!P.Value)" counts as bound. Deeper
        /// nesting is not searched. A null expression gives false with a null out value.
        /// </summary>
        internal static bool TryGetFunctionReportParameterFromExpr(Expression expr, out FunctionReportParameter reportParameter)
        {
            if (expr == null)
            {
                reportParameter = null;
                return false;
            }

            reportParameter = expr.InternalExpression as FunctionReportParameter;
            if (reportParameter == null)
            {
                FunctionSystem sys = expr.InternalExpression as FunctionSystem;
                if (sys != null && sys.Args != null)
                {
                    foreach (IInternalExpression internalExpr in sys.Args)
                    {
                        reportParameter = internalExpr as FunctionReportParameter;
                        if (reportParameter != null)
                        {
                            break;
                        }
                    }
                }
            }

            return reportParameter != null;
        }

        #region IControlPresenter Members

        public FrameworkElement View
        {
            get { return _view; }
        }

        #endregion

        #region IPresenter Members

        public void Dispose()
        {
            Dispose(true);
        }

        /// <summary>
        /// Clears both caches and detaches the view's lists from the live Fields and Filters
        /// collections.
        /// </summary>
        private void Dispose(bool disposing)
        {
            if (disposing)
            {
                _PotentialFilterValues.Clear();
                _parametersCreated.Clear();

                _view._fieldsList.ItemsSource = null;
                _view._filtersList.ItemsSource = null;
            }
        }

        #endregion

        #region IModalDialogPresenter Members

        public BindingBase GetDialogTitleBinding()
        {
            // The binding has no Path, so it binds to the title string itself.
            return new Binding
                       {
                           Source = _dialogTitle
                       };
        }

        public bool IsReturning
        {
            get { return true; }
        }

        public object ObjectToBeReturned { get { return null; } }

        public bool OKAction()
        {
            // Folds the dialog's undo stack into one command. It is recorded on the main manager
            // without running again, since its changes were applied as the user edited, and one
            // undo there reverts the whole dialog session.
            IUndoableCommand cmd = _cmdMgr.CreateCommandFromUndoStack();
            if (cmd != null)
            {
                _mainCmdMgr.DoCommandNonExecute(cmd);
            }

            return true;
        }

        public void TryFocus()
        {}

        #endregion
    }
}
