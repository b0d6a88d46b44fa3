/*
 * Table group section: Header or Footer.
 */
namespace TorriRa.BusinessLayer.Report
{
    public enum TableGroupSection { Header, Footer }
}
