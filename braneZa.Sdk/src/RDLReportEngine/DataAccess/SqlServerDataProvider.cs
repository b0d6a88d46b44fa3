/*
 * Connects report data access to SQL Server by extending the shared database provider base class.
 * It reports the SQL provider type, and says it can list servers and databases but not providers.
 * GetServers finds visible SQL Server instances through SqlDataSourceEnumerator. The provider
 * builds SQL Server connection-string, schema and SQL helpers, each bound to this instance, and
 * uses square brackets as its quote characters.
 */
namespace TorriRa.RDLReportEngine.DataAccess
{
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Data.Common;
    using System.Data.Sql;

    using TorriRa.BusinessLayer.DataAccess;
    using TorriRa.BusinessLayer.DataAccess.Schema;
    using TorriRa.BusinessLayer.DataAccess.Sql;
    using TorriRa.BusinessLayer.Report;
    using TorriRa.Logging;
    using TorriRa.RDL;
    using DataRow = System.Data.DataRow;

    internal sealed class SqlServerDataProvider : DbDataProviderBaseImpl
    {
        public SqlServerDataProvider(DataSource ds, DBProviderInfo provider)
            : base(ds, provider)
        {
        }

        public SqlServerDataProvider(ConnectionProperties connectionProperties, DBProviderInfo provider)
            : base(connectionProperties, provider)
        {
        }

        public override DataProviderType ProviderName
        {
            get { return DataProviderType.SQL; }
        }

        public override bool CanEnumerateProviders
        {
            get { return false; }
        }

        public override bool CanEnumerateServers
        {
            get { return true; }
        }

        public override bool CanEnumerateDatabases
        {
            get { return true; }
        }

        protected override string IllegalCharactersRegex
        {
            // Matches each run of whitespace, dots or hyphens as one match, so "a - b" gives a
            // single match.
            get { return @"[\s\.-]+"; }
        }

        public override List<string> GetServers()
        {
            var list = new List<string>();
            // Added before enumeration so the local machine is always listed, even if enumeration
            // throws or finds nothing. Entries are not deduplicated.
            list.Add("localhost");

            try
            {
                // GetDataSources searches the network for SQL Server instances and can be slow.
                // Its table has ServerName and InstanceName columns, which the loop reads.
                DataTable localInstances = SqlDataSourceEnumerator.Instance.GetDataSources();

                foreach (DataRow row in localInstances.Rows)
                {
                    // Rows without a server name are skipped.
                    if (!row.IsNull("ServerName"))
                    {
                        string serverName = (string)row["ServerName"];
                        // A null instance name means a default instance, listed by server name
                        // alone. A named instance becomes "SERVER\INSTANCE", for example
                        // "DB01\SQLEXPRESS".
                        string instanceName = (string)((row["InstanceName"] != DBNull.Value) ? row["InstanceName"] : string.Empty);
                        if (!string.IsNullOrEmpty(instanceName))
                        {
                            serverName = serverName + "\\" + instanceName;    
                        }
                        list.Add(serverName);
                    }
                }
                if (LOGGER.IsDebugEnabled)
                {
                    // The count includes the "localhost" entry, so it is always at least one.
                    LOGGER.Debug(string.Format("GetServers returned [{0}] servers", list.Count));
                }
            }
            catch (Exception ex)
            {
                // Any exception is logged and swallowed. The caller still gets "localhost" plus
                // any servers added before the failure.
                LOGGER.Warn("GetServers failed", ex);
            }

            return list;
        }

        public override DbCommand ParameterizeQuery(DbCommand cmd, TorriRa.RDL.DataSet ds)
        {
            // Passes straight to the base implementation with no SQL Server-specific handling.
            return base.ParameterizeQuery(cmd, ds);
        }

        public override string EscapeName(string name)
        {
            // Delegates to the base class, which has the bracket prefix and suffix defined below.
            return base.EscapeName(name);
        }

        protected override ConnectionStringHelper createConnectionStringHelper()
        {
            // Builds a new helper on each call, tied to this provider's connection settings.
            return new SqlServerConnectionStringHelper(this);
        }

        public override SchemaProvider GetSchemaProvider()
        {
            // A new schema provider is created per call, so callers do not share one.
            return new SqlServerSchemaProvider(this);
        }

        public override SqlProvider GetSqlProvider()
        {
            // As with the schema provider, each call returns a fresh instance bound to this
            // provider.
            return new SqlServerSqlProvider(this);
        }

        /// <summary>
        /// With the prefix below, names are quoted as [name].
        /// </summary>
        protected override char GetQuoteSuffix()
        {
            return ']';
        }

        protected override char GetQuotePrefix()
        {
            return '[';
        }

        /// <summary>
        /// Static, so all instances of this provider share one logger.
        /// </summary>
        private static ILogger LOGGER = LogManager.Instance.GetLogger(typeof(SqlServerDataProvider));
    }
}
