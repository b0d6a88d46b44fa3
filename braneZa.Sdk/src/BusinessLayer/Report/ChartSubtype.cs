/*
 * Chart variants: plain, stacked, smooth, exploded, line forms, and stock forms ending in
 * Candlestick.
 */
namespace TorriRa.BusinessLayer.Report
{
    public enum ChartSubtype
    {
        #region Declarations

        Plain,
        Stacked,
        PercentStacked,
        Smooth,
        Exploded,
        Line,
        SmoothLine,
        HighLowClose,
        OpenHighLowClose,
        Candlestick

        #endregion Declarations
    } ;
}
