using System.Data.Common;
using TorriRa.BusinessLayer.DataAccess;
using TorriRa.BusinessLayer.DataAccess.Sql;

namespace TorriRa.RDLReportEngine.DataAccess {
    /// <summary>
    /// base class for SQL providers, such as Microsoft SQL Server, Oracle, MySQL, SQL Lite, etc. 
    /// </summary>
    /// <seealso cref="SqlServerSqlProvider" />
    public abstract class SqlProviderImpl : SqlProvider {
        /// <summary>
        /// Set once in the constructor; Provider has no setter.
        /// </summary>
        private DbDataProvider _provider;

        public abstract override SqlBuilder GetSqlBuilder();
        public abstract override SqlParser GetSqlParser();

        /// <summary>
        /// Internal, so only types in this assembly can derive from it.
        /// </summary>
        internal SqlProviderImpl(DbDataProvider provider) {
            _provider = provider;
        }

        public DbDataProvider Provider {
            [System.Diagnostics.DebuggerStepThrough]
            get {
                return _provider;
            }
        }
    }
}
