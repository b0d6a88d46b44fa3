using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using TorriRa.BusinessLayer.Report;
using TorriRa.RDL;

namespace TorriRa.UI.ValueConverters
{
    /// <summary>
    /// Converts the RDL text alignment to a WPF text alignment; General aligns left.
    /// </summary>
    public sealed class ReportTextAlignmentConverter : IValueConverter
    {
        public static readonly ReportTextAlignmentConverter Instance = new ReportTextAlignmentConverter();

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            Expression<TextAlign> expression = value as Expression<TextAlign>;
            if (expression == null || !expression.IsConstant() || string.IsNullOrEmpty(expression.Source))
            {
                return TextAlignment.Left;
            }
            switch (expression.Value)
            {
                case TextAlign.Center: return TextAlignment.Center;
                case TextAlign.Right: return TextAlignment.Right;
                default: return TextAlignment.Left;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
