/*
 * Two data providers, one for ODBC and one for OLE DB, built on DbDataProviderBaseImpl: each
 * reports what it can enumerate, supplies its own schema, SQL and connection-string helper
 * objects, and picks the quote characters for names. The ODBC side lists data source names by
 * calling odbc32.dll directly. It allocates an environment handle, sets the ODBC 3 version, walks
 * SQLDataSources from first to last, and frees the handle in a finally block. The OLE DB side
 * enumerates installed providers with OleDbEnumerator, drops those matched by a
 * semicolon-separated settings list, and caches the result behind a weak reference. Its ProgID
 * lookups convert to a CLSID and search that cached table.
 */
using System;
using System.Collections.Generic;
using System.Text;
using TorriRa.BusinessLayer.Report;
using TorriRa.BusinessLayer.DataAccess;
using System.Data.Common;
using System.Data;
using System.Diagnostics;
using System.Data.OleDb;
using TorriRa.Sdk.Interop;
using System.Runtime.InteropServices;
using System.Data.Odbc;
using TorriRa.BusinessLayer.DataAccess.Schema;
using TorriRa.BusinessLayer.DataAccess.Sql;
using TorriRa.RDL.DataAccess;
using TorriRa.RDL;
using DataRow = System.Data.DataRow;
using TorriRa.Logging;

namespace TorriRa.RDLReportEngine.DataAccess
{
    /// <summary>
    /// ODBC provider: it can list data source names as provider sources, but reports that it cannot
    /// enumerate servers or databases, and it quotes names with square brackets.
    /// </summary>
    class OdbcDataProvider :DbDataProviderBaseImpl
    {

        public OdbcDataProvider(ConnectionProperties connectionProperties, DBProviderInfo provider)
            : base(connectionProperties, provider) {
        }

        public OdbcDataProvider(DataSource ds, DBProviderInfo provider)
            : base(ds, provider) {
        }

        public override TorriRa.BusinessLayer.Report.DataProviderType ProviderName {
            [DebuggerStepThrough]
            get { return DataProviderType.ODBC; }
        }

        public override bool CanEnumerateProviders {
            [DebuggerStepThrough]
            get { return true; }
        }

        public override bool CanEnumerateServers {
            [DebuggerStepThrough]
            get { return false; }
        }

        public override bool CanEnumerateDatabases {
            [DebuggerStepThrough]
            get { return false; }
        }

        public override DataTable  GetProviderSources() {
            return GetOdbcDataSources();
        }

        public override DbCommand ParameterizeQuery(DbCommand cmd, TorriRa.RDL.DataSet ds) {
            return base.ParameterizeQuery(cmd, ds);
        }

        /// <summary>
        /// Returns null rather than an empty list, matching CanEnumerateServers being false, so
        /// callers must handle null.
        /// </summary>
        public override List<string> GetServers() {
            return null;
        }

        public override string EscapeName(string name) {
            return base.EscapeName(name);
        }

        public override SchemaProvider GetSchemaProvider() {
            return new OdbcSchemaProvider(this);
        }

        public override SqlProvider GetSqlProvider() {
            return new OdbcSqlProvider(this);
        }

        protected override ConnectionStringHelper createConnectionStringHelper() {
            return new OdbcAndOleDbConnectionStringHelper(this);
        }

        #region ODBC Calls

        /// <summary>
        /// Handle types, return codes, attribute ids and fetch directions passed to and compared
        /// against the odbc32 calls below; SQL_NO_DATA is what ends the data source enumeration.
        /// </summary>
        public const UInt16 SQL_HANDLE_ENV = 1;
        public const Int16 SQL_SUCCESS = 0;
        public const Int16 SQL_SUCCESS_WITH_INFO = 1;
        public const Int16 SQL_NO_DATA = 100;
        public const UInt16 SQL_ATTR_ODBC_VERSION = 200;
        public const Int32 SQL_OV_ODBC3 = 3;
        public const Int16 SQL_FETCH_NEXT = 1;
        public const Int16 SQL_FETCH_FIRST = 2;

        /// <summary>
        /// Declared with the ANSI character set, so the two StringBuilders are marshalled as ANSI
        /// buffers whose sizes are passed in explicitly from their Capacity.
        /// </summary>
        [DllImport("odbc32.dll", CharSet = CharSet.Ansi)]
        private static extern Int16 SQLDataSources(IntPtr EnvironmentHandle, Int16 Direction,
                System.Text.StringBuilder ServerName, Int16 BufferLength1, ref Int16 NameLength1Ptr,
                System.Text.StringBuilder Description, Int16 BufferLength2, ref Int16 NameLength2Ptr);

