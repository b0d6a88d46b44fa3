/*
 * The nine chart families, from Column and Bar through Pie to Stock.
 */
namespace TorriRa.BusinessLayer.Report
{
    public enum ChartType
    {
        Column, Bar, Line, Pie, Scatter, Bubble, Area, Doughnut, Stock
    }
}
