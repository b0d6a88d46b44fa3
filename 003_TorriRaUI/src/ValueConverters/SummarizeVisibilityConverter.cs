using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using TorriRa.BusinessLayer.Report;

namespace TorriRa.UI.ValueConverters
{
    /// <summary>
    /// The Summarize menu is shown only for values that can be summarized: fields, summaries
    /// and running values.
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
                    case ExpressionSubType.Summary:
                    case ExpressionSubType.RunningValue:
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
