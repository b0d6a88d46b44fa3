using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using RdlTextDecoration = TorriRa.BusinessLayer.Report.TextDecoration;
using TorriRa.RDL;

namespace TorriRa.UI.ValueConverters
{
    /// <summary>
    /// Converts the RDL text decoration to WPF text decorations.
    /// </summary>
    public sealed class ReportTextDecorationConverter : IValueConverter
    {
        public static readonly ReportTextDecorationConverter Instance = new ReportTextDecorationConverter();

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            Expression<RdlTextDecoration> expression = value as Expression<RdlTextDecoration>;
            if (expression == null || !expression.IsConstant() || string.IsNullOrEmpty(expression.Source))
            {
                return null;
            }
            switch (expression.Value)
            {
                case RdlTextDecoration.Underline: return TextDecorations.Underline;
                case RdlTextDecoration.Overline: return TextDecorations.OverLine;
                case RdlTextDecoration.LineThrough: return TextDecorations.Strikethrough;
                default: return null;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
