/*
 * Filter operators: comparisons, Like, top or bottom N and percent, In, and Between.
 */
namespace TorriRa.BusinessLayer.Report
{
    public enum FilterOperator 
    {
        Equal, Like, NotEqual, GreaterThan, GreaterThanOrEqual, LessThan, LessThanOrEqual, TopN, BottomN, TopPercent, BottomPercent, In, Between
    }
}
