/*
 * Source kinds External, Embedded and Database, the same names as ImageSource.
 */
namespace TorriRa.BusinessLayer.Report
{
    public enum Source { External, Embedded, Database }
}
