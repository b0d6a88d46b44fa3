using System;
using System.Windows.Data;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Drawing;
using System.Drawing.Imaging;
using System.Windows;
using System.Windows.Media.Imaging;
using System.Linq;
using System.Text;
using System.Windows.Controls;
using TorriRa.RDL;
using TorriRa.BusinessLayer.Report;
using TorriRa.Common;
using TorriRa.UI.WizardPanes.QueryBuilder;
using TorriRa.BusinessLayer.DataAccess.Sql;
using TorriRa.UI.Properties;
using Expression = TorriRa.RDL.Expression;

namespace TorriRa.UI.ValueConverters
{
    /// <summary>
    /// Use this class to convert a non-null condition to an image.  It's useful when used by TextBoxes, with
    /// the image modeled as the control's icon.  If null, there's no image, and an image exists otherwise.
    /// An example is a query parameter.
    /// </summary>
    public class NullConditionToImageConverter : IValueConverter
    {
        /// <summary>
        /// Shows the data field filter image for non-null values only.
        /// </summary>
        public static readonly NullConditionToImageConverter OnlyImageForNonNull =
            new NullConditionToImageConverter(Resources.DataFieldFilter, null);

        private BitmapImage _imgForNonNull;
        private BitmapImage _imgForNull;

        /// <summary>
        /// Creates the converter from the images for non-null and null values.  Either may be null.
        /// </summary>
        /// <param name="imageForNonNull">The image returned for non-null values.</param>
        /// <param name="imageForNull">The image returned for null values.</param>
        public NullConditionToImageConverter(Bitmap imageForNonNull, Bitmap imageForNull)
        {
            // The images are converted once here, so every Convert call returns the same
            // BitmapImage instance.
            if (imageForNonNull != null)
            {
                _imgForNonNull = CommonTools.ConvertWin32ImageToWPF(imageForNonNull, ImageFormat.Png);
            }

            if (imageForNull != null)
            {
                _imgForNull = CommonTools.ConvertWin32ImageToWPF(imageForNull, ImageFormat.Png);
            }
        }

        #region IValueConverter Members

        /// <summary>
        /// Returns the corresponding image based on whether the value is null or not.  You
        /// do not have to pass in any images.
        /// </summary>
        /// 
        /// <param name="value">
        /// The object from which to determine what image to return.  If it's null, value returns the
        /// image for null, given to the constructor.  Otherwise, value returns the image
        /// for non-null, given to the constructor.
        /// </param>
        /// 
        /// <param name="culture">
        /// Not supported.
        /// </param>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Any non-null value counts, including an empty string or zero.
            if (value != null)
            {
                return _imgForNonNull;
            }
            else
            {
                // Null when no null image was given, which shows as no icon.
                return _imgForNull;
            }
        }

        /// <summary>
        /// Not supported.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }

