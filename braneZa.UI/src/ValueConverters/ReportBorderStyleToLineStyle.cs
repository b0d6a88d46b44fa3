using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;
using TorriRa.BusinessLayer.Report;
using TorriRa.RDL;

namespace TorriRa.UI.ValueConverters
{
    /// <summary>
    /// Converts an RDL border style to the dash pattern that strokes a line: dotted and dashed get
    /// their pattern, every other style a solid stroke.
    /// </summary>
    public sealed class ReportBorderStyleToLineStyle : IValueConverter
    {
        public static readonly ReportBorderStyleToLineStyle Instance = new ReportBorderStyleToLineStyle();

        /// <summary>
        /// The border type of a constant style expression, or of a BorderType value; null otherwise.
        /// </summary>
        internal static BorderType? ToBorderType(object value)
        {
            if (value is BorderType)
            {
                return (BorderType)value;
            }
            Expression<BorderType> expression = value as Expression<BorderType>;
            if (expression != null && expression.IsConstant() && !string.IsNullOrEmpty(expression.Source))
            {
                return expression.Value;
            }
            return null;
        }

        internal static DoubleCollection ToDashArray(BorderType? borderType)
        {
            switch (borderType)
            {
                case BorderType.Dotted:
                    return new DoubleCollection(new double[] { 1, 1 });
                case BorderType.Dashed:
                    return new DoubleCollection(new double[] { 4, 2 });
                default:
                    return new DoubleCollection();
            }
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return ToDashArray(ToBorderType(value));
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
