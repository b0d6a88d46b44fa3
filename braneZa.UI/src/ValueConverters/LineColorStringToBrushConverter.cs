using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;

namespace TorriRa.UI.ValueConverters
{
    /// <summary>
    /// Converts the RDL border colour of a line to the brush that strokes it; a line with no
    /// colour set is drawn black, the RDL default.
    /// </summary>
    public sealed class LineColorStringToBrushConverter : IValueConverter
    {
        public static readonly LineColorStringToBrushConverter Instance = new LineColorStringToBrushConverter();

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return ColorStringToBrushConverter.ToBrush(value) ?? Brushes.Black;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
