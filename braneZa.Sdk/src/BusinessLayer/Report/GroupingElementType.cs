/*
 * Grouping kinds: generic, details, column, row, category and series.
 */
namespace TorriRa.BusinessLayer.Report
{
    public enum GroupingElementType { Grouping, DetailsGrouping, ColumnGrouping, RowGrouping, CategoryGrouping, SeriesGrouping };
}
