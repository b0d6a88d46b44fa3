/*
 * Kinds of named report element: report items, Grouping, DataSource, DataSet and ReportParameter.
 */
namespace TorriRa.BusinessLayer.Report
{
    public enum IdentifiableElementType
    {
        Textbox, Line, Rectangle, Image, Matrix, Table, Chart, List, Grouping, DataSource, DataSet, ReportParameter
    }
}