        #endregion
    }

    /// <summary>
    /// A converter used to convert a query data type to it's corresponding icon.  This is used
    /// by the query builder control in the select data source wizard.  Query data types are objects
    /// such as tables, views, and stored procedures.
    /// </summary>
    public class QueryDataTypeToImageConverter : IValueConverter
    {
        public static readonly IValueConverter Instance = new QueryDataTypeToImageConverter();

        #region IValueConverter Members

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            Bitmap img = null;

            // Matching uses reference identity with the static QueryDataType instances, so an
            // equal but separate object falls back to the placeholder icon. A non-QueryDataType
            // value makes the cast throw.
            QueryDataType type = (QueryDataType)value;

            if (ReferenceEquals(type, QueryDataType.Tables))
            {
                img = Resources.Tables16x16;
            }
            else if (ReferenceEquals(type, QueryDataType.Views))
            {
                img = Resources.Views16x16;
            }
            else if (ReferenceEquals(type, QueryDataType.StoredProcedures))
            {
                img = Resources.StoredProcedures16x16;
            }
            else if (ReferenceEquals(type, QueryDataType.TableFunctions))
            {
                img = Resources.TableFunctions16x16;
            }
            else
            {
                img = Resources.IconPlaceholder16x16;
            }

            // A new WPF image is built on every call, not cached as in
            // NullConditionToImageConverter.
            return CommonTools.ConvertWin32ImageToWPF(img, ImageFormat.Png);
        }

        /// <summary>
        /// Not supported.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }

        #endregion
    }

    public class SqlRelationTypeToTextConverter : IValueConverter
    {
        public static readonly IValueConverter Instance = new SqlRelationTypeToTextConverter();

        #region IValueConverter Members

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Returns null for a number that is not a named RelationType member.
            return Enum.GetName(typeof(RelationType), value);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }

        #endregion
    }

    public class SqlJoinTypeToDisplayNameConverter : IValueConverter
    {
        public static readonly IValueConverter Instance = new SqlJoinTypeToDisplayNameConverter();

        #region IValueConverter Members

        /// <summary>
        /// Maps a JoinType to its display name. Null or an empty string both give null, and any
        /// other non-JoinType value makes the cast throw.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // This handles converting the null text string to null, which is a ComboxBox
            // behavior when using Text.  When the SelectedValueProperty returns null, the combobox
            // puts an empty string into the SelectedValue property.  This must be converted back
            // to null to indicate the null selection.
            if (value == null)
            {
                return null;
            }
            else
            {
                string str = value as string;

                // An empty string must be caught here, because the cast to JoinType below would
                // throw on it.
                if ((str != null) && (String.Empty.Equals(str)))
                {
                    return null;
                }
            }

            JoinType joinType = (JoinType)value;
            string val = null;

            switch (joinType)
            {
                case JoinType.CrossJoin:
                    val = "Cross Join";
                    break;
                case JoinType.FullOuter:
                    val = "Full Outer Join";
                    break;
                case JoinType.InnerJoin:
                    val = "Inner Join";
                    break;
                case JoinType.LeftOuter:
                    val = "Left Outer Join";
                    break;
                case JoinType.RightOuter:
                    val = "Right Outer Join";
                    break;
                default:
                    // A JoinType value outside the listed cases shows as null.
                    val = null; // This should never happen.
                    break;
            }

            return val;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
        #endregion
    }

    internal class SummarizeMenuItemHeaderConverter : IValueConverter
    {
        internal static readonly IValueConverter Instance = new SummarizeMenuItemHeaderConverter();

        #region IValueConverter Members

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A null value or one of another type takes the same text as Field, so "convert to
            // summary" is the fallback.
            if (value is ExpressionSubType)
            {
                ExpressionSubType ea = (ExpressionSubType)value;

                switch (ea)
                {
                    case ExpressionSubType.SummaryField:
                        return CommonResources.GetString("Designer.Textbox.ChangeTheSummary");
                    case ExpressionSubType.Field:
                        return CommonResources.GetString("Designer.Textbox.ConvertToSummary");
                }
            }

            return CommonResources.GetString("Designer.Textbox.ConvertToSummary");
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }

        #endregion
    }

    internal class SummaryFunctionConverter : IMultiValueConverter
    {
        internal static readonly IMultiValueConverter Instance = new SummaryFunctionConverter();
        #region IMultiValueConverter Members

        /// <summary>
        /// Expects at least three values in a fixed order: the Expression, its ExpressionSubType,
        /// and the click handler. Unset or reordered bindings make a cast fail.
        /// </summary>
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            Expression expr = (Expression)values[0];
            ExpressionSubType et = (ExpressionSubType)values[1];
            RoutedEventHandler evt = (RoutedEventHandler)values[2];
            // Only these sub-types get a menu; every other sub-type gives null, so no items are
            // shown.
            switch (et)
            {
                case ExpressionSubType.Field:
                case ExpressionSubType.SummaryField:
                    List<string> list = expr.AggregateFunctionsList;
                    IList<MenuItem> menuItemList = new List<MenuItem>(list.Count);
                    foreach (string agg in list)
                    {
                        MenuItem mi = new MenuItem();
                        // Tag and Header both carry the function name, so the shared click handler
                        // can read which function was chosen from the Tag.
                        mi.Tag = agg;
                        mi.Header = agg;

                        // Each item gets its own subscription to the same handler; a null handler
                        // leaves the items without a click action.
                        mi.Click += evt;
                        menuItemList.Add(mi);
                    }
                    return menuItemList;
                default:
                    return null;
            }
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }

        #endregion
    }

    /// <summary>
    /// Converts two TableRows to a combined list of rows, or a single TableGroup or TableRow to
    /// a string to be used in a drop down list.  This can be used for both headers
    /// and group headers.
    /// </summary>
    public class TableGroupControlConverter : IMultiValueConverter
    {
        /// <summary>
        /// Gets a <see cref="TableGroupControlConverter"/> that can be used for both headers and group headers.
        /// </summary>
        public static readonly TableGroupControlConverter Instance = new TableGroupControlConverter();

        #region IMultiValueConverter Members

        /// <summary>
        /// Converts two TableRows to an IEnumerable of their rows, or a single
        /// TableGroup or TableRow to its display name.
        /// </summary>
        /// <param name="values">Either two TableRows, or a single TableGroup or TableRow.</param>
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // Both collections must be TableRows and the binding must ask for an IEnumerable;
            // otherwise the call falls through to the single-value handling below.
            if ((targetType == typeof(IEnumerable)) &&
                (values.Length == 2) &&
                (values[0] is TableRows) &&
                (values[1] is TableRows))
            {

                TableRows firstRows = (TableRows)values[0];
                TableRows secondRows = (TableRows)values[1];

                // Capacity is the sum of both counts, so two sections of 2 and 3 rows give a list
                // of 5 with no regrowth.
                List<TableRow> result = new List<TableRow>(firstRows.Count +secondRows.Count);

                // The first collection's rows come first and keep their order, followed by the
                // second's, so the order of the two bindings decides the order of the combined
                // list.
                foreach (TableRow tableRow in firstRows)
                {
                    result.Add(tableRow);
                }

                foreach (TableRow tableRow in secondRows)
                {
                    result.Add(tableRow);
                }

                return result;
            }

            // A single bound value that is a TableGroup becomes a group header; any other single
            // value is tried as a TableRow, and a value of neither type gives null.
            if (values.Length == 1)
            {
                if (values[0] is TableGroup)
                {
                    return ConvertFromGroupToHeader(values[0], targetType, parameter, culture);
                }

                return ConvertTableRowToString(values[0], targetType, parameter, culture);
            }

            // Two values that are not both TableRows, or any count other than one or two, give
            // null.
            return null;
        }

        #region TableGroupNameOfControlConverter

        #region GetGroupingName

        /// <summary>
        /// Returns the grouping's display name, or its first group expression if it has none.
        /// </summary>
        public static string GetGroupingName(Grouping grouping)
        {
            if (grouping == null)
            {
                return null;
            }

            string displayName = grouping.DisplayName;

            if (String.IsNullOrEmpty(displayName))
            {
                // When there is no display name, the grouping must have at least one group
                // expression, or indexing the first one throws.
                return grouping.GroupExpressions[0].ToString();
            }

            return displayName;
        }
        #endregion

        /// <summary>
        /// Converts from the given input to a string to be used in a group header.
        /// </summary>
        private string ConvertFromGroupToHeader(Object groupOrRow, Type targetType, object parameter, CultureInfo culture)
        {

            // Only a string target is handled; the header text cannot be used as a non-string
            // value.
            if ((targetType == typeof(string)) &&
                (groupOrRow is TableGroup))
            {

                // This is cast so we can use it to find our index.

                TableGroup group = (TableGroup)groupOrRow;

                // We must get the group's index in it's parent collection.

                TableGroups parentGroups = (TableGroups)group.ParentElement;

                // IndexOf is zero-based, so the first group in its parent shows as 1. A group
                // missing from its parent gives -1, which would show as 0.
                int index = parentGroups.IndexOf(group) + 1;

                return String.Format(
                    CommonResources.GetString("Designer.TableGroupControl.GroupFormat"),
                    index.ToString(),
                    GetGroupingName(group.Grouping));
            }

            return null;
        }

        #endregion

        #region TableRowNameOfControlConverter

        #region ConvertTableRowToString

        /// <summary>
        /// Builds the row's display text, numbered within its own section and worded as a header
        /// row or a footer row.
        /// </summary>
        private string ConvertTableRowToString(Object groupOrRow, Type targetType, object parameter, CultureInfo culture)
        {

            if ((targetType == typeof(string)) &&
                (groupOrRow is TableRow))
            {

                // This is cast so we can use it to find our index.

                TableRow row = (TableRow)groupOrRow;

                // We must get the row's index in it's parent collection.

                ITableRowSection rows = (ITableRowSection)row.ParentElement.ParentElement;

                // The row's parent element's parent must implement ITableRowSection, or the cast
                // throws. The number is one-based within that section, so the second row shows as
                // 2.
                int index = rows.TableRows.IndexOf(row) + 1;

                // Any section that is not a Header is labelled as a footer.
                string suffix = "Designer.TableGroupControl.FooterRow";

                if (rows is Header)
                {
                    suffix = "Designer.TableGroupControl.HeaderRow";
                }

                return String.Format(
                    CommonResources.GetString(suffix),
                    index.ToString());
                
            }

            return null;
        }

        #endregion

        #endregion


        #region Non-Implemented MultiValueConverter Members

        /// <summary>
        /// Not supported.
        /// </summary>
        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture) { throw new NotSupportedException(); }

        #endregion

        #endregion
    }
}
