using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using TorriRa.BusinessLayer.Report;
using TorriRa.RDL;

namespace TorriRa.UI.ValueConverters
{
    /// <summary>
    /// Converts the RDL vertical alignment to a WPF vertical alignment.
    /// </summary>
    public sealed class ReportVerticalAlignmentConverter : IValueConverter
    {
        public static readonly ReportVerticalAlignmentConverter Instance = new ReportVerticalAlignmentConverter();

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            Expression<VerticalAlign> expression = value as Expression<VerticalAlign>;
            if (expression == null || !expression.IsConstant() || string.IsNullOrEmpty(expression.Source))
            {
                return VerticalAlignment.Top;
            }
            switch (expression.Value)
            {
                case VerticalAlign.Middle: return VerticalAlignment.Center;
                case VerticalAlign.Bottom: return VerticalAlignment.Bottom;
                default: return VerticalAlignment.Top;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
