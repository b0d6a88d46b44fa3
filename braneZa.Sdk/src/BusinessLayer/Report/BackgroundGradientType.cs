namespace TorriRa.BusinessLayer.Report
{
    /// <summary>
    /// Direction of a background gradient.
    /// </summary>
    public enum BackgroundGradientType
    {
        None, LeftRight, TopBottom, Center, DiagonalLeft, DiagonalRight, HorizontalCenter, VerticalCenter, PassThroughCenter
    };
}
