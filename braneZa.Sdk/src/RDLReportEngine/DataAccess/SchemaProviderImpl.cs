namespace TorriRa.RDLReportEngine.DataAccess
{
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Data.Common;
    using System.Data.OleDb;
    using System.Diagnostics;
    using System.Globalization;
    using System.Text;
    using TorriRa.BusinessLayer.DataAccess;
    using TorriRa.BusinessLayer.DataAccess.Schema;
    using TorriRa.Logging;
    using TorriRa.RDL;
    using DataSet = System.Data.DataSet;
    using DataRow = System.Data.DataRow;
    using TorriRa.RDL.DataAccess;

    /// <summary>
    /// Base class for db specific SchemaProvider classes
    /// </summary>
    internal abstract class SchemaProviderImpl : SchemaProvider
    {
        /// foreign key names
        public sealed class SchemaNames
        {
            /// <summary>
            /// Key under which the foreign key collection is stored in a schema table's
            /// ExtendedProperties; getForeignKeys reads it back by the same key.
            /// </summary>
            public static string ForeignKeys = "ForeignKeys";
        }

        /// <summary>
        /// One logger shared by every provider variant, so messages from all subclasses are tagged
        /// with the base type.
        /// </summary>
        protected static ILogger LOGGER = LogManager.Instance.GetLogger(typeof(SchemaProviderImpl));

        /// <summary>
        /// provider instance
        /// </summary>
        protected DbDataProvider _dataProvider;

        /// <summary>
        /// DataAdapter
        /// </summary>
        protected DbDataAdapter _dataAdapter;

        /// <summary>
        /// db connection
        /// </summary>
        private DbConnection _conn;

        /// <summary>
        /// DataSourceInformation of the DbConnection
        /// </summary>
        private DataTable _dataSourceInformation;

        /// <summary>
        /// collection of all table schemas created
        /// </summary>
        private Dictionary<string, DataTable> _tableSchemas = new Dictionary<string, DataTable>();

        /// <summary>
        /// Initializes a new instance of the <see cref="SchemaProviderImpl"/> class.
        /// </summary>
        /// <param name="provider">The provider.</param>
        public SchemaProviderImpl(DbDataProvider provider)
            : base()
        {
            if (LOGGER.IsDebugEnabled)
            {
                LOGGER.Debug("create SchemaProviderImpl: " + provider.ProviderName);
            }

            // Everything built here is shared state: the one adapter and connection are reused by
            // every later schema call on this instance.
            try
            {
                _dataProvider = provider;
                _dataAdapter = DataProvider.Factory.CreateDataAdapter();
                // AddWithKey makes Fill and FillSchema bring over primary key and constraint
                // information, which later steps read through PrimaryKey.
                _dataAdapter.MissingSchemaAction = MissingSchemaAction.AddWithKey;
                _dataAdapter.SelectCommand = DataProvider.Factory.CreateCommand();
                _dataAdapter.SelectCommand.CommandType = CommandType.Text;
                _conn = DataAccessEngineImpl.connectToDb(_dataProvider.DataSource);
                _dataAdapter.SelectCommand.Connection = _conn;
            }
            catch (DataAccessException)
            {
                // DataAccessException from the connect step passes through unchanged so its own
                // message is not wrapped a second time.
                throw;
            }
            catch (Exception ex)
            {
                LOGGER.Error("SchemaProviderImpl failed:", ex);
                // Any other failure becomes a DataAccessException naming the provider, so callers
                // only need to catch one type.
                throw new DataAccessException(ex, "DataAccess.Error.FailToLoadProvider", provider.ProviderName);
            }

            if (LOGGER.IsDebugEnabled)
            {
                LOGGER.Debug("SchemaProviderImpl finished");
            }
        }

        /// <summary>
        /// Gets the data provider.
        /// </summary>
        /// <value>The data provider.</value>
        public DbDataProvider DataProvider
        {
            [DebuggerStepThrough]
            get { return _dataProvider; }
        }

        /// <summary>
        /// Gets the db connection.
        /// </summary>
        /// <value>The db connection.</value>
        protected DbConnection DbConnection
        {
            get { return _conn; }
        }

        /// <summary>
        /// Gets the parameter marker format.
        /// </summary>
        /// <value>The parameter marker format.</value>
        internal string ParameterMarkerFormat
        {
            get
            {
                // Reads the first row of DataSourceInformation; this format is used with
                // string.Format and the parameter name, so a provider returning a marker with no
                // placeholder would drop the name.
                return (string)DataSourceInformation.Rows[0][DbMetaDataColumnNames.ParameterMarkerFormat];
            }
        }

        /// <summary>
        /// Gets the DataSourceInformation table of the data source
        /// </summary>
        /// <value>The data source information.</value>
        protected DataTable DataSourceInformation
        {
            get
            {
                // Fetched once on first use and kept for the life of the instance, so later
                // changes on the server are not seen.
                if (_dataSourceInformation == null)
                {
                    _dataSourceInformation = DbConnection.GetSchema(DbMetaDataCollectionNames.DataSourceInformation);
                }
                return _dataSourceInformation;
            }
        }

        /// <summary>
        /// Gets the stored procedure schema. called as part of interactive query design
        /// </summary>
        /// <returns>the schema for the stored proc</returns>
        public override DataTable GetStoredProcedureSchema(DbCommand cmd)
        {
            DataTable dt;

            try
            {
                dt = new DataTable();
                dt.Locale = CultureInfo.InvariantCulture;
                DbCommand c = DataProvider.Factory.CreateCommand();
                StringBuilder sb = new StringBuilder();
                c.CommandType = CommandType.StoredProcedure;
                c.CommandText = cmd.CommandText;

                // Only Input and InputOutput parameters are copied; output and return value
                // parameters are left for the provider to report. Each is cloned so the caller's
                // command keeps ownership of its own parameter objects.
                foreach (DbParameter parm in cmd.Parameters)
                {
                    switch (parm.Direction)
                    {
                        case ParameterDirection.Input:
                        case ParameterDirection.InputOutput:
                            c.Parameters.Add(((ICloneable)parm).Clone());
                            break;
                    }
                }

                c.Connection = DbConnection;
                // This replaces the shared adapter's select command, so later calls that read
                // _dataAdapter.SelectCommand see this procedure command until something else sets
                // it. Its cloned parameters are dropped after the fill, so later calls do not send
                // them.
                _dataAdapter.SelectCommand = c;
                try
                {
                    // Fill runs the procedure for real, so any side effects it has happen here; the
                    // rows fetched are dropped by the Clone below.
                    _dataAdapter.Fill(dt);
                }
                finally
                {
                    c.Parameters.Clear();
                }

                // remove the owner from the table name
                string[] names = c.CommandText.Split('.');
                // A two part name such as "dbo.MyProc" becomes "MyProc"; a three or more part name
                // keeps the default table name.
                if (names.Length == 2)
                {
                    dt.TableName = names[1];
                }
                else if (names.Length == 1)
                {
                    dt.TableName = names[0];
                }

                // add to the cache
                addToCache(cmd, dt);
                // Returns a copy holding only the structure; the cached table still holds the rows
                // from the run.
                return dt.Clone();
            }
            catch (Exception ex)
            {
                LOGGER.Warn("GetStoredProcedureSchema", ex);
                throw;
            }
        }

        /// <summary>
        /// Gets the Table Valued Functions's schema.
        /// </summary>
        /// <returns>table containing the schema</returns>
        public override DataTable GetTableValuedFunctionSchema(DbCommand cmd)
        {
            DataTable dt;

            try
            {
                dt = new DataTable();
                dt.Locale = CultureInfo.InvariantCulture;
                DbCommand c = DataProvider.Factory.CreateCommand();
                StringBuilder sb = new StringBuilder();
                sb.Append("select * from ");
                sb.Append(cmd.CommandText);
                bool first = true;

                // Builds a call like "select * from dbo.fn(@a,@b);" using the provider's marker
                // format; with no input parameters no parentheses are added.
                foreach (DbParameter parm in cmd.Parameters)
                {
                    switch (parm.Direction)
                    {
                        case ParameterDirection.Input:
                        case ParameterDirection.InputOutput:
                            if (first)
                            {
                                first = false;
                                sb.Append("(");
                            }
                            else
                            {
                                sb.Append(",");
                            }
                            sb.AppendFormat(ParameterMarkerFormat, parm.ParameterName);
                            c.Parameters.Add(((ICloneable)parm).Clone());
                            break;
                    }
                }

                if (!(first))
                {
                    sb.Append(");");
                }

                c.CommandText = sb.ToString();
                c.CommandType = CommandType.Text;
                c.Connection = DbConnection;
                _dataAdapter.SelectCommand = c;
                // FillSchema only asks for the result layout, so the function's rows are not read.
                _dataAdapter.FillSchema(dt, SchemaType.Mapped);


                // add to the cache
                addToCache(cmd, dt);
                // Unlike the stored procedure path, the same instance that is cached is returned,
                // so changes by the caller show in the cache.
                return dt;
            }
            catch (Exception ex)
            {
                LOGGER.Warn("GetTableValuedFunctionSchema", ex);
                throw;
            }
        }

        /// <summary>
        /// Gets the foreign keys.
        /// </summary>
        /// <param name="dataTable">The data table.</param>
        /// <returns>The association names for the given datatable or null if none</returns>
        public override ForeignKeyInfoCollection getForeignKeys(DataTable dataTable)
        {
            // Returns null when no foreign keys were stored, never an empty collection.
            ForeignKeyInfoCollection foreignKeys = null;

            // retrieve only foreign keys
            if (dataTable.ExtendedProperties.ContainsKey(SchemaNames.ForeignKeys))
            {
                foreignKeys = (ForeignKeyInfoCollection)dataTable.ExtendedProperties[SchemaNames.ForeignKeys];
            }

            return foreignKeys;
        }

        /// <summary>
        /// Schemas the helper.
        /// </summary>
        /// <param name="schemaCollectionName">Name of the schema collection.</param>
        /// <param name="restrictions">The restrictions.</param>
        /// <returns>rows containing information</returns>
        protected DataTable schemaHelper(string schemaCollectionName, string[] restrictions)
        {
            if (LOGGER.IsDebugEnabled)
            {
                LOGGER.Debug(string.Format("schemaHelper[{0}] called with {1} restrictions", schemaCollectionName, restrictions == null ? "null" : restrictions.Length.ToString()));
            }

            try
            {
                DataTable provRest = null;
                // A null restrictions array asks for the whole collection; otherwise the provider
                // filters by position within the array.
                if (restrictions == null)
                {
                    provRest = DbConnection.GetSchema(schemaCollectionName);
                }
                else
                {
                    provRest = DbConnection.GetSchema(schemaCollectionName, restrictions);
                }
                if (LOGGER.IsInfoEnabled)
                {
                    LOGGER.Info("schemaHelper[" + schemaCollectionName + "] returned " + provRest.Rows.Count + " rows");
                }
                return provRest;
            }
            catch (Exception ex)
            {
                LOGGER.Error("schemaHelper failed:", ex);
                // Every failure is reported as a connection failure, whatever the real cause was.
                throw new TorriRa.RDL.DataAccess.ConnectionException(ex, "DataAccess.Error.FailToConnectToDB", ex.Message);
            }
        }

        /// <summary>
        /// Providers the specific schema helper.
        /// called by tableSchemaHelper, used for getting the foreign keys of the table
        /// </summary>
        /// <param name="ownerName">Name of the owner.</param>
        /// <param name="tableName">Name of the table.</param>
        /// <param name="sourceDt">The source dt.</param>
        protected virtual void providerSpecificSchemaHelper(string ownerName, string tableName, DataTable sourceDt)
        {
            // Null here means the foreign key lookup failed or returned nothing, and the table
            // simply gets no foreign key information.
            DataTable dtForeignKeys = getForeignKeys(ownerName, tableName);
            if (dtForeignKeys == null)
            {
                return;
            }

            ForeignKeyInfoCollection foreignKeys = new ForeignKeyInfoCollection();
            foreach (DataRow row in dtForeignKeys.Rows)
            {
                // The foreign key list covers the whole database, so only rows whose foreign key
                // side is this owner and table are kept, compared without case. A null ownerName
                // would throw here.
                if (ownerName.Equals((string)row["FK_TABLE_SCHEMA"], StringComparison.OrdinalIgnoreCase) &&
                    tableName.Equals((string)row["FK_TABLE_NAME"], StringComparison.OrdinalIgnoreCase))
                {
                    foreignKeys.Add(ForeignKeyInfo.createForeignKeyInfo(row));
                }
            }

            // The property is only added when keys were found, so getForeignKeys can tell "none"
            // apart by its absence. Calling this twice on one table would throw on the duplicate
            // key.
            if (foreignKeys.Count > 0)
            {
                sourceDt.ExtendedProperties.Add(SchemaNames.ForeignKeys, foreignKeys);
            }
        }

        /// <summary>
        /// Table the schema helper.
        /// </summary>
        /// <param name="tableOwner">The owner which owns the table</param>
        /// <param name="tableName">Name of the table.</param>
        /// <param name="isStoredProcedure">set to true if the schema is for a stored procedure</param>
        /// <returns>
        /// A table containing the schema information of the table or specified stored procedure
        /// </returns>
        protected DataTable tableSchemaHelper(string tableOwner, string tableName, bool isStoredProcedure)
        {
            // Invariant culture keeps sorting and filtering on the schema table independent of the
            // machine's locale.
            DataTable sourceDt = new DataTable();
            sourceDt.Locale = CultureInfo.InvariantCulture;

            try
            {
                // get the schema
                sourceDt.TableName = tableName;
                string resolvedName = buildResolvedName(tableOwner, tableName);
                // Procedures are run by name; tables and views go through a "select * from" query
                // so FillSchema can read the column layout.
                if (isStoredProcedure)
                {
                    _dataAdapter.SelectCommand.CommandType = CommandType.StoredProcedure;
                    _dataAdapter.SelectCommand.CommandText = resolvedName;
                }
                else
                {
                    _dataAdapter.SelectCommand.CommandType = CommandType.Text;
                    _dataAdapter.SelectCommand.CommandText = string.Format("select * from {0}", resolvedName);
                }
                _dataAdapter.FillSchema(sourceDt, SchemaType.Mapped);
                // Runs after FillSchema so the key columns it refers to already exist in sourceDt.
                providerSpecificSchemaHelper(tableOwner, tableName, sourceDt);
            }
            catch (Exception ex)
            {
                LOGGER.Error(string.Format("tableSchemaHelper for owner [{0}], table [{1}] failed", tableOwner, tableName), ex);
                throw;
            }

            // save it in the cache
            addToCache(tableOwner, tableName, sourceDt);

            return sourceDt;
        }

        /// <summary>
        /// Gets the foreign keys.
        /// based on http://support.microsoft.com/kb/310336/
        /// </summary>
        /// <param name="tableOwner">name of table owner.</param>
        /// <param name="tableName">Name of the table.</param>
        /// <returns>DataTable of foreign keys</returns>
        protected DataTable getForeignKeys(string tableOwner, string tableName)
        {
            // A separate OLE DB connection is opened because foreign key rows come from
            // GetOleDbSchemaTable, which only an OleDbConnection offers.
            OleDbConnection conn = null;
            DataTable fk = null;

            try
            {
                conn = (OleDbConnection)OleDbFactory.Instance.CreateConnection();

                OleDbConnectionStringBuilder oleDbCSB = new OleDbConnectionStringBuilder();
                conn.ConnectionString = getOleDbConnectionString(oleDbCSB, (string)DataProvider.DataSource.CurrentConnectionProperties.ConnectString.Evaluate());

                conn.Open();

                // No restrictions are passed, so foreign keys for the whole database come back and
                // are filtered by the caller.
                fk = conn.GetOleDbSchemaTable(OleDbSchemaGuid.Foreign_Keys, null);
            }
            catch (Exception ex)
            {
                // Errors are logged and swallowed; the caller gets null and carries on without
                // foreign keys.
                LOGGER.Error("getForeignKeys", ex);
            }
            finally
            {
                // Closed in finally so the extra connection is never left open, even when the
                // schema call fails.
                if (conn != null && conn.State != ConnectionState.Closed)
                {
                    conn.Close();
                }
            }

            return fk;
        }

        /// <summary>
        /// Gets the restrictions.
        /// </summary>
        [Conditional("DEBUG")]
        private void getRestrictions()
        {
            // Compiled only in DEBUG builds; calls to it are dropped otherwise.
            schemaHelper(DbMetaDataCollectionNames.Restrictions, null);
        }

        /// <summary>
        /// Builds the DB command for function schema.
        /// </summary>
        /// <param name="spOwner">Name of the sp owner.</param>
        /// <param name="spName">Name of the sp.</param>
        /// <returns>set up stored proc command</returns>
        protected DbCommand BuildDBCommandForFunctionSchema(string spOwner, string spName)
        {
            string schemaName = buildResolvedName(spOwner, spName);
            // Changes the shared select command in place; the returned command is that same
            // object, not a copy.
            _dataAdapter.SelectCommand.CommandType = CommandType.StoredProcedure;
            _dataAdapter.SelectCommand.CommandText = schemaName;

            return _dataAdapter.SelectCommand;
        }

        /// <summary>
        /// Adds to cache.
        /// </summary>
        /// <param name="tableOwner">The table owner.</param>
        /// <param name="tableName">Name of the table.</param>
        /// <param name="dt">The dt.</param>
        private void addToCache(string tableOwner, string tableName, DataTable dt)
        {
            // remove from the cache and replace it with this schema
            string key = createCacheKey(tableOwner, tableName);
            // Replaces any earlier entry, so the newest schema for a name wins.
            if (_tableSchemas.ContainsKey(key))
            {
                _tableSchemas.Remove(key);
            }

            // add it to the cache
            _tableSchemas.Add(key, dt);
        }

        /// <summary>
        /// Adds to cache.
        /// </summary>
        /// <param name="cmd">The CMD.</param>
        /// <param name="dt">The dt.</param>
        private void addToCache(DbCommand cmd, DataTable dt)
        {
            // Keyed by the command text alone, so a procedure called with different parameters
            // shares one entry, and it can clash with a table key of the same text.
            if (_tableSchemas.ContainsKey(cmd.CommandText))
            {
                _tableSchemas.Remove(cmd.CommandText);
            }

            // add it to the cache
            _tableSchemas.Add(cmd.CommandText, dt);
        }

        /// <summary>
        /// Gets the table schema from cache
        /// </summary>
        /// <param name="tableOwner">The table owner.</param>
        /// <param name="tableName">Name of the table.</param>
        internal DataTable getTableSchema(string tableOwner, string tableName)
        {
            string key = createCacheKey(tableOwner, tableName);
            DataTable dt = null;
            if (_tableSchemas.ContainsKey(key))
            {
                dt = _tableSchemas[key];
            }

            return dt;
        }

        /// <summary>
        /// Creates the cache key.
        /// </summary>
        /// <param name="tableOwner">The table owner.</param>
        /// <param name="tableName">Name of the table.</param>
        /// <returns>key for table name in cache</returns>
        private string createCacheKey(string tableOwner, string tableName)
        {
            // With no owner the key is the bare name; otherwise "owner.name", e.g. "dbo" and
            // "Orders" give "dbo.Orders".
            string key = string.IsNullOrEmpty(tableOwner) ? tableName : string.Format("{0}.{1}", tableOwner, tableName);
            return key;
        }

        /// <summary>
        /// Builds the name of the resolved name.
        /// </summary>
        /// <param name="owner">The owner.</param>
        /// <param name="name">The name.</param>
        /// <returns>resolved name</returns>
        protected abstract string buildResolvedName(string owner, string name);

        /// <summary>
        /// Gets the table schema.
        /// </summary>
        /// <returns>the schema for the table</returns>
        public abstract override DataTable GetTableSchema(string owner, string name);

        /// <summary>
        /// Gets the databases.
        /// </summary>
        /// <returns>the set of databases on the db server</returns>
        public abstract override DataTable GetDatabases();

        /// <summary>
        /// Gets the tables.
        /// </summary>
        /// <returns>set of tables in current database</returns>
        public abstract override DataTable GetTables();

        /// <summary>
        /// Gets the views.
        /// </summary>
        /// <returns>return list of views from db</returns>
        public abstract override DataTable GetViews();

        /// <summary>
        /// Gets the stored procedures.
        /// </summary>
        /// <returns>All Stored Procedures</returns>
        public abstract override DataTable GetProcedures();

        /// <summary>
        /// Gets the table valued functions.
        /// </summary>
        /// <returns>Table Valued Functions</returns>
        /// <exception cref="System.Exception">thrown if Table valued functions are not supported by underlying database</exception>
        public abstract override DataTable GetTableValuedFunctions();

        /// <summary>
        /// Gets the Table Valued Function's parameters.
        /// </summary>
        /// <param name="spOwner">The sp owner.</param>
        /// <param name="spName">Name of the sp.</param>
        public abstract override DbCommand GetTableValuedFunctionParameters(string spOwner, string spName);

        /// <summary>
        /// Gets the parameters for a Stored Procedure
        /// </summary>
        /// <param name="spOwner">The sp owner.</param>
        /// <param name="spName">Name of Procedure</param>
        public abstract override DbCommand GetStoredProcedureParameters(string spOwner, string spName);

        /// <summary>
        /// Gets the database schema.
        /// </summary>
        /// <returns>A DataSet containing a DataTable Per Group:
        /// Database, Table, etc</returns>
        public abstract override DataSet GetDatabaseSchema();

        /// <summary>
        /// Gets the connection string.
        /// </summary>
        /// <param name="csb">The olDb CSB.</param>
        /// <param name="connString">The conn string.</param>
        /// <returns>this is for getting foreign keys using ADO.Net</returns>
        protected abstract string getOleDbConnectionString(OleDbConnectionStringBuilder csb, string connString);
    }
}
