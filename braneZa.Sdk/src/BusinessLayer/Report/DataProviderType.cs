/*
 * Data provider kinds, from SQL and OLEDB variants to ODBC, ORACLE, DB2 and XML.
 */
namespace TorriRa.BusinessLayer.Report
{
    public enum DataProviderType
    {
        SQL, OLEDB_MD, OLEDB, ODBC, ORACLE, DB2, XML
    }
}
