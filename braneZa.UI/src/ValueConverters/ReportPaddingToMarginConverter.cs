/*
 * Builds a Thickness from the four padding expressions of an RDL style, converting each constant
 * size with LengthUnitConverter.ConvertToDi. A side whose expression is missing, non-constant or
 * empty counts as zero.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using TorriRa.RDL;

namespace TorriRa.UI.ValueConverters
{
    /// <summary>
    /// Converts the padding of an RDL style to the padding of the control that shows the item.
    /// </summary>
    public sealed class ReportPaddingToMarginConverter : IValueConverter
    {
        public static readonly ReportPaddingToMarginConverter Instance = new ReportPaddingToMarginConverter();

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            TorriRa.RDL.Style style = value as TorriRa.RDL.Style;
            if (style == null)
            {
                // With no style there is no padding, so the content sits flush rather than
                // receiving an unset value.
                return new Thickness(0);
            }
            // Thickness takes left, top, right, bottom, which is why the sides are passed in this
            // order.
            return new Thickness(ToDi(style.PaddingLeft), ToDi(style.PaddingTop), ToDi(style.PaddingRight), ToDi(style.PaddingBottom));
        }

        private static double ToDi(Expression<RDLSize> padding)
        {
            if (padding == null || !padding.IsConstant() || string.IsNullOrEmpty(padding.Source))
            {
                return 0;
            }
            return LengthUnitConverter.ConvertToDi(padding.Value);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
