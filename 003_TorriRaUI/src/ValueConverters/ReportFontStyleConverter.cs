using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using TorriRa.RDL;

namespace TorriRa.UI.ValueConverters
{
    /// <summary>
    /// Converts the RDL font style to a WPF font style.
    /// </summary>
    public sealed class ReportFontStyleConverter : IValueConverter
    {
        public static readonly ReportFontStyleConverter Instance = new ReportFontStyleConverter();

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            Expression<BusinessLayer.Report.FontStyle> expression = value as Expression<BusinessLayer.Report.FontStyle>;
            if (expression == null || !expression.IsConstant() || string.IsNullOrEmpty(expression.Source))
            {
                return FontStyles.Normal;
            }
            return expression.Value == BusinessLayer.Report.FontStyle.Italic ? FontStyles.Italic : FontStyles.Normal;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