        [DllImport("odbc32.dll")]
        private static extern Int16 SQLAllocEnv(out IntPtr EnvironmentHandle);

        /// <summary>
        /// Passing 0 as InputHandle gives the environment handle no parent.
        /// </summary>
        [DllImport("odbc32.dll", CharSet = CharSet.Unicode)]
        private static extern Int16 SQLAllocHandle(
             UInt16 HandleType,
             Int32 InputHandle,
             out IntPtr OutputHandle);


        [DllImport("odbc32.dll",SetLastError=true)]
        private static extern Int16 SQLSetEnvAttr(IntPtr envHandle, UInt16 attribute,
             IntPtr attrValue, Int32 stringLength);

        [DllImport("odbc32.dll")]
        private static extern Int16 SQLFreeHandle(UInt16 envHandle, IntPtr handle);

        /// <summary>
        /// Capacity of the name buffer. Under standard ODBC, a longer name is truncated and the
        /// call returns SQL_SUCCESS_WITH_INFO, which the loop below accepts, so the truncated name
        /// is still added.
        /// </summary>
        public const Int32 MAX_DSN_LENGTH = 32;

        /// <summary>
        /// Builds a one-column table of ODBC data source names, in the order SQLDataSources returns
        /// them. The column is named SOURCES_NAME, the same name the OLE DB enumerator rows use.
        /// Any failing ODBC call throws DataAccessException, and the environment handle is freed
        /// whatever happens.
        /// </summary>
        private static DataTable GetOdbcDataSources() {
            IntPtr environmentHandle = IntPtr.Zero;
            Int16 ret = 0;
            StringBuilder serverName = new StringBuilder(MAX_DSN_LENGTH);
            StringBuilder description = new StringBuilder(128);
            Int16 nameLength1 = 0;
            Int16 nameLength2 = 0;

            DataTable dt = new DataTable();
            // Invariant culture keeps the table's sorting and Select comparisons independent of
            // the user's locale.
            dt.Locale = System.Globalization.CultureInfo.InvariantCulture;
            dt.Columns.Add("SOURCES_NAME");

            try {

                //allocate a environmentHandle
                ret = SQLAllocHandle(SQL_HANDLE_ENV, 0, out environmentHandle);
                // SQL_SUCCESS_WITH_INFO counts as success here and in every later check; only
                // other codes abort.
                if (ret != SQL_SUCCESS && ret != SQL_SUCCESS_WITH_INFO) {
                    throw new DataAccessException("Could not allocate ODBC Environment handle");
                }

                // ODBC requires the version attribute on an environment handle before it is used,
                // so this must run before SQLDataSources.
                ret = SQLSetEnvAttr(environmentHandle, SQL_ATTR_ODBC_VERSION, (IntPtr)SQL_OV_ODBC3, 0);
                if (ret != SQL_SUCCESS && ret != SQL_SUCCESS_WITH_INFO) {
                    throw new DataAccessException("Could not setup ODBC Environment handle");
                }

                // SQL_FETCH_FIRST restarts the list. SQL_NO_DATA on this first call means no data
                // sources are defined, so the loop is skipped and an empty table is returned.
                ret = SQLDataSources(environmentHandle, SQL_FETCH_FIRST, serverName,
                    (Int16)serverName.Capacity, ref nameLength1, description,
                    (Int16)description.Capacity, ref nameLength2);

                if (ret != SQL_SUCCESS && ret != SQL_SUCCESS_WITH_INFO && ret != SQL_NO_DATA) {
                    throw new DataAccessException("Error getting ODBC Data Sources");
                }

                // Each successful call leaves one name in serverName. That name is added before
                // the next fetch overwrites the buffer, and the loop ends when a fetch returns
                // SQL_NO_DATA.
                while (ret == SQL_SUCCESS || ret == SQL_SUCCESS_WITH_INFO) {
                    dt.Rows.Add(new object[] { serverName.ToString() });

                        ret = SQLDataSources(environmentHandle, SQL_FETCH_NEXT,
                                            serverName, (Int16)serverName.Capacity,
                                            ref nameLength1, description,
                                            (Int16)description.Capacity, ref nameLength2);

                        if (ret != SQL_SUCCESS &&
                            ret != SQL_SUCCESS_WITH_INFO &&
                            ret != SQL_NO_DATA
                           ) {
                            throw new DataAccessException("Error getting ODBC Data Sources");
                        }
                }
            } finally {
                // Runs on both normal exit and exceptions. If freeing fails, the exception thrown
                // here replaces any exception already propagating from the try block.
                if (environmentHandle != new IntPtr(0)) {
                    ret = SQLFreeHandle(SQL_HANDLE_ENV, environmentHandle);
                    if (ret != SQL_SUCCESS && ret != SQL_SUCCESS_WITH_INFO) {
                        throw new DataAccessException("Could not free ODBC Environment handle");
                    }
                }
            }

            return dt;
        }

