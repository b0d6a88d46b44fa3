/*
 * Lets a child control reach the report control that owns it.
 */
namespace TorriRa.UI.ReportControls
{
    public interface IRdlReportChildControl
    {
        ReportControl OwnerReportControl { get; }
    }
}
