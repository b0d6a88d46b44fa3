using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;
using TorriRa.RDL;

namespace TorriRa.UI.ValueConverters
{
    /// <summary>
    /// Converts an RDL colour (a constant colour expression) to a brush. A colour that is not set,
    /// or that is computed by an expression, leaves the target at its default.
    /// </summary>
    public sealed class ColorStringToBrushConverter : IValueConverter
    {
        public static readonly ColorStringToBrushConverter Instance = new ColorStringToBrushConverter();

        internal static Brush ToBrush(object value)
        {
            RDLColor color = value as RDLColor;
            Expression<RDLColor> expression = value as Expression<RDLColor>;
            if (color == null && expression != null && expression.IsConstant() && !string.IsNullOrEmpty(expression.Source))
            {
                color = expression.Value;
            }
            if (color == null && value is string && ((string)value).Length > 0)
            {
                color = new RDLColor((string)value);
            }
            return color == null ? null : new SolidColorBrush(color.MediaColor);
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            Brush brush = ToBrush(value);
            return brush ?? DependencyProperty.UnsetValue;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
