/*
 * Report region with report items and a read-only RDLSize Height.
 */
namespace TorriRa.BusinessLayer.Report
{
    using TorriRa.RDL;

    public interface IRdlReportRegion : IHasReportItems, IReportItemContainer
    {
        #region Properties

        RDLSize Height { get; }

        #endregion Properties
    }
}
