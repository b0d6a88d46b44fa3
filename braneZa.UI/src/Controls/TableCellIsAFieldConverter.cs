using System;
using System.Windows.Data;
using TorriRa.RDL;
using TorriRa.BusinessLayer.Report;

namespace TorriRa.UI.Controls
{
    /// <summary>
    /// Converter that takes a Textbox and determines if it's a field or not as a boolean
    /// </summary>
    public class TableCellIsAFieldConverter : IValueConverter
    {
        /// <summary>
        /// Shared instance for XAML static references.
        /// </summary>
        public static TableCellIsAFieldConverter Instance = new TableCellIsAFieldConverter();

        /// <summary>
        /// Converts a Textbox to a boolean
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            TableCell tableCell = value as TableCell;
            if (tableCell != null)
            {
                Textbox parentTextbox = tableCell.ReportItem as Textbox;
                if (parentTextbox != null && parentTextbox.SubType == ExpressionSubType.Field)
                    return true;
            }
            return false;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
