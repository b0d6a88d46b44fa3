/*
 * Declares three callback signatures for the controls layer: a field-filter request, a
 * filter-value parameter toggle that returns success, and a nullable checked-state update.
 */
using TorriRa.RDL;

namespace TorriRa.UI.Controls
{
    public delegate void RequestingFieldFilterHandler(object sender, RequestingFieldFilterEventArgs args);

    public delegate bool TrySetIsFilterValueReportParameterHandler(Filter filter, int fvIdx, bool newValue, ReportParameter parameterToUse);

    internal delegate bool? UpdateItemIsCheckedCallback(object columnInfo, bool? isFiltered);
}
