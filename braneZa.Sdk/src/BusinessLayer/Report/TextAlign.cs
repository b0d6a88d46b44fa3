/*
 * Horizontal text alignment, with General as zero, then Left, Center and Right.
 */
namespace TorriRa.BusinessLayer.Report
{
    public enum TextAlign
    {
        General, Left, Center, Right
    }
}
