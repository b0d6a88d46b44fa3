using System.Windows;
using System.Windows.Media;

using TorriRa.RDL;
using TorriRa.UI.ReportControls;

namespace TorriRa.UI.InteractionLogic
{
    /// <summary>
    /// Where a report item control sits in the report: its region, and whether it fills a table
    /// or matrix cell.
    /// </summary>
    public static class InteractionLogicUtils
    {
        /// <summary>
        /// The region (body, page header or footer) that holds the element, or null when the
        /// element is in none.
        /// </summary>
        public static ReportRegionBase DetermineParentRegion(FrameworkElement element)
        {
            DependencyObject current = element;
            while (current != null)
            {
                ReportRegionBase region = current as ReportRegionBase;
                if (region != null)
                {
                    return region;
                }
                current = VisualTreeHelper.GetParent(current);
            }
            return null;
        }

        /// <summary>
        /// True when the item is the content of a table or matrix cell: its parent collection
        /// belongs to a one-item container.
        /// </summary>
        public static bool IsInTableMatrixCell(IRdlReportItemControl reportItemCtrl)
        {
            ReportItem rdlReportItem = reportItemCtrl == null ? null : reportItemCtrl.RdlReportItem;
            return rdlReportItem != null
                && rdlReportItem.ParentElement != null
                && rdlReportItem.ParentElement.ParentElement is RDLOneItemContainer;
        }
    }
}
