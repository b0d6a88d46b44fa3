/*
 * Links a control to its RDL report item and an optional minimum size.
 */
using TorriRa.RDL;

namespace TorriRa.UI.ReportControls
{
    public interface IRdlReportItemControl
    {
        ReportItem RdlReportItem { get; }
        double? MinHeightInDiUnits { get; }
        double? MinWidthInDiUnits { get; }
    }
}
