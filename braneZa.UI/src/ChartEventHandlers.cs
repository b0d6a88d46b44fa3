namespace TorriRa.UI
{
    /// <summary>
    /// Handles a request to change the quick layout of a chart.
    /// </summary>
    public delegate void ChangeChartQuickLayoutEventHandler( object sender, ChartQuickLayoutEventArgs e );

    /// <summary>
    /// Handles a request to change the quick style of a chart.
    /// </summary>
    public delegate void ChangeChartQuickStyleEventHandler( object sender, ChartQuickStyleEventArgs e );

    /// <summary>
    /// Handles a change of the selected chart sub part.
    /// </summary>
    public delegate void ChartSelectedSubPartChangedEventHandler( object sender, ChartSelectedSubPartChangedEventArgs e );

    /// <summary>
    /// Handles a change of the set of chart sub parts.
    /// </summary>
    public delegate void ChartSubPartsChangedEventHandler( object sender, ChartSubPartsChangedEventArgs e );
}
