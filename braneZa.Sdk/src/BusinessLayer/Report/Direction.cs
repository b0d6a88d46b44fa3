/*
 * Two-valued text direction setting: left-to-right or right-to-left.
 */
namespace TorriRa.BusinessLayer.Report
{
    public enum Direction { LeftToRight, RightToLeft }
}
