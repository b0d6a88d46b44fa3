/*
 * Container contract that adds a read-only ReportItems collection to IReportItemContainer.
 */
namespace TorriRa.BusinessLayer.Report
{
    using TorriRa.RDL;

    public interface IHasReportItems : IReportItemContainer
    {
        #region Properties

        ReportItems ReportItems { get; }

        #endregion Properties
    }
}
