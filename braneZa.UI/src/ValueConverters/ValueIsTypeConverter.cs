/*
 * Gives true when the bound value is an instance of T, including subclasses and implementations of
 * T. Null always gives false, even when T is a reference or nullable type. Each closed T has its
 * own static Instance.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace TorriRa.UI.ValueConverters
{
    /// <summary>
    /// True when the bound value is a T.
    /// </summary>
    public sealed class ValueIsTypeConverter<T> : IValueConverter
    {
        public static readonly ValueIsTypeConverter<T> Instance = new ValueIsTypeConverter<T>();

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value is T;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
