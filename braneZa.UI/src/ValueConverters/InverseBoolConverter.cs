/*
 * Serves as a single shared instance for bindings that need the opposite of a boolean. Both
 * directions use the same test, so any value that is not a bool, null included, counts as false
 * and comes out true.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace TorriRa.UI.ValueConverters
{
    /// <summary>
    /// Negates a boolean, both ways.
    /// </summary>
    public sealed class InverseBoolConverter : IValueConverter
    {
        public static readonly InverseBoolConverter Instance = new InverseBoolConverter();

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return !(value is bool && (bool)value);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return !(value is bool && (bool)value);
        }
    }
}
