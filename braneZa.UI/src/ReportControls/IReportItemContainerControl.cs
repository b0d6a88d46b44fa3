/*
 * Describes controls that host report items. They expose the item collection, the parent as a
 * multi-item or single-item host, the RDL container, and a map from each report item to its
 * element. The enum lists three hosting behaviours.
 */
using TorriRa.BusinessLayer.Report;
using TorriRa.RDL;
using System.Windows;
using System.Collections.Generic;

namespace TorriRa.UI.ReportControls
{
    public enum ReportItemsHostBehavior
    {
        MultipleChild,
        SingleChild,
        GroupingContainer,
    }

    public interface IReportItemContainerControl
    {
        ReportItems ReportItemCollection { get; }
        IHasReportItems MultiReportItemParent { get; }
        RDLOneItemContainer SingleReportItemParent { get; }
        IReportItemContainer RDLContainer { get; }

        Dictionary<ReportItem, FrameworkElement> ReportItemToControlMap { get; }
    }
}
