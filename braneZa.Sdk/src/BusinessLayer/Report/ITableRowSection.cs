/*
 * Report link that gives read-only access to a TableRows collection.
 */
namespace TorriRa.BusinessLayer.Report
{
    public interface ITableRowSection : IReportLink
    {
        #region Properties

        RDL.TableRows TableRows { get; }

        #endregion Properties
    }
}
