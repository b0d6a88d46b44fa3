/*
 * Three layout options: Column, Row or Table.
 */
namespace TorriRa.BusinessLayer.Report
{
    public enum Layout { Column, Row, Table }
}
