/*
 * Legend placement; RightTop comes first, so it is the zero value.
 */
namespace TorriRa.BusinessLayer.Report
{
    public enum LegendPosition
    {
        RightTop, TopLeft, TopCenter, TopRight, LeftTop, LeftCenter, LeftBottom, RightCenter, RightBottom, BottomRight, BottomCenter, BottomLeft
    }
}
