/*
 * Two color kinds, WebColor as zero or CustomColor.
 */
namespace TorriRa.BusinessLayer.Report
{
    public enum RdlColorType  { WebColor, CustomColor };
}
