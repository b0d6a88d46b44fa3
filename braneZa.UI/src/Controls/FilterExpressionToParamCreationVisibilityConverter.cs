/*
 * Converts an RDL expression to Visible when its data type can be resolved from the expression,
 * and to Collapsed otherwise. This lets bindings show the parameter-creation element only for
 * typed expressions.
 */
using System;
using System.Windows.Data;
using RDL = TorriRa.RDL;
using UI = TorriRa.UI;
using System.Windows;
using System.Windows.Ink;
using System.Windows.Media.Effects;
using System.Globalization;

namespace TorriRa.UI.Controls
    {
    public sealed class FilterExpressionToParamCreationVisibilityConverter : IValueConverter
        {
        public static readonly IValueConverter Instance = new FilterExpressionToParamCreationVisibilityConverter();

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
            {
            RDL.Expression expr = value as RDL.Expression;
            if (null != expr)
                {
                if (UI.ValueConverters.DataFieldConverter.GetDataTypeFromExpression(expr).HasValue)
                    return Visibility.Visible;
                else
                    return System.Windows.Visibility.Collapsed;
                }
            // Values that are not expressions, including null, are returned unchanged rather than
            // as a Visibility.
            return value;
            }
        /// <summary>
        /// One-way only; converting back always throws.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
            {
            throw new NotSupportedException();
            }
        }
    }
