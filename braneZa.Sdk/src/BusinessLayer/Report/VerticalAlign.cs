/*
 * Vertical alignment: Top, Middle or Bottom.
 */
namespace TorriRa.BusinessLayer.Report
{
    public enum VerticalAlign
    {
        Top, Middle, Bottom
    }
}
