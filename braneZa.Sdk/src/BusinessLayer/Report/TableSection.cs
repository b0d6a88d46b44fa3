/*
 * Table sections in order: Header, Details and Footer.
 */
namespace TorriRa.BusinessLayer.Report
{
    public enum TableSection { Header, Details, Footer }
}
