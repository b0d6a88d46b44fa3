/*
 * Turns report filter expressions and filter operators into the text, choice lists and visibility
 * values a filter editor binds to, and formats field tooltips. One class plays several roles: each
 * Convert method checks which static instance it was called on and runs only that instance's
 * branch. GetFieldFromExpression splits an expression into a field plus an optional wrapping
 * system function, and GetDateTimeFieldOperation maps that function's name to Day, Month, Year or
 * Weekday. FilterOperators builds the operator list for one filter, and each FilterOperatorWrapper
 * points back to that list, so a converter can reach the filter from a single operator.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.Windows;
using System.Windows.Data;
using TorriRa.BusinessLayer.Report;
using TorriRa.RDL;
using TorriRa.UI.Controls;
using Expression = TorriRa.RDL.Expression;
using Visibility = System.Windows.Visibility;

namespace TorriRa.UI.ValueConverters
{
    /// <summary>
    /// Implements <see cref="IValueConverter"/> for converting one filter <see cref="Expression"/> into something else :
    /// <list type="bullet">
    /// <listheader><description>If the target type is string , return the expression's name</description></listheader>
    /// <item>If the target type is <see cref="IEnumerable"/>, returns a list of datetime expressions (Day,Month,Year etc)</item>
    /// </list> 
    /// <para>
    /// Also it is a <see cref="IMultiValueConverter"/> that converts to disable a control that sets/gets a filter's value if 
    /// its datatype is <see cref="DateTime"/>
    /// </para>
    /// </summary>
    public sealed class DataFieldConverter :IValueConverter,IMultiValueConverter
    {
        /// <summary>
        /// The Convert methods pick their behaviour by reference comparison against these fields,
        /// so bindings must use these instances; a separately constructed DataFieldConverter
        /// matches none of them and falls through to the default result.
        /// </summary>
        public static readonly IMultiValueConverter DataFieldTooltipInstance = new DataFieldConverter();
        public static readonly IValueConverter FilterInstance = new DataFieldConverter();
        public static readonly IValueConverter SingleFilterValueInstance = new DataFieldConverter();
        public static readonly IMultiValueConverter MultiValueInstance = new DataFieldConverter();
         /// <summary>
        /// If <code>value</code> is an instance of an <see cref="Expression"/>:
        /// <list type="bullet">
        /// <item>If the target type is string , return the expression's name</item>
        /// <item>If the target type is <see cref="IEnumerable"/>: returns a list of <see cref="DateTimeFilterExpression"/>
        /// that represent a collection of expressions  (based on datetime) that can be used for filtering a report</item>
        /// </list>
        /// </summary>
        /// <param name="value"></param>
        /// <param name="targetType"></param>
        /// <param name="parameter"></param>
        /// <param name="culture"></param>
        /// <returns></returns>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Only FilterInstance does work in the single-value Convert; every other instance, and
            // any unhandled value or target type, ends at the final return of null.
            if (ReferenceEquals(this,FilterInstance))
            {
                var expr=value as Expression;
                if (expr!=null)
                {
                    if (targetType==typeof(string))
                    {

                        // Naming order: a named internal expression wins, then a function report
                        // parameter (its parameter's DisplayName, or the parameter's Name when
                        // Parameter is null), then the expression's own string form.
                        var internalName = expr.InternalExpression as RDL.IInternalNamedExpression;
                        if (internalName!=null)
                        {
                            return internalName.Name;
                        }
                        FunctionReportParameter reportParameterExpr;
                        if (DataFiltersControlPresenter.TryGetFunctionReportParameterFromExpr( expr, out reportParameterExpr))
                        {
                            return reportParameterExpr.Parameter !=null ? reportParameterExpr.Parameter.DisplayName : reportParameterExpr.Name;
                        }
                        return System.Convert.ToString(value);
                    }
                    if (targetType == typeof(IEnumerable))
                    {
                        var lst = new List<object>(1);
                        RDL. FunctionField field;RDL. FunctionSystem dateTimeExpr;
                        // Builds the choice list for a date-part selector. With op = Month the
                        // list is (field, Month), (field, null), Day, Year, Weekday; with no
                        // operation it is (field, null), Day, Month, Year, Weekday, so the current
                        // choice always comes first and is not repeated.
                        GetFieldFromExpression(expr, out field, out dateTimeExpr);
                        if (field != null)
                        {
                            var op = GetDateTimeFieldOperation(dateTimeExpr);
                            lst.Add(new DateTimeFilterExpression(field, op));
                            if (op.HasValue)
                            {
                                 lst.Add(new DateTimeFilterExpression(field, null));
                            }
                            if (op!=DateTimeFieldOperation.Day || !op.HasValue)
                                lst.Add(new DateTimeFilterExpression(field, DateTimeFieldOperation.Day));
                            if (op!=DateTimeFieldOperation.Month || !op.HasValue)
                                lst.Add(new DateTimeFilterExpression(field, DateTimeFieldOperation.Month));
                            if (op!=DateTimeFieldOperation.Year||!op.HasValue)
                                lst.Add(new DateTimeFilterExpression(field, DateTimeFieldOperation.Year));
                            if (op!=DateTimeFieldOperation.Weekday || !op.HasValue)
                                lst.Add(new DateTimeFilterExpression(field, DateTimeFieldOperation.Weekday));

                        }
                        else
                        {
                            // Without a usable field the list holds only the expression's string,
                            // not a DateTimeFilterExpression, so the selection helpers below
                            // cannot be given this item.
                            lst.Add(expr.ToString());
                        }
                        return lst;
                    }
                }
                var filterOperator=value as FilterOperatorWrapper;
                if (filterOperator!=null)
                {
                    // Returns Visible only for Between, the operator that needs a second value
                    // input.
                    if (targetType==typeof(Visibility))
                    {
                        //FilterOperator_Between==12
                        if (filterOperator.Operator==FilterOperator.Between)
                        {
                            return Visibility.Visible;
                        }
                        return Visibility.Collapsed;
                    }
                    if (targetType==typeof(string))
                    {
                        RDL.FunctionField field;RDL. FunctionSystem dateTimeExpr;
                        // The wrapper reaches its filter through the owning FilterOperators list,
                        // so it must have been created by that list.
                        GetFieldFromExpression(filterOperator.Owner.Filter.FilterExpression, out field, out dateTimeExpr);
                        var op = GetDateTimeFieldOperation(dateTimeExpr);
                        if (field!=null)
                        {
                            // A bare field or a Year part gets the field-type-specific operator
                            // text; Day, Month and Weekday parts, and expressions with no field,
                            // fall back to the generic resource, for example key
                            // "Designer.DataFilter.FilterOperator.Between".
                            if (dateTimeExpr==null ||op==DateTimeFieldOperation.Year)
                            {
                                return DataFiltersControlPresenter.GetFilterOperatorString(field.Fld, filterOperator.Operator);
                            }
                        }
                        return global::TorriRa.Common.CommonResources.GetString("Designer.DataFilter.FilterOperator." + filterOperator.Operator.ToString());
                    }
                        
                }
            }
            return null;
        }
        /// <summary>
        /// The order of this array is the order in which FilterOperators lists operators.
        /// </summary>
        private static readonly FilterOperator[] _AllOperators=new[]{FilterOperator.Equal, FilterOperator.GreaterThan,FilterOperator.GreaterThanOrEqual,FilterOperator.LessThan,FilterOperator.LessThanOrEqual, FilterOperator.NotEqual,FilterOperator.Like
                                                                                    ,FilterOperator.Between,FilterOperator.In,FilterOperator.TopN,FilterOperator.TopPercent,FilterOperator.BottomN, FilterOperator.BottomPercent};
        /// <summary>
        /// Replaces operators with a fresh FilterOperators unless it already is one, then finds the
        /// position of the filter's current operator. If no item matches, idx ends at Count - 1
        /// rather than -1; it stays -1 only when the list is empty.
        /// </summary>
        internal static void GetFilterOperatorsAndCurrentIndex(Filter filter, ref IEnumerable operators,out int currentIdx)
        {
            if (!(operators is FilterOperators))
            {
                operators = new FilterOperators(filter);
            }
            int idx = -1;
            foreach (FilterOperatorWrapper item in operators)
            {
                ++idx;
                if (item.Operator == filter.Operator)
                    break;
            }            
            currentIdx=idx;
        }
        /// <summary>
        /// item must be a DateTimeFilterExpression; any other object makes the cast throw
        /// InvalidCastException.
        /// </summary>
        internal static string GetFilterValueSelectionExpression(object item)
        {
            var dtFilterExpr =(DateTimeFilterExpression)item;
            return dtFilterExpr.ToExpressionString();
        }

        internal static DateTimeFieldOperation? GetFilterValueSelectionOperation(object item)
        {
            var dtFilterExpr = (DateTimeFilterExpression)item;
            return dtFilterExpr.Operation;
        }

        /// <summary>
        /// Pairs an operator with the list that created it, so a binding to one operator can still
        /// read the owning filter.
        /// </summary>
        internal sealed class FilterOperatorWrapper
        {
            public  readonly FilterOperator Operator;
            readonly internal FilterOperators Owner;
            public FilterOperatorWrapper(FilterOperator filterOperator, FilterOperators owner)
            {
                Operator=filterOperator;
                Owner = owner;
            }
        }

        /// <summary>
        /// Return a List of values that represent what type of comparison this filter make 
        /// E.g if the type of the filter's field is datetime then the FilterOperator is always "=" 
        /// So this method will return a list of friendlier named filter operators
        /// </summary>
        /// 
        internal sealed class FilterOperators:List<FilterOperatorWrapper>
        {
           public readonly Filter Filter;
           /// <summary>
           /// Like is offered only when the filter expression is a bare field whose type is string;
           /// a field wrapped in a system function never gets Like. A string field yields all 13
           /// operators, any other expression 12.
           /// </summary>
           public  FilterOperators(Filter filter)
            {
                var canUseLikeOperator = false;
                var functionField=filter.FilterExpression.InternalExpression as FunctionField;
                if (functionField!=null)
                {
                    canUseLikeOperator = functionField.Fld.TypeCode() == TypeCode.String;
                }
                this.Filter= filter;
                foreach (var filterOperator in DataFieldConverter._AllOperators)
                {
                    if (filterOperator==FilterOperator.Like && !canUseLikeOperator)
                        continue;
                    // Each wrapper gets this list as its owner, which the string branch of Convert
                    // relies on.
                    this.Add(new FilterOperatorWrapper(filterOperator,this));
                }
            }
        }

        /// <summary>
        /// One selectable form of a field: the field itself when Operation is null, or the field
        /// wrapped in a date-part function.
        /// </summary>
        sealed class DateTimeFilterExpression
        {
            public readonly FunctionField FilteredField; public readonly DateTimeFieldOperation? Operation;
            public DateTimeFilterExpression(FunctionField filteredField, DateTimeFieldOperation? operation)
            {
                FilteredField = filteredField; 
                Operation = operation;
            }
            public override string ToString()
            {
                if (Operation==null)
                {
                    return FilteredField.Fld.Name;
                }
                // The resource for the operation name is used as a format string with the field
                // name as argument {0}.
                return string.Format(global::TorriRa.Common.CommonResources.GetString("Designer.DataFilter.DateTime.FieldFmt."+Operation.Value.ToString()), FilteredField.Fld.Name);
            }
            internal string ToExpressionString()
            {
                if ( Operation==null)
                {
                    // For Operation Month the result is "=Month(" plus the field's source plus
                    // ")"; with no operation it is "=" plus the field's source.
                    return "=" + FilteredField.WriteSource();
                }
                return String.Format("={0}({1})", Operation.Value.ToString(), FilteredField.WriteSource());
            }
        }
        /// <summary>
        /// A bare field gives that field and no function. A system function gives the first
        /// FunctionField among its arguments and the function itself, whatever the function is.
        /// Anything else gives null for both outputs.
        /// </summary>
        internal static void GetFieldFromExpression(Expression expr,out RDL.FunctionField field,out RDL.FunctionSystem dateTimeExpr)
        {
            field = expr.InternalExpression as RDL.FunctionField;
            if (field != null)
            {
                dateTimeExpr = null;
                return;
            }
            var systemFunction = expr.InternalExpression as RDL.FunctionSystem;
            if (systemFunction!=null)
            {
                foreach (var item in systemFunction.Args)
                {
                    field=item as RDL.FunctionField;
                    if (field!=null)
                    {
                        dateTimeExpr = systemFunction;
                        return;
                    }
                }
            }
            field = null;
            dateTimeExpr = null;
        }
        internal static DataType? GetDataTypeFromExpression(Expression expr)
        {
            RDL.FunctionField field;RDL. FunctionSystem dateTimeExpr;
            GetFieldFromExpression(expr, out field, out dateTimeExpr);
            if (field != null)
            {
                // When a function wraps the field, the function's type code decides the data type,
                // so Month(dateField) is reported by the function's type rather than the field's.
                return dateTimeExpr != null
                           ? RDLUtil.ConvertToDataType(dateTimeExpr.TypeCode())
                           : RDLUtil.ConvertToDataType(field.Fld.TypeName);
            }
            return null;
        }
        /// <summary>
        /// The function name is compared case-sensitively with the enum member names; any other
        /// name, or a null function, gives null.
        /// </summary>
        internal static DateTimeFieldOperation? GetDateTimeFieldOperation(RDL.FunctionSystem systemFunction)
        {
            DateTimeFieldOperation? dtFieldOp=null;
            if (systemFunction!=null)
            {
                if (systemFunction.Func==DateTimeFieldOperation.Day.ToString())
                {
                    dtFieldOp=DateTimeFieldOperation.Day;
                }else if (systemFunction.Func == DateTimeFieldOperation.Month.ToString())
                {
                    dtFieldOp = DateTimeFieldOperation.Month;
                }else if (systemFunction.Func == DateTimeFieldOperation.Year.ToString())
                {
                    dtFieldOp = DateTimeFieldOperation.Year;
                }else if (systemFunction.Func == DateTimeFieldOperation.Weekday.ToString())
                {
                    dtFieldOp = DateTimeFieldOperation.Weekday;
                }
            }
            return dtFieldOp;
        }

        /// <summary>
        /// Never gets called.
        /// </summary>
        /// <param name="value"></param>
        /// <param name="targetType"></param>
        /// <param name="parameter"></param>
        /// <param name="culture"></param>
        /// <returns></returns>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
        /// <summary>
        /// If <paramref name="values"/> is an array containing a <see cref="Filter"/> 
        /// whose field is a <see cref="DateTime"/> , returns the third item,otherwise the second item.
        /// <para>To be used in disabling <see cref="Control"/> in <see cref="DataFilters"/> items</para> 
        /// </summary>
        /// <param name="values"></param>
        /// <param name="targetType"></param>
        /// <param name="parameter"></param>
        /// <param name="culture"></param>
        /// <returns></returns>
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // values must hold at least three items: the filter, the value to use normally and the
            // value to use for DateTime fields; a shorter array throws IndexOutOfRangeException.
            if (ReferenceEquals(this,MultiValueInstance))
            {
                var filter = values[0] as Filter;
                var booleanValue = values[1];
                var visibilityValue = values[2];
                if (filter!=null)
                {
                    RDL.FunctionField functionField;RDL. FunctionSystem dateTimeExpr;
                    GetFieldFromExpression(filter.FilterExpression, out functionField, out dateTimeExpr);
                    // The check uses the type code of the field found in the expression, even when
                    // a system function wraps it.
                    if (functionField!=null && functionField.Fld!=null &&
                        functionField.TypeCode() == TypeCode.DateTime)
                    {
                        return visibilityValue;
                    }
                }
                return booleanValue;


            }
            if (ReferenceEquals(this,DataFieldTooltipInstance))
            {
                // The whole values array is passed as the format arguments, so placeholder {0}
                // takes values[0], {1} takes values[1], and so on.
                return string.Format(global::TorriRa.Common.CommonResources.GetString("Designer.DataFilters.FieldTooltipFmt"),values);
            }
            // Any other instance returns the input array unchanged.
            return values;
        }

        /// <summary>
        /// Never gets called
        /// </summary>
        /// <param name="value"></param>
        /// <param name="targetTypes"></param>
        /// <param name="parameter"></param>
        /// <param name="culture"></param>
        /// <returns></returns>
        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
