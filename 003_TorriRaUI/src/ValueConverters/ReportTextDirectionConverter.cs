using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using TorriRa.BusinessLayer.Report;
using TorriRa.RDL;

namespace TorriRa.UI.ValueConverters
{
    /// <summary>
    /// Converts the RDL text direction to the flow direction of a text box's document.
    /// </summary>
    public sealed class ReportTextDirectionConverter : IValueConverter
    {
        public static readonly ReportTextDirectionConverter Instance = new ReportTextDirectionConverter();

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            Expression<Direction> expression = value as Expression<Direction>;
            if (expression == null || !expression.IsConstant() || string.IsNullOrEmpty(expression.Source))
            {
                return FlowDirection.LeftToRight;
            }
            return expression.Value == Direction.RightToLeft ? FlowDirection.RightToLeft : FlowDirection.LeftToRight;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
