/*
 * Gives true for a null bound value and false otherwise, the inverse of ValueIsNotNullConverter.
 * One static Instance is exposed for bindings, and converting back is not supported.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace TorriRa.UI.ValueConverters
{
    /// <summary>
    /// True when the bound value is not set.
    /// </summary>
    public sealed class ValueIsNullConverter : IValueConverter
    {
        public static readonly ValueIsNullConverter Instance = new ValueIsNullConverter();

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // DependencyProperty.UnsetValue is not null, so an unresolved binding gives false
            // here.
            return value == null;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
