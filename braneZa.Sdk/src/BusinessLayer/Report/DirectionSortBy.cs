/*
 * Sort direction, ascending or descending, with Ascending as the zero value.
 */
namespace TorriRa.BusinessLayer.Report
{
    public enum DirectionSortBy { Ascending, Descending }
}
