/*
 * Report link exposing its Grouping and Sorting; CreateSorting builds one from an expression and
 * DeleteSorting removes it.
 */
namespace TorriRa.BusinessLayer.Report
{
    public interface ISortable : IReportLink
    {
        TorriRa.RDL.Grouping Grouping { get; }
        TorriRa.RDL.Sorting Sorting { get; }

        TorriRa.RDL.Sorting CreateSorting(TorriRa.RDL.Expression sortExpression);
        void DeleteSorting();
    }
}
