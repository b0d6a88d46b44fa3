using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace TorriRa.UI.ValueConverters
{
    /// <summary>
    /// Shows report items that are hidden when the report runs (Hidden set to true or to an
    /// expression) half transparent on the design surface. Values: the Hidden expression source
    /// and the toggle item.
    /// </summary>
    public sealed class VisibilityToOpacityConverter : IMultiValueConverter
    {
        public static readonly VisibilityToOpacityConverter Instance = new VisibilityToOpacityConverter();

        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            string hidden = values != null && values.Length > 0 ? values[0] as string : null;
            bool isHidden = !string.IsNullOrEmpty(hidden) && !string.Equals(hidden.Trim(), bool.FalseString, StringComparison.OrdinalIgnoreCase);
            return isHidden ? 0.5 : 1.0;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
