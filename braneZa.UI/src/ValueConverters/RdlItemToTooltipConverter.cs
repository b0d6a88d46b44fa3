using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using System.Text;
using TorriRa.RDL;
using TorriRa.UI.ReportControls;

namespace TorriRa.UI.ValueConverters
{
    /// <summary>
    /// Builds a report item's tooltip: its kind and name on the first line, then each further
    /// bound value (the text box's content kind or the data region's dataset, and the format)
    /// that is set. The report item comes as the converter parameter.
    /// </summary>
    public sealed class RdlItemToTooltipConverter : IMultiValueConverter
    {
        public static readonly RdlItemToTooltipConverter Instance = new RdlItemToTooltipConverter();

        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            StringBuilder tooltip = new StringBuilder();
            ReportItem reportItem = parameter as ReportItem;
            if (reportItem != null)
            {
                tooltip.Append(ReportItemHelper.ReportItemToLocalizedTypeString(reportItem)).Append(": ");
            }
            if (values != null)
            {
                for (int i = 0; i < values.Length; i++)
                {
                    object value = values[i];
                    if (value == null || value == DependencyProperty.UnsetValue)
                        continue;
                    string text = value.ToString();
                    if (text.Length == 0)
                        continue;
                    if (i > 0)
                        tooltip.AppendLine();
                    tooltip.Append(text);
                }
            }
            return tooltip.ToString();
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
