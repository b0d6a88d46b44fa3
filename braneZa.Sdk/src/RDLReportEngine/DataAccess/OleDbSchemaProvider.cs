namespace TorriRa.RDLReportEngine.DataAccess
{
    using System;
    using System.Data;
    using System.Data.Common;
    using System.Data.OleDb;
    using System.Data.SqlClient;
    using System.Globalization;
    using System.Text;
    using TorriRa.BusinessLayer.DataAccess;
    using TorriRa.RDL.DataAccess;

    /// <summary>
    /// Schema provider implementaton for OleDb
    /// </summary>
    internal class OleDbSchemaProvider : SchemaProviderImpl
    {
        /// <summary>
        /// literal table
        /// </summary>
        private DataTable _dbInfoLiteralsTable;

        /// <summary>
        /// Initializes a new instance of the <see cref="OleDbSchemaProvider"/> class.
        /// </summary>
        /// <param name="provider">The provider.</param>
        public OleDbSchemaProvider(DbDataProvider provider)
            : base(provider)
        {
        }

        /// <summary>
        /// Gets the databases.
        /// </summary>
        public override DataTable GetDatabases()
        {
            return schemaHelper(OleDbMetaDataCollectionNames.Catalogs, null);
        }

        /// <summary>
        /// Gets the tables.
        /// </summary>
        public override DataTable GetTables()
        {
            string[] restrict = new string[4];
            restrict[3] = "TABLE";
            return schemaHelper(OleDbMetaDataCollectionNames.Tables, restrict);
        }

        /// <summary>
        /// Gets the views.
        /// </summary>
        public override DataTable GetViews()
        {
            return schemaHelper(OleDbMetaDataCollectionNames.Views, null);
        }

        /// <summary>
        /// Gets the procedures.
        /// </summary>
        /// <returns>an empty table</returns>
        public override DataTable GetProcedures()
        {
            DataTable dt = new DataTable();
            dt.Locale = CultureInfo.InvariantCulture;
            return dt;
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
            DataTable dt = new DataTable();
            dt.Locale = CultureInfo.InvariantCulture;
            return dt;
        }

        /// <summary>
        /// Gets the table valued function parameters.
        /// </summary>
        /// <param name="spOwner">The sp owner.</param>
        /// <param name="spName">Name of the sp.</param>
        public override DbCommand GetTableValuedFunctionParameters(string spOwner, string spName)
        {
            throw new Exception("The method or operation is not implemented.");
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
            throw new System.Exception("The method or operation is not implemented.");
        }

        /// <summary>
        /// Gets the table schema.
        /// </summary>
        /// <returns>the schema for the table</returns>
        public override DataTable GetTableSchema(string tableOwner, string tableName)
        {
            try
            {
                return tableSchemaHelper(tableOwner, tableName, false);
            }
            catch (OleDbException ex)
            {
                // The message prefix is matched as text to spot this provider error and turn it
                // into a clearer unsupported column type message.
                if (ex.Message.StartsWith("ROW-00004:"))
                {
                    throw new DataAccessException("DataAccess.Error.UnsupportedColumnTypes");
                }

                throw;
            }
        }

        /// <summary>
        /// Gets the database schema.
        /// </summary>
        public override DataSet GetDatabaseSchema()
        {
            DataSet ds = new DataSet();
            ds.Locale = CultureInfo.InvariantCulture;

            DataTable dt = GetDatabases();
            // GetDatabases is added as returned; a null result would throw here.
            ds.Tables.Add(dt);

            dt = GetTables();
            ds.Tables.Add(dt);

            dt = GetViews();
            ds.Tables.Add(dt);

            // Procedures are always an empty table for OLE DB.
            dt = GetProcedures();
            ds.Tables.Add(dt);

            return ds;
        }

        /// <summary>
        /// Providers the specific schema helper.
        /// </summary>
        /// <param name="ownerName">Name of the owner.</param>
        /// <param name="tableName">Name of the table.</param>
        /// <param name="sourceDt">The source dt.</param>
        protected override void providerSpecificSchemaHelper(string ownerName, string tableName, DataTable sourceDt)
        {
            // Foreign keys are gathered first; primary keys are only looked up when FillSchema
            // found none.
            base.providerSpecificSchemaHelper(ownerName, tableName, sourceDt);

            // setup the primary key if required
            if (sourceDt.PrimaryKey.Length == 0)
            {
                DataTable primaryKey = getPrimaryKeys(ownerName, tableName);
                if (primaryKey.Rows.Count > 0)
                {
                    DataColumn[] pcols = new DataColumn[primaryKey.Rows.Count];
                    // Key columns are matched by name; a name not in sourceDt gives a null entry
                    // in the array.
                    for (int n = 0; n < primaryKey.Rows.Count; n++)
                    {
                        pcols[n] = sourceDt.Columns[primaryKey.Rows[n]["COLUMN_NAME"] as string];
                    }
                    sourceDt.PrimaryKey = pcols;
                }
            }
        }

        /// <summary>
        /// Gets the primary keys.
        /// </summary>
        /// <param name="ownerName">Name of the owner.</param>
        /// <param name="tableName">Name of the table.</param>
        private DataTable getPrimaryKeys(string ownerName, string tableName)
        {
            // The restriction array follows catalog, schema, table order; catalog stays null so
            // any catalog matches.
            object[] restrict = new object[3];
            restrict[1] = ownerName;
            restrict[2] = tableName;

            return ((OleDbConnection)DbConnection).GetOleDbSchemaTable(OleDbSchemaGuid.Primary_Keys, restrict);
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
                string query = "LiteralName='{0}'";
                // The schema separator is read from the provider's literal table instead of
                // assuming a dot; if the provider lists no such literal, the [0] index throws.
                string separator = DbInfoLiteralsTable.Select(
                    string.Format(query, OleDbLiteral.Schema_Separator))[0]["LiteralValue"] as string;
                StringBuilder sb = new StringBuilder();
                sb.Append(owner);
                sb.Append(separator);
                sb.Append(name);
                resolvedName = sb.ToString();
            }

            return resolvedName;
        }

        /// <summary>
        /// Gets the db info literals table.
        /// </summary>
        /// <value>The db info literals table.</value>
        protected DataTable DbInfoLiteralsTable
        {
            get
            {
                // Fetched once per instance and reused for every name built afterwards.
                if (_dbInfoLiteralsTable == null)
                {
                    _dbInfoLiteralsTable = ((OleDbConnection)DbConnection).GetOleDbSchemaTable(OleDbSchemaGuid.DbInfoLiterals, null);
                }
                return _dbInfoLiteralsTable;
            }
        }

        /// <summary>
        /// Gets the connection string.
        /// </summary>
        /// <param name="oleDbCSB">The olDb CSB.</param>
        /// <param name="connString">The conn string.</param>
        protected override string getOleDbConnectionString(OleDbConnectionStringBuilder oleDbCSB, string connString)
        {
            // The stored connection string is already an OLE DB string, so it is parsed and
            // written back; the builder passed in is not used.
            OleDbConnectionStringBuilder oleConn = new OleDbConnectionStringBuilder();
            oleConn.ConnectionString = connString;
            return oleConn.ToString();
        }

        /// <summary>
        /// Filters the on table return values, SQL server 2000.
        /// </summary>
        /// <param name="dt">The dt.</param>
        /// <returns>new table with all table return functions only</returns>
        private DataTable FilterOnTableReturnValues(DataTable dt)
        {
            DataTable tableFunctionReturns = dt.Clone();
            foreach (DataRow row in dt.Rows)
            {
                int pos = Convert.ToInt32(row["ORDINAL_POSITION"]);
                int parameterType = Convert.ToInt32(row["PARAMETER_TYPE"]);
                string typeName = Convert.ToString(row["TYPE_NAME"]);
                string schema = Convert.ToString(row["PROCEDURE_SCHEMA"]);

                // from SQLTypeInformation types 'table', skipping system functions
                if (pos.Equals(0) && parameterType.Equals(4) && 0 == string.Compare(typeName, "TABLE", true) && 0 != string.Compare(schema, "sys", true))
                {
                    string name = Convert.ToString(row["PROCEDURE_NAME"]);
                    // Any ";" suffix on the name is removed, e.g. "fn;1" becomes "fn", before the
                    // row is copied.
                    int endOfRealName = name.IndexOf(";");
                    if (-1 != endOfRealName)
                    {
                        name = name.Remove(name.IndexOf(";"));
                    }
                    row[2] = name;
                    tableFunctionReturns.ImportRow(row);
                }
            }
            return tableFunctionReturns;
        }
    }
}
