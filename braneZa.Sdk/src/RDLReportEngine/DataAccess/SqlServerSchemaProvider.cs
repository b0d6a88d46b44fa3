namespace TorriRa.RDLReportEngine.DataAccess
{
    using System;
    using System.Data;
    using System.Data.Common;
    using System.Data.OleDb;
    using System.Data.SqlClient;
    using System.Globalization;
    using TorriRa.BusinessLayer.DataAccess;
    using TorriRa.RDL;
    using DataSet = System.Data.DataSet;
    using DataRow = System.Data.DataRow;
    using TorriRa.RDL.DataAccess;

    /// <summary>
    /// Microsoft Sql server schema provider implementation
    /// </summary>
    internal class SqlServerSchemaProvider : SchemaProviderImpl
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="SqlServerSchemaProvider"/> class.
        /// </summary>
        /// <param name="provider">The provider.</param>
        public SqlServerSchemaProvider(DbDataProvider provider)
            : base(provider)
        {
        }

        /// <summary>
        /// Gets the databases.
        /// </summary>
        /// <returns>the set of databases on the db server</returns>
        public override DataTable GetDatabases()
        {
            try
            {
                DataTable dt = null;
                // Fetched directly rather than through schemaHelper, so errors here are logged
                // with their own message.
                dt = DbConnection.GetSchema(SqlClientMetaDataCollectionNames.Databases);
                if (LOGGER.IsInfoEnabled)
                {
                    LOGGER.Info("GetDatabases found " + dt.Rows.Count + " databases");
                }
                return dt;
            }
            catch (Exception ex)
            {
                LOGGER.Error("Connect failed:", ex);
                throw new TorriRa.RDL.DataAccess.ConnectionException(ex, "DataAccess.Error.FailToConnectToDB", ex.Message);
            }
        }

        /// <summary>
        /// Gets the tables.
        /// </summary>
        /// <returns>set of tables in current database</returns>
        public override DataTable GetTables()
        {
            string[] restrict = new string[4];
            // "BASE TABLE" keeps views out of the table list; views come from GetViews.
            restrict[3] = "BASE TABLE";
            return schemaHelper(SqlClientMetaDataCollectionNames.Tables, restrict);
        }

        /// <summary>
        /// Gets the views.
        /// </summary>
        /// <returns>return list of views from db</returns>
        public override DataTable GetViews()
        {
            return schemaHelper(SqlClientMetaDataCollectionNames.Views, null);
        }

        /// <summary>
        /// Gets the table valued functions.
        /// </summary>
        /// <returns>Table Valued Functions</returns>
        /// <exception cref="System.Exception">thrown if Table valued functions are not supported by underlying database</exception>
        public override DataTable GetTableValuedFunctions()
        {
            string[] restrict = new string[4];
            // Functions come from the Procedures collection filtered to type "FUNCTION"; the
            // filter below keeps only those returning a table.
            restrict[3] = "FUNCTION";

            DataTable dt = schemaHelper(SqlClientMetaDataCollectionNames.Procedures, restrict);
            return FilterOnTableReturnValues(dt);
        }

        /// <summary>
        /// Gets the Table Valued Function's parameters.
        /// </summary>
        /// <param name="spOwner">The sp owner.</param>
        /// <param name="spName">Name of the sp.</param>
        public override DbCommand GetTableValuedFunctionParameters(string spOwner, string spName)
        {
            return GetStoredProcedureParameters(spOwner, spName);
        }

        /// <summary>
        /// Gets the stored procedures.
        /// </summary>
        /// <returns>All Stored Procedures</returns>
        public override DataTable GetProcedures()
        {
            string[] restrict = new string[4];
            restrict[3] = "PROCEDURE";
            return schemaHelper(SqlClientMetaDataCollectionNames.Procedures, restrict);
        }

        /// <summary>
        /// Gets the parameters for a Stored Procedure
        /// </summary>
        /// <param name="spOwner">The sp owner.</param>
        /// <param name="spName">Name of Procedure</param>
        public override DbCommand GetStoredProcedureParameters(string spOwner, string spName)
        {
            // set command to be a sp
            SqlCommand cmd = (SqlCommand)BuildDBCommandForFunctionSchema(spOwner, spName);

            // DeriveParameters asks the server for the parameter list and fills it into the shared
            // select command.
            SqlCommandBuilder.DeriveParameters(cmd);
            // Returns the shared adapter command, so the next call that sets it changes what a
            // caller holding this one sees.
            return _dataAdapter.SelectCommand;
        }

        /// <summary>
        /// Gets the table schema.
        /// </summary>
        /// <returns>the schema for the table</returns>
        public override DataTable GetTableSchema(string tableOwner, string tableName)
        {
            DataTable dt = tableSchemaHelper(tableOwner, tableName, false);
            // The culture is set again on the returned table, which is also the cached instance.
            dt.Locale = CultureInfo.InvariantCulture;
            return dt;
        }

        /// <summary>
        /// Gets the database schema.
        /// </summary>
        /// <returns>A DataSet containing a DataTable Per Group:
        /// Database, Table, etc</returns>
        public override DataSet GetDatabaseSchema()
        {
            DataSet ds = new DataSet();
            ds.Locale = CultureInfo.InvariantCulture;

            DataTable dt = GetDatabases();
            ds.Tables.Add(dt);

            dt = GetTables();
            ds.Tables.Add(dt);

            dt = GetViews();
            ds.Tables.Add(dt);

            dt = GetProcedures();
            ds.Tables.Add(dt);

            return ds;
        }

        /// <summary>
        /// Builds the name of the resolved name.
        /// </summary>
        /// <param name="owner">The owner.</param>
        /// <param name="name">The name.</param>
        protected override string buildResolvedName(string owner, string name)
        {
            owner = _dataProvider.EscapeName(owner);
            name = _dataProvider.EscapeName(name);

            string resolvedName = name;
            if (string.IsNullOrEmpty(owner) == false)
            {
                resolvedName = string.Format("{0}.{1}", owner, name);
            }

            return resolvedName;
        }

        /// <summary>
        /// Gets the connection string.
        /// </summary>
        /// <param name="oleDbCSB">The olDb CSB.</param>
        /// <param name="connString">The conn string.</param>
        protected override string getOleDbConnectionString(OleDbConnectionStringBuilder oleDbCSB, string connString)
        {
            SqlConnectionStringBuilder sqlConnString = new SqlConnectionStringBuilder();
            sqlConnString.ConnectionString = connString;

            SqlServerConnectionStringComparer comparer = new SqlServerConnectionStringComparer(sqlConnString);

            // The SqlClient string is rebuilt for the SQLNCLI OLE DB provider so foreign keys can
            // be read through an OLE DB connection.
            oleDbCSB["Provider"] = "SQLNCLI";
            foreach (string key in sqlConnString.Keys)
            {
                // Only settings that differ from their defaults are copied.
                if (comparer.isDefault(key) == false)
                {
                    switch (key)
                    {
                        case "Data Source":
                            oleDbCSB["Server"] = sqlConnString["Data Source"];
                            break;
                        case "Initial Catalog":
                            oleDbCSB["Database"] = sqlConnString["Initial Catalog"];
                            break;
                        case "Integrated Security":
                            // Integrated Security comes back as a bool and is written in the
                            // yes/no form.
                            if (true.Equals(sqlConnString["Integrated Security"]))
                            {
                                oleDbCSB["Trusted_Connection"] = "yes";
                            }
                            else
                            {
                                oleDbCSB["Trusted_Connection"] = "no";
                            }
                            break;
                        case "User ID":
                            oleDbCSB["User ID"] = sqlConnString["User ID"];
                            break;
                        case "Password":
                            oleDbCSB["Password"] = sqlConnString["Password"];
                            break;
                        default:
                            // Any other non-default setting is logged and left out, so the OLE DB
                            // connection may differ from the SqlClient one.
                            LOGGER.Error("Unable to handle all name/value's");
                            break;
                    }
                }
            }

            return oleDbCSB.ToString();
        }

        /// <summary>
        /// Filters the on table return values.
        /// </summary>
        /// <remarks>
        /// for reference.
        /// http://msdn2.microsoft.com/en-us/library/system.data.sqlclient.sqlconnection.schematable.aspx.
        /// </remarks>
        /// <param name="dt">The dt.</param>
        /// <returns>new table with all table return functions only</returns>
        private DataTable FilterOnTableReturnValues(DataTable dt)
        {
            DataTable tableFunctionReturns = dt.Clone();
            foreach (DataRow row in dt.Rows)
            {
                // Columns 1 and 2 of the procedures table are taken as owner and name.
                string database = (string)row[1];
                string name = (string)row[2];
                // One server round trip per function to derive its parameters, and each call
                // replaces the shared select command.
                DbCommand cmd = GetStoredProcedureParameters(database, name);
                // A function is kept only when its first derived parameter is named
                // "@TABLE_RETURN_VALUE", which marks a table result; a function with no parameters
                // at all would throw here.
                if (cmd.Parameters[0].ParameterName.Equals("@TABLE_RETURN_VALUE"))
                {
                    tableFunctionReturns.ImportRow(row);
                }
            }
            return tableFunctionReturns;
        }
    }
}