        #endregion


        private static ILogger LOGGER = LogManager.Instance.GetLogger(typeof(OdbcDataProvider));


        /// <summary>
        /// Quote characters handed to the base class for ODBC names, e.g. a column called Order
        /// Details becomes [Order Details].
        /// </summary>
        protected override char GetQuoteSuffix() {
            return ']';
        }

        protected override char GetQuotePrefix() {
            return '[';
        }
    }

    /// <summary>
    /// OLE DB provider: its provider sources are the installed OLE DB providers minus a configured
    /// filter list, and it quotes names with double quotes.
    /// </summary>
    class OleDbDataProvider : DbDataProviderBaseImpl
    {
        /// <summary>
        /// Weak cache of the filtered provider table. The garbage collector may reclaim it at any
        /// time, in which case getProviders rebuilds it.
        /// </summary>
        WeakReference _providerSources;

        public OleDbDataProvider(ConnectionProperties connectionProperties, DBProviderInfo provider)
            : base(connectionProperties, provider) {
        }

        public OleDbDataProvider(DataSource ds, DBProviderInfo provider)
            : base(ds, provider) {
        }

        public override TorriRa.BusinessLayer.Report.DataProviderType ProviderName {
            [DebuggerStepThrough]
            get { return DataProviderType.OLEDB; }
        }

        public override bool CanEnumerateProviders {
            get { return true; }
        }

        /// <summary>
        /// Returns null; callers must handle null instead of an empty list.
        /// </summary>
        public override List<string> GetServers() {
            return null;
        }

        public override DbCommand ParameterizeQuery(DbCommand cmd, TorriRa.RDL.DataSet ds) {
            return base.ParameterizeQuery(cmd, ds);
        }

        public override string EscapeName(string name) {
            return base.EscapeName(name);
        }

        public override TorriRa.BusinessLayer.DataAccess.Schema.SchemaProvider
            GetSchemaProvider() {
            return new OleDbSchemaProvider(this);
        }

        public override TorriRa.BusinessLayer.DataAccess.Sql.SqlProvider
            GetSqlProvider() {
            return new OleDbSqlProvider(this);
        }

        public override bool CanEnumerateServers {
            [DebuggerStepThrough]
            get { return true; }
        }

        public override bool CanEnumerateDatabases {
            [DebuggerStepThrough]
            get { return true; }
        }

        private static ILogger LOGGER = LogManager.Instance.GetLogger(typeof(OleDbDataProvider));

        /// <summary>
        /// Returns the cached filtered provider table or rebuilds it. On a rebuild it enumerates
        /// OLE DB elements, keeps rows whose SOURCES_TYPE is 1, and drops any whose name appears in
        /// the filter setting. GetProviderSources, GetProviderSourceDescription and
        /// GetProviderIndex all read this table.
        /// </summary>
        internal DataTable getProviders() {
            DataTable dt = _providerSources != null ? (DataTable)_providerSources.Target : null;
            if (dt == null) {
                // The setting is lowercased and split on ';'. For example, "MSDASQL;SQLOLEDB"
                // gives the entries "msdasql" and "sqloledb".
                string[] filteredProviders = TorriRa.Sdk.Properties.Settings.Default.DBOleDbProviderFilterSet.ToLower().Split(new char[] { ';' });
                OleDbEnumerator oleDbEnum = new OleDbEnumerator();
                DataTable allProviders = oleDbEnum.GetElements();
                // Clone copies only the column layout, giving an empty table that ImportRow can
                // fill with rows from the enumeration below.
                DataTable providers = allProviders.Clone();
                string name;
                bool providerFiltered;

                DataRow[] rows = oleDbEnum.GetElements().Select("[SOURCES_TYPE]=1");
                foreach (DataRow row in rows) {
                    name = (string)row["SOURCES_NAME"];
                    providerFiltered = false;
                    foreach (string filteredProvider in filteredProviders) {
                        // The test checks whether the filter entry contains the lowercased
                        // provider name, not the other way round. A provider named "SQLOLEDB"
                        // matches the entry "sqloledb", while a provider whose name is longer than
                        // every entry never matches.
                        if (filteredProvider.IndexOf(name.ToLower()) >= 0) {
                            if (LOGGER.IsDebugEnabled) {
                                LOGGER.DebugFormat("OleDBProviders filtering out [{0}]", name);
                            }
                            providerFiltered = true;
                            break;
                        }
                    }
                    if (!providerFiltered) {
                        providers.ImportRow(row);
                    }
                }

                // Only the filtered table is cached, so later calls skip both enumeration and
                // filtering until the table is collected.
                _providerSources = new WeakReference(providers);
                dt = providers;
            }

            LOGGER.InfoFormat("fetch OleDB providers returning [{0}] providers", dt.Rows.Count);

            return dt;
        }

