using TorriRa.BusinessLayer.Report;

namespace TorriRa.RDL
{
    /// <summary>
    /// Report item that groups other report items inside it, such as a rectangle or a list.
    /// </summary>
    public interface IRdlGrouping : IHasReportItems
    {
    }
}
