using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace TorriRa.UI.ValueConverters
{
    /// <summary>
    /// True when the bound value is set; used to enable buttons that act on a selection.
    /// </summary>
    public sealed class ValueIsNotNullConverter : IValueConverter
    {
        public static readonly ValueIsNotNullConverter Instance = new ValueIsNotNullConverter();

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value != null;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