        public override DataTable  GetProviderSources() {
            return getProviders();
        }

        /// <summary>
        /// Converts the row's SOURCES_CLSID string to a Guid and asks Win32.ProgIDFromCLSID for the
        /// matching ProgID; the other lookups take that ProgID as input.
        /// </summary>
        public override string GetProvider(DataRow providerSource) {
            string clsid = (string)providerSource["SOURCES_CLSID"];
            Guid guid = new Guid(clsid);
            string progId;

            Win32.ProgIDFromCLSID(ref guid, out progId);

            if (LOGGER.IsDebugEnabled) {
                LOGGER.DebugFormat("provider source [{0}] clsid [{1}] maps to progid [{2}]",
                              (string) providerSource["SOURCES_NAME"],
                              clsid, progId);
            }

            return progId;
        }

        /// <summary>
        /// Reverses GetProvider: it turns the ProgID into a CLSID and looks up its description in
        /// the filtered table. It returns null and logs a warning when the provider is absent,
        /// including when it was filtered out.
        /// </summary>
        public override string GetProviderSourceDescription(string provider) {
            Guid guid;
            Win32.CLSIDFromProgID(provider, out guid);
            string id = guid.ToString();
       
            string description = null;
            DataTable dt = getProviders();
            // Guid.ToString() yields the form without braces, and the doubled braces in the format
            // string add literal ones, so a CLSID id becomes the filter [SOURCES_CLSID] = '{id}'.
            DataRow[] rows = dt.Select(string.Format("[SOURCES_CLSID] = '{{{0}}}'",id));
            if (rows.Length > 0) {
                description = (string)rows[0]["SOURCES_DESCRIPTION"];
                LOGGER.DebugFormat("looking for {0}, found {1}",
                        provider,  description);
            } else {
                LOGGER.WarnFormat("table had {0} rows, but unable to find {1}, ", dt.Rows.Count, provider);
            }

            return description;
        }

        /// <summary>
        /// Gives the provider's row position in the filtered table, as returned by
        /// GetProviderSources, or -1 when it is not found, so callers must check for -1 before
        /// indexing.
        /// </summary>
        public override int GetProviderIndex(string provider) {
            Guid guid;
            Win32.CLSIDFromProgID(provider, out guid);
            string id = guid.ToString();
       
            int idx = -1;
            DataTable dt = getProviders();
            DataRow[] rows = dt.Select(string.Format("[SOURCES_CLSID] = '{{{0}}}'",id));
            if (rows.Length > 0) {
                idx = dt.Rows.IndexOf(rows[0]);
                LOGGER.DebugFormat("looking for {0}, found its index - {1}",
                        provider, idx);
            } else {
                LOGGER.WarnFormat("table had {0} rows, but unable to find {1}, ", dt.Rows.Count, provider);
            }

            return idx;
        }

        /// <summary>
        /// ODBC and OLE DB share one connection-string helper class, each passing itself in.
        /// </summary>
        protected override ConnectionStringHelper createConnectionStringHelper() {
            return new OdbcAndOleDbConnectionStringHelper(this);
        }


        /// <summary>
        /// OLE DB names are quoted with a double quote on both sides, e.g. "Order Details".
        /// </summary>
        protected override char GetQuoteSuffix() {
            return '\"';
        }

        protected override char GetQuotePrefix() {
            return '\"';
        }
    }
}
