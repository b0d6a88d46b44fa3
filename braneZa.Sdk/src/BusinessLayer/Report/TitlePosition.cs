/*
 * Title alignment: Center as zero, Near or Far.
 */
namespace TorriRa.BusinessLayer.Report
{
    public enum TitlePosition { Center, Near, Far }
}
