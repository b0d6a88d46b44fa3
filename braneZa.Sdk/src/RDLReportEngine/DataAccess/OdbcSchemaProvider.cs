namespace TorriRa.RDLReportEngine.DataAccess
{
    using System.Data;
    using System.Data.Common;
    using System.Data.Odbc;
    using System.Data.OleDb;
    using System.Data.SqlClient;
    using System.Globalization;
    using TorriRa.BusinessLayer.DataAccess;
    using TorriRa.RDL.DataAccess;

    /// <summary>
    /// Odbc schema provider
    /// </summary>
    internal class OdbcSchemaProvider : SchemaProviderImpl
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="OdbcSchemaProvider"/> class.
        /// </summary>
        /// <param name="provider">The provider.</param>
        public OdbcSchemaProvider(DbDataProvider provider)
            : base(provider)
        {
        }

        /// <summary>
        /// Gets the databases.
        /// </summary>
        public override DataTable GetDatabases()
        {
            // ODBC returns no database list; GetDatabaseSchema checks for this null before adding
            // it.
            return null;
        }

        /// <summary>
        /// Gets the tables.
        /// </summary>
        public override DataTable GetTables()
        {
            return schemaHelper(OdbcMetaDataCollectionNames.Tables, null);
        }

        /// <summary>
        /// Gets the views.
        /// </summary>
        public override DataTable GetViews()
        {
            return schemaHelper(OdbcMetaDataCollectionNames.Views, null);
        }

        /// <summary>
        /// Gets the procedures.
        /// </summary>
        public override DataTable GetProcedures()
        {
            // Only the fourth restriction, PROCEDURE_TYPE, is set, asking for procedures; the
            // others stay null and do not filter.
            string[] restrict = new string[4];
            restrict[3] = "SQL_PT_PROCEDURE";
            return schemaHelper(OdbcMetaDataCollectionNames.Procedures, restrict);
        }

        /// <summary>
        /// Gets the Table Valued Functions.
        /// </summary>
        /// <returns>
        /// Table Valued Functions
        /// </returns>
        /// <exception cref="System.Exception">thrown if Table valued functions are not supported by underlying database</exception>
        public override DataTable GetTableValuedFunctions()
        {
            throw new System.Exception("The method or operation is not implemented.");
        }

        /// <summary>
        /// Gets the table valued function parameters.
        /// </summary>
        /// <param name="spOwner">The sp owner.</param>
        /// <param name="spName">Name of the sp.</param>
        public override DbCommand GetTableValuedFunctionParameters(string spOwner, string spName)
        {
            throw new System.Exception("The method or operation is not implemented.");
        }

        /// <summary>
        /// Gets the stored procedure schema.
        /// </summary>
        /// <param name="cmd">The CMD.</param>
        /// <returns>
        /// containing the schema for the stored procedure if declared with .net 2.0 or later
        /// </returns>
        public override DataTable GetStoredProcedureSchema(DbCommand cmd)
        {
            throw new System.Exception("The method or operation is not implemented.");
        }

        /// <summary>
        /// Gets the stored procedure parameters.
        /// </summary>
        /// <param name="spOwner">The sp owner.</param>
        /// <param name="spName">Name of the sp.</param>
        public override DbCommand GetStoredProcedureParameters(string spOwner, string spName)
        {
            throw new System.NotSupportedException("GetStoredProcedureParameters");
        }

        /// <summary>
        /// Gets the table schema.
        /// </summary>
        /// <returns>the schema for the table</returns>
        public override DataTable GetTableSchema(string tableOwner, string tableName)
        {
            // tableSchemaHelper calls buildResolvedName, which throws in this class, so this call
            // always fails.
            return tableSchemaHelper(tableOwner, tableName, false);
        }

        /// <summary>
        /// Gets the database schema.
        /// </summary>
        public override DataSet GetDatabaseSchema()
        {
            DataSet ds = new DataSet();
            ds.Locale = CultureInfo.InvariantCulture;

            DataTable dt = GetDatabases();
            // Only the databases table may be null here; the other three are added as returned.
            if (dt != null)
            {
                ds.Tables.Add(dt);
            }

            dt = GetTables();
            ds.Tables.Add(dt);

            dt = GetViews();
            ds.Tables.Add(dt);

            dt = GetProcedures();
            ds.Tables.Add(dt);

            return ds;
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

            // The connection string is read as a SqlClient string and rebuilt for the SQLNCLI OLE
            // DB provider, so it only works when the ODBC source points at SQL Server.
            oleDbCSB["Provider"] = "SQLNCLI";
            foreach (string key in sqlConnString.Keys)
            {
                // Keys left at their default value are skipped, so only settings the user changed
                // are carried over.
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
                            // The builder gives Integrated Security back as a bool; it is turned
                            // into the yes/no form the OLE DB string uses.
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
                            // Any other non-default setting is logged and left out of the OLE DB
                            // string.
                            LOGGER.Error("Unable to handle all name/value's");
                            break;
                    }
                }
            }

            return oleDbCSB.ToString();
        }

        /// <summary>
        /// Builds the name of the resolved name.
        /// </summary>
        /// <param name="owner">The owner.</param>
        /// <param name="name">The name.</param>
        protected override string buildResolvedName(string owner, string name)
        {
            throw new System.Exception("The method or operation is not implemented.");
        }
    }
}
