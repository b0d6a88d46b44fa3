/*
 * Data label placement: Auto, Center, or one of eight compass positions.
 */
namespace TorriRa.BusinessLayer.Report
{
    public enum DataLabelPosition
    {
        Auto, Top, TopLeft, TopRight, Left, Center, Right, BottomRight, Bottom, BottomLeft
    }
}
