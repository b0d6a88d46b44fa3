using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using TorriRa.BusinessLayer.Report;

namespace TorriRa.UI.ValueConverters
{
    /// <summary>
    /// A text box can be typed into only while it holds plain text; any other content (a field,
    /// a summary, an expression) is edited through its dialogs.
    /// </summary>
    public sealed class TextboxIsReadonlyConverter : IValueConverter
    {
        public static readonly TextboxIsReadonlyConverter Instance = new TextboxIsReadonlyConverter();

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value is ExpressionSubType && (ExpressionSubType)value != ExpressionSubType.Text;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
