/*
 * Gives each provider instance one lazily created SqlBuilderImpl and one SqlParserImpl, both built
 * under a double-checked lock on one lock object, so every table and parameter collection reached
 * through GetSqlBuilder works against the same builder.
 */
using TorriRa.BusinessLayer.DataAccess;
using TorriRa.BusinessLayer.DataAccess.Sql;
using TorriRa.Logging;

namespace TorriRa.RDLReportEngine.DataAccess {
    /// <summary>
    /// Supports OleDb connections which support the [ ] style quoting with support for parameters (@aaaa)
    /// </summary>
    /// <seealso cref="OdbcSqlProvider" />
    /// <seealso cref="OleDbSqlProvider" />
    public class SqlServerSqlProvider : SqlProviderImpl {
        private SqlBuilder _builder;
        private SqlParserImpl _parser;
        private object _locker = new object();

        public SqlServerSqlProvider(DbDataProvider provider)
            : base(provider) {
        }

        /// <summary>
        /// The unlocked null check keeps later calls lock-free; the second check inside the lock
        /// stops two racing callers from each creating a builder.
        /// </summary>
        public override SqlBuilder GetSqlBuilder() {
            if (_builder == null) {
                lock (_locker) {
                    if (_builder == null) {
                        _builder = new SqlBuilderImpl(this);
                    }
                }
            }
            return _builder;
        }

        public override SqlParser GetSqlParser() {
            if (_parser == null) {
                lock (_locker) {
                    if (_parser == null) {
                        _parser = new SqlParserImpl();
                    }
                }
            }
            return _parser;
        }
    }
}
