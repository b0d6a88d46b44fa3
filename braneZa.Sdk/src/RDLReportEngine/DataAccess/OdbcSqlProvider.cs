using TorriRa.BusinessLayer.DataAccess;

namespace TorriRa.RDLReportEngine.DataAccess {
    /// <summary>
    /// Odbc style column quoting with support for standard parameters (?)
    /// </summary>
    /// <seealso cref="OleDbSqlProvider" />
    /// <seealso cref="SqlServerSqlProvider" />
    public class OdbcSqlProvider : SqlServerSqlProvider {
        /// <summary>
        /// Adds nothing, so it behaves like SqlServerSqlProvider; parameter markers follow the
        /// schema provider's format.
        /// </summary>
        public OdbcSqlProvider(DbDataProvider provider)
            : base(provider) {
        }
    }
}
