using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using TorriRa.UI.ReportControls;

namespace TorriRa.UI.ValueConverters
{
    /// <summary>
    /// Gives the RDL report item behind a selected report item control, whose size and position
    /// the size and position panel edits; any other element gives null.
    /// </summary>
    public sealed class FrameworkElementToResizableReportItemConverter : IValueConverter
    {
        public static readonly FrameworkElementToResizableReportItemConverter Instance = new FrameworkElementToResizableReportItemConverter();

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            IRdlReportItemControl reportItemCtrl = value as IRdlReportItemControl;
            if (reportItemCtrl == null || value is ReportRegionBase)
            {
                return null;
            }
            return reportItemCtrl.RdlReportItem;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
