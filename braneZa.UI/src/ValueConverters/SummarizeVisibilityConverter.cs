using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using TorriRa.BusinessLayer.Report;

namespace TorriRa.UI.ValueConverters
{
    /// <summary>
    /// The Summarize menu is shown only for values that can be summarized: fields and
    /// summaries (a running value is a summary too).
    /// </summary>
    public sealed class SummarizeVisibilityConverter : IValueConverter
    {
        public static readonly SummarizeVisibilityConverter Instance = new SummarizeVisibilityConverter();

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is ExpressionSubType)
            {
                switch ((ExpressionSubType)value)
                {
                    case ExpressionSubType.Field:
                    case ExpressionSubType.SummaryField:
                        return Visibility.Visible;
                }
            }
            return Visibility.Collapsed;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
