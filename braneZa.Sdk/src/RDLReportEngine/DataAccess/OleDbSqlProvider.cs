using TorriRa.BusinessLayer.DataAccess;

namespace TorriRa.RDLReportEngine.DataAccess {
    /// <summary>
    /// OleDb style column quoting with support for standard parameters (?)
    /// </summary>
    /// <seealso cref="OdbcSqlProvider" />
    /// <seealso cref="SqlServerSqlProvider" />
    public class OleDbSqlProvider : SqlServerSqlProvider {
        /// <summary>
        /// Adds nothing, so it behaves like SqlServerSqlProvider; parameter markers follow the
        /// schema provider's format.
        /// </summary>
        public OleDbSqlProvider(DbDataProvider provider)
            : base(provider) {
        }
    }
}
