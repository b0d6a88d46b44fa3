/*
 * Refreshes a report data set's field list from its query's column schema, and fetches query rows
 * into a System.Data.DataSet for reports and sample values. Both paths take the data set's
 * DbDataProvider, open a connection through connectToDb (which retries the logon and can ask for
 * new credentials), run a command built from the evaluated query text, and dispose the provider
 * and connection in a finally block. Sample-value lookups rewrite the data set's query text in
 * place: they restrict the columns, add TOP or DISTINCT, cut the WHERE clause or wrap the query
 * with ROWNUM. They then run it through GetDataForDataSet with query parameters ignored and put
 * the saved text back. The registered factory table and the filtered provider list are cached
 * lazily on the single shared instance.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Text.RegularExpressions;
using TorriRa.BusinessLayer.DataAccess;
using TorriRa.BusinessLayer.Report;
using TorriRa.Logging;
using TorriRa.RDL;
using DataRow = System.Data.DataRow;
using TorriRa.RDL.DataAccess;
using TorriRa.Sdk.Properties;

namespace TorriRa.RDLReportEngine.DataAccess
{
    /// <summary>
    /// Singleton: the private constructor and static _instance mean every caller shares the
    /// provider caches held below.
    /// </summary>
    internal class DataAccessEngineImpl : DataAccessEngine
    {
        /// <summary>
        /// The logger is keyed by the base type DataAccessEngine, so this class's messages appear
        /// under that name.
        /// </summary>
        private static ILogger LOGGER = LogManager.Instance.GetLogger(typeof(DataAccessEngine));
        private static DataAccessEngineImpl _instance = new DataAccessEngineImpl();

        /// <summary>
        /// The DbProviderFactories registration table, loaded on first use by getDataProviders and
        /// kept from then on; DataProviderList and GetDataProvider both read its InvariantName
        /// column.
        /// </summary>
        private DataTable _providers;
        /// <summary>
        /// Filtered provider kinds built once by DataProviderList; null means the list has not been
        /// built yet.
        /// </summary>
        private List<DataProviderType> _providerList;
        private DataAccessEngineImpl()
        {
        }

        /// <summary>
        /// Access the singleton instance
        /// </summary>
        static public DataAccessEngineImpl Instance
        {
            // Keeps the debugger from stepping into this one-line getter.
            [System.Diagnostics.DebuggerStepThrough]
            get
            {
                return _instance;
            }
        }

        /// <summary>
        /// Pings the machine.
        /// </summary>
        /// <param name="machinename">The machinename.</param>
        /// <returns></returns>
        public override bool PingMachine(string machinename)
        {
            // Only a Found result counts as reachable; every other ServerPingResult gives false.
            SqlServerPing ping = new SqlServerPing();
            return ping.PingMachine(machinename) == ServerPingResult.Found;
        }

        /// <summary>
        /// Gets the data provider list.
        /// </summary>
        /// <value>The data provider list.</value>
        public override List<DataProviderType> DataProviderList
        {
            get
            {
                // Built on the first read only, so registrations made after that are not reflected
                // in the returned list.
                if (_providerList == null)
                {
                    _providerList = new List<DataProviderType>();
                    foreach (DataRow dr in getDataProviders().Rows)
                    {
                        // IndexOf without a comparison argument is case-sensitive here, so
                        // "System.Data.SqlClient" passes while "System.Data.Odbc" does not contain
                        // "ODBC" and is skipped; each passing name is mapped to a
                        // DataProviderType.
                        string provider = (string)dr["InvariantName"];
                        if (provider.IndexOf("SqlClient") >= 0 ||
                            provider.IndexOf("ODBC") >= 0)
                            _providerList.Add(getDataProviderFriendlyName(provider));
                    }
                }
                return _providerList;
            }
        }

        /// <summary>
        /// Gets the name of the data provider friendly.
        /// </summary>
        /// <param name="name">The name.</param>
        /// <returns></returns>
        private DataProviderType getDataProviderFriendlyName(string name)
        {
            // Checks use > 0, so a match at index 0 is not taken, and they run in this order, so a
            // name containing both ODBC and SQL maps to ODBC; "System.Data.SqlClient" has "Sql" at
            // index 12 and maps to SQL.
            if (name.IndexOf("ODBC", StringComparison.OrdinalIgnoreCase) > 0)
                return DataProviderType.ODBC;

            if (name.IndexOf("SQL", StringComparison.OrdinalIgnoreCase) > 0)
                return DataProviderType.SQL;

            if (name.IndexOf("ORACLE", StringComparison.OrdinalIgnoreCase) > 0)
                return DataProviderType.ORACLE;

            if (name.IndexOf("OleDB", StringComparison.OrdinalIgnoreCase) > 0)
                return DataProviderType.OLEDB;

            // Names matching none of the four texts fall back to ODBC.
            return DataProviderType.ODBC;
        }

        /// <summary>
        /// Adds the a default chosen value.
        /// </summary>
        /// <param name="param">The param.</param>
        internal static void AddDefaultChosenValue(TorriRa.RDL.ReportParameter param)
        {
            // The default is picked by the parameter's declared type and stored as a string:
            // Boolean gives "False", Integer and Float give "0", DateTime gives default(DateTime)
            // in the current culture's format, and any other type gives an empty string.
            object newValue;
            switch (param.DataType)
            {
                case DataType.Boolean: newValue = false; break;
                case DataType.DateTime: newValue = default(DateTime); break;
                case DataType.Integer: newValue = 0; break;
                case DataType.Float: newValue = (float)0; break;
                default: newValue = string.Empty; break;
            };
            // Appends rather than replaces, so callers only use this when ChosenValue is empty.
            param.ChosenValue.Add(newValue.ToString());
        }

        /// <summary>
        /// Re-reads the column schema of the data set's query and re-creates its database fields
        /// without fetching rows. It returns false when there is no provider, no connection or a
        /// null command text, and true otherwise. Any exception restores the fields cached before
        /// the refresh, is logged and is rethrown.
        /// </summary>
        internal bool UpdateDataSetFieldsCollection(TorriRa.RDL.DataSet rdlDSet)
        {
            DbDataProvider dbProvider = null;
            DbConnection conn = null;
            DbDataAdapter da = null;
            // Parameters given a temporary default below; finally clears their ChosenValue again
            // so the report's parameters end as they began.
            List<ReportParameter> toBeResetParams = new List<ReportParameter>();
            /// save schema incase of problems.
            ArrayList schemaFields = new ArrayList(rdlDSet.Fields.Count);
            // Every change to the fields and parameters happens inside this try, so the catch can
            // roll back the fields and the finally can undo the parameter defaults.
            try
            {
                /// Remove fields scheme from rdl
                RemoveAndCacheOldDatabaseFields(rdlDSet.Fields, schemaFields);

                // Temporarly workaround related to ReportParameter.ChosenValue
                // that contains no entries: need a better fix.
                foreach (ReportParameter param in rdlDSet.OwnerReport.ReportParameters)
                {
                    // Only parameters with no values get a default, so each report parameter has
                    // at least one value while the query text is evaluated and parameterized;
                    // those parameters are recorded for the reset.
                    if (param.ChosenValue.Count == 0)
                    {
                        toBeResetParams.Add(param);
                        AddDefaultChosenValue(param);
                    }
                }

                TorriRa.RDL.DataSet dSet = rdlDSet;

                TorriRa.RDL.DataSource dbSource = dSet.DataSource;

                // A data set without a data source raises an RDLException carrying its display
                // name, which the catch below answers by restoring the cached fields.
                if (dbSource == null)
                    throw new RDLException("DataAccess.Error.CannotFindDataSourceForDataSet", new string[] { dSet.DisplayName });

                // create the source
                dbProvider = dbSource.DbDataProvider;

                // No provider means no schema can be read; false is returned and the finally still
                // resets the parameter defaults.
                if (dbProvider == null)
                    return false;

                // create the connection
                conn = connectToDb(dbSource);
                if (conn == null)
                    return false;

                // create the adapter
                DbCommand cmd = dbProvider.Factory.CreateCommand();
                cmd.Connection = conn;
                cmd.CommandType = dSet.Query.CommandType;

                //evaluate syntax
                object expressionText = dSet.Query.CommandText.Evaluate();
                // The command text is an expression; a null result stops the refresh with false.
                if (expressionText == null)
                    return false;
                cmd.CommandText = expressionText.ToString();

                // For stored procedures the schema comes from the provider's schema provider
                // instead of a schema-only execution, and each column of the returned table
                // becomes a field.
                if (cmd.CommandType == CommandType.StoredProcedure)
                {
                    dbProvider.ParameterizeQuery(cmd, dSet);

                    // Parameters are bound first because the schema provider works from the
                    // prepared command.
                    DataTable dt = dbProvider.GetSchemaProvider().GetStoredProcedureSchema(cmd);
                    // Fix up SP columns names 
                    fixUpSPColumnNames(dt, rdlDSet);
                }
                else
                {
                    // OleDb commands run schema-only without bound parameters, so everything from
                    // the first WHERE between whitespace to the end of the text is cut, across
                    // line breaks thanks to Singleline. For example, "SELECT a FROM t WHERE x = ?
                    // ORDER BY a" becomes "SELECT a FROM t".
                    if (dbProvider is OleDbDataProvider)
                    {
                        cmd.CommandText = Regex.Replace(cmd.CommandText, @"\s\bWHERE\b\s.*", "", RegexOptions.IgnoreCase | RegexOptions.Singleline);
                    }
                    else
                    {
                        dbProvider.ParameterizeQuery(cmd, dSet);
                    }

                    DataTable dt;
                    // SchemaOnly returns column metadata with no rows; the reader is disposed
                    // before fields are added, while the connection stays open until the finally
                    // block.
                    using (DbDataReader dr = cmd.ExecuteReader(CommandBehavior.SchemaOnly))
                    {
                        dt = dr.GetSchemaTable();
                        if (dt == null)
                        {
                            throw new DataAccessException("UIControl.QueryBuilder.QueryBuilderTable.SQLErrorWhenGettingSchema");
                        }
                    }
                    // Fix up duplicated columns names 
                    fixUpDuplicatesColumnNames(dbProvider, dt, cmd, rdlDSet);
                }

                // Text boxes are revalidated against the new field list only when the data set
                // belongs to a DataSets collection.
                if (rdlDSet.ParentElement is DataSets)
                {
                    ((DataSets)rdlDSet.ParentElement).ValidateTextboxes();
                }
            }
            catch (Exception ex)
            {
                // Rollback: the list is cleared and every cached field is re-added in its original
                // order, including those that were never removed.
                rdlDSet.Fields.Clear();
                foreach (Field fld in schemaFields)
                {
                    rdlDSet.Fields.Add(fld);
                }
                // The original exception is rethrown unchanged after logging, so callers see the
                // real failure.
                LOGGER.Error("Unknown", ex);
                throw;
            }
            finally
            {
                // Restaure temporaly modification to the report parameter
                foreach (ReportParameter param in toBeResetParams)
                    param.ChosenValue.Clear();

                // The provider is disposed before the connection, on every exit path, including
                // the early false returns.
                if (dbProvider != null)
                    ((IDisposable)dbProvider).Dispose();

                if (conn != null)
                    ((IDisposable)conn).Dispose();

                if (da != null)
                    ((IDisposable)da).Dispose();
            }
            // Reached only when the schema was read and the fields were rebuilt.
            return true;
        }
        /// <summary>
        /// Fixes up SP columns names.
        /// </summary>
        /// <param name="dt">The dt.</param>
        /// <param name="rdlDSet">The RDL D set.</param>
        private void fixUpSPColumnNames(DataTable dt, TorriRa.RDL.DataSet rdlDSet)
        {
            // Each schema column becomes one field: the name is made CLS-compliant, the original
            // column name is passed as the second argument, and the CLR type's full name and
            // MaxLength are copied; columns are added in order with no duplicate check.
            foreach (DataColumn column in dt.Columns)
            {
                // Add cls complaint name to second parameter...
                Field field = rdlDSet.Fields.Add(RDLUtil.convertToClsComplaintName(column.ColumnName), column.ColumnName, null);
                field.TypeName = column.DataType.FullName;
                field.Length = column.MaxLength;
            }
        }

        /// <summary>
        /// Removes old scheme info (if exist) from report fields and add old fields to cached fields list
        /// </summary>
        /// <param name="fields"></param>
        /// <param name="cacheFields"></param>
        private void RemoveAndCacheOldDatabaseFields(Fields fields, ArrayList cacheFields)
        {
            // Removal happens after the loop, so the collection is not changed while it is being
            // enumerated.
            ArrayList deletedFields = new ArrayList();
            foreach (Field field in fields)
            {
                // Every field is cached, kept ones included, so the catch in
                // UpdateDataSetFieldsCollection can rebuild the complete original list.
                cacheFields.Add(field);
                // Fields whose Value has no source text are removed so the schema read can add
                // them again; fields whose Value holds source text stay in place.
                if (string.IsNullOrEmpty(field.Value.Source))
                {
                    deletedFields.Add(field);
                }
            }

            // Second pass: each field collected above is taken out of the live collection.
            foreach (Field deletedField in deletedFields)
            {
                fields.Remove(deletedField);
            }
        }

        /// <summary>
        /// Fixes up duplicates columns names.
        /// </summary>
        /// <param name="dt">The dt.</param>
        /// <param name="rdlDSet">The RDL D set.</param>
        private bool fixUpDuplicatesColumnNames(DbDataProvider dbProvider, DataTable dt, DbCommand cmd, TorriRa.RDL.DataSet rdlDSet)
        {
            // Used as a set, where only the keys matter, with the default case-sensitive string
            // comparison. The first column with a given name becomes a field, and later columns
            // with the same name are logged and skipped. For example, columns Id, Name, Id give
            // fields Id and Name, and one warning.
            Dictionary<string, string> columnNames = new Dictionary<string, string>();
            string originalName;

            foreach (DataRow row in dt.Rows)
            {
                // Each row of a reader schema table describes one result column through its
                // ColumnName, DataType and ColumnSize entries.
                originalName = (string)row["ColumnName"];

                if (columnNames.ContainsKey(originalName))
                {
                    LOGGER.WarnFormat("duplicate column: {0}", originalName);
                }
                else
                {
                    columnNames[originalName] = null;
                    
                    // Add cls complaint name to second parameter...
                    Field field = rdlDSet.Fields.Add(RDLUtil.convertToClsComplaintName(originalName), originalName, null);
                    field.TypeName = ((Type)row["DataType"]).FullName;
                    // ColumnSize comes back boxed, so Convert.ToInt32 turns it into the field
                    // length.
                    field.Length = Convert.ToInt32(row["ColumnSize"]);
                }
            }

            // Always true; UpdateDataSetFieldsCollection does not read the result.
            return true;
        }

        /// <summary>
        /// Fetches rows with the report's query parameters bound.
        /// </summary>
        internal System.Data.DataSet GetDataForDataSet(TorriRa.RDL.DataSet dataSet)
        {
            return GetDataForDataSet(dataSet, false);
        }


        /// <summary>
        /// Gets the data for DataSet.
        /// </summary>
        /// <param name="dataSet">The data set.</param>
        /// <param name="ignoreQueryParameters">if set to <c>true</c> [ignore query parameters].</param>
        /// <returns></returns>
        internal System.Data.DataSet GetDataForDataSet(TorriRa.RDL.DataSet dataSet, bool ignoreQueryParameters)
        {
            // Returns null when there is no provider or connection, or when the fetch is
            // cancelled; otherwise it returns a new DataSet, which the caller owns and must
            // dispose.
            System.Data.DataSet dSet = null;
            DbDataProvider dbProvider = null;
            DbConnection conn = null;
            DbDataAdapter da = null;
            try
            {
                TorriRa.RDL.DataSet ds = dataSet;
                TorriRa.RDL.DataSource dbSource = ds.DataSource;
                dbProvider = dbSource.DbDataProvider;

                // create the source
                if (dbProvider == null)
                    return null;

                // create the connection
                conn = connectToDb(dbSource);
                if (conn == null)
                    return null;

                try
                {
                    if (LOGGER.IsDebugEnabled)
                        LOGGER.DebugFormat("GetDataForDataSet({0}) data source: {1}", dataSet.Name, conn.DataSource);

                        // create the adapter
                    DbCommand cmd = dbProvider.Factory.CreateCommand();
                    cmd.CommandType = ds.Query.CommandType;
                    cmd.Connection = conn;
                    // The command timeout and the batch size below both come from application
                    // settings rather than from the report.
                    cmd.CommandTimeout = Settings.Default.DataQueryTimeout;
                    //evaluate syntax
                    object expressionText = ds.Query.CommandText.Evaluate();
                    if (expressionText != null)
                        cmd.CommandText = expressionText.ToString();
                    else
                        cmd.CommandText = null;

                    // GetSampleFieldData passes true because it has already cut the WHERE clause
                    // from the text before calling here.
                    if (!ignoreQueryParameters)
                    {
                        dbProvider.ParameterizeQuery(cmd, dataSet);
                    }

                    // Reset before fetching; the flag is checked between batches, so setting it
                    // stops the fetch after the Fill in progress.
                    dataSet.GetDataCancelled = false;

                    // get the data back...
                    da = dbProvider.Factory.CreateDataAdapter();
                    da.SelectCommand = cmd;

                    dSet = new System.Data.DataSet();
                    dSet.Locale = System.Globalization.CultureInfo.InvariantCulture;

                    // Rows are fetched in pages of batchSize into the table named after the data
                    // set, and a page shorter than batchSize ends the loop. For example, with a
                    // batch size of 1000 and 2500 rows, the fills return 1000, 1000 and 500, and
                    // offset ends at 2500.
                    int offset = 0;
                    int batchSize = Settings.Default.DataBatchSize;
                    int size = batchSize;
                    while (size == batchSize && !dataSet.GetDataCancelled)
                    {
                        if (dataSet.GetDataCancelled)
                            break;
                        // Each call runs the select command again and skips the first offset
                        // records before adding up to batchSize rows.
                        size = da.Fill(dSet, offset, batchSize, ds.Name);
                        offset += size;
                    }

                    // This happens only if cancel while waiting for the first batch..
                    if (dataSet.GetDataCancelled)
                    {
                        // Whenever the flag is set after the loop, the rows already filled are
                        // discarded and null is returned.
                        dSet.Dispose();
                        dSet = null;
                    }

                    // Tables[0] is the table filled under the data set's name, the only table this
                    // DataSet holds.
                    if (LOGGER.IsDebugEnabled && dSet != null)
                        LOGGER.DebugFormat("GetDataForDataSet({0}) query: [{1}] returned: {2} rows", ds.Name, cmd.CommandText, dSet.Tables[0].Rows.Count.ToString());
                }
                catch (System.Data.SqlClient.SqlException e)
                {
                    // The SqlException is wrapped with a message key; the outer catch(Exception)
                    // then logs the wrapper and rethrows it.
                    DataAccessException dae = new DataAccessException(e, "DataAccess.Error.SqlRetrieveError", new string[] { e.Message });
                    throw dae;
                } // CATCH
            }
            catch (OutOfMemoryException e)
            {
                // Memory exhaustion while filling large results is turned into a
                // DataAccessException carrying a general message key.
                LOGGER.Error("query failed", e);
                throw new DataAccessException(e, "General.Message", new string[] { e.Message }); // Out of memory...
            }
            catch (Exception e)
            {
                LOGGER.Error("query failed", e);
                throw;
            }
            finally
            {
                // The returned DataSet is not disposed here; only the provider, connection and
                // adapter are.
                if (dbProvider != null)
                    ((IDisposable)dbProvider).Dispose();

                if (conn != null)
                    ((IDisposable)conn).Dispose();

                if (da != null)
                    ((IDisposable)da).Dispose();

            }
            return dSet;
        }

        /// <summary>
        /// Gets the sample field data.
        /// </summary>
        /// <param name="field">The field.</param>
        public override DataTable GetSampleFieldData(TorriRa.RDL.Field field)
        {
            // Sample size comes from the DBSampleDataRows setting.
            return GetSampleFieldData(field, Settings.Default.DBSampleDataRows);
        }

        /// <summary>
        /// Gets the sample field data.
        /// </summary>
        /// <param name="field">The field.</param>
        /// <param name="maxRows">Number of rows to return.</param>
        /// <returns></returns>
        public override DataTable GetSampleFieldData(TorriRa.RDL.Field field, int maxRows)
        {
            // Tries four query variants in order: distinct over the whole query, then the plain
            // whole query, then distinct over the one column, then the plain one column. The first
            // variant that does not throw wins, even when its result is null. A
            // ConnectionException is rethrown at once, since other query text would meet the same
            // connection; any other exception is logged as a warning and the next variant runs. If
            // all four fail, an empty table is returned.
            try
            {
                return GetSampleFieldData(field, maxRows, true, false);
            }
            catch (ConnectionException)
            {
                throw;
            }
            catch (Exception ex)
            {
                LOGGER.Warn("sampledata failed w/distinct", ex);
            }
            try
            {
                return GetSampleFieldData(field, maxRows, false, false);
            }
            catch (ConnectionException)
            {
                throw;
            }
            catch (Exception ex)
            {
                LOGGER.Warn("sampledata failed w/out distinct", ex);
            }
            try
            {
                return GetSampleFieldData(field, maxRows, true, true);
            }
            catch (ConnectionException)
            {
                throw;
            }
            catch (Exception ex)
            {
                LOGGER.Warn("sampledata failed with modification to the query string with distinct", ex);
            }
            try
            {
                return GetSampleFieldData(field, maxRows, false, true);
            }
            catch (ConnectionException)
            {
                throw;
            }
            catch (Exception ex)
            {
                LOGGER.Warn("sampledata failed with modification to the query string w/o distinct", ex);
            }

            // Just return empty datatable
            return new DataTable{Locale = System.Globalization.CultureInfo.InvariantCulture};
        }

        /// <summary>
        /// Gets the sample field data.
        /// </summary>
        /// <param name="field">The field.</param>
        /// <param name="maxRows">The max rows.</param>
        /// <param name="distinctValues">if set to <c>true</c> [distinct values].</param>
        /// <param name="onlyFetchField">if set to <c>true</c> [only fetch field].</param>
        /// <returns></returns>
        private DataTable GetSampleFieldData(TorriRa.RDL.Field field, int maxRows, bool distinctValues, bool onlyFetchField)
        {
            // Temporarily rewrites the owning data set's query text into a sample query, runs it,
            // and returns the first result table, or null when GetDataForDataSet returns null.
            DataTable dt = null;

            // The casts assume the field sits in a Fields collection whose parent is a data set.
            TorriRa.RDL.Fields myFields = (Fields)field.ParentElement; 
            TorriRa.RDL.DataSet myDataSet = (TorriRa.RDL.DataSet)myFields.ParentElement;
            TorriRa.RDL.DataSource myDataSource = myDataSet.DataSource;
            // The unevaluated source text is saved so the finally block can put it back after the
            // temporary rewrite.
            string savedQueryString = myDataSet.Query.CommandText.ToString();

            try
            {
                // An empty OLE DB provider name in the connection properties is taken as
                // SqlClient, which enables the TOP rewrite; a provider name containing msdaora or
                // OraOLEDB, in any case, enables the ROWNUM wrapping.
                bool isMsSqlServerProvider = string.IsNullOrEmpty(myDataSource.CurrentConnectionProperties.ConnectionStringHelper.Provider);
                bool isOracleProvider = myDataSource.CurrentConnectionProperties.ConnectionStringHelper.Provider.IndexOf("msdaora", StringComparison.OrdinalIgnoreCase) >= 0 ||
                                        myDataSource.CurrentConnectionProperties.ConnectionStringHelper.Provider.IndexOf("OraOLEDB", StringComparison.OrdinalIgnoreCase) >= 0;

                // If the text evaluates to null, queryString stays null and the regex calls below
                // throw, which the public overload logs before trying the next variant.
                object expressionText = myDataSet.Query.CommandText.Evaluate();
                string queryString = null;
                if (expressionText != null)
                    queryString = expressionText.ToString().Trim();

                if (onlyFetchField)
                {
                    string fieldName = field.Name;
                    // Looks for an alias of the field: a word, optional spaces, "as", optional
                    // spaces, then the field name. For "SELECT t.cust_id AS CustomerId FROM t" and
                    // the field CustomerId, the match is "cust_id AS CustomerId" (\w stops at the
                    // dot), and that text becomes the column list.
                    Match fields = Regex.Match(queryString, @"(?<fields>\w*\s*as\s*)" + fieldName, RegexOptions.IgnoreCase);

                    if (fields.Success)
                    {
                        fieldName = fields.Value;
                    }

                    // The lazy match stops at the first FROM, and the count of 1 limits the swap
                    // to the first SELECT. Without Singleline, the dot does not cross line breaks,
                    // so a column list spread over several lines is left as it was.
                    Regex select = new Regex(@"\bselect\b.*?\bfrom\b", RegexOptions.IgnoreCase);
                    queryString = select.Replace(queryString, string.Format("select {0} from", fieldName), 1);
                }

                // TOP is added before DISTINCT on purpose: the distinct step then puts its keyword
                // straight after SELECT, giving "select distinct top (50) ..." for 50 rows; a
                // query that already contains TOP anywhere is not limited here.
                if (isMsSqlServerProvider && maxRows > 0)
                {
                    Regex topUsage = new Regex(@"\btop\b", RegexOptions.IgnoreCase);
                    if (!topUsage.IsMatch(queryString))
                    {
                        // Every SELECT in the text gets the limit, subqueries included.
                        queryString = Regex.Replace(queryString, @"\bselect\b", string.Format("select top ({0})", maxRows), RegexOptions.IgnoreCase);
                    }
                }

                if (distinctValues)
                {
                    //With regards to posiable silly sql statement, such as "select * distinct xxx", and returning groups instead...
                    Regex star = new Regex(@"\bselect\b.*\*.*\bfrom\b", RegexOptions.IgnoreCase);
                    bool hasStart = star.IsMatch(queryString);

                    Regex inner_distinct = new Regex(@"\bdistinct\b", RegexOptions.IgnoreCase);
                    bool hasDistinct = inner_distinct.IsMatch(queryString);

                    //Put distinct after select allways.
                    if (!hasStart && !hasDistinct)
                        queryString = Regex.Replace(queryString, @"\bselect\b", "select distinct", RegexOptions.IgnoreCase);
                }

                // The text is cut at the first WHERE in any case, which drops the condition and
                // everything after it, such as ORDER BY or GROUP BY; a WHERE inside a subquery
                // cuts there as well.
                string[] queryParts = Regex.Split(queryString, @"\bwhere\b", RegexOptions.IgnoreCase);
                if (queryParts.Length > 1)
                {
                    queryString = queryParts[0];
                }

                // The wrapping comes after the WHERE cut, so its own WHERE ROWNUM clause survives.
                if (isOracleProvider && maxRows > 0)
                {
                    // For Oracle, rows are limited with ROWNUM on an outer query, so trailing
                    // ORDER BY or GROUP BY clauses of the inner query stay valid.
                    queryString = string.Format("SELECT * FROM ({0}) WHERE ROWNUM <= {1}", queryString, maxRows);
                }

                // The rewrite is stored in the data set's query because GetDataForDataSet
                // evaluates Query.CommandText itself.
                myDataSet.Query.CommandText.SetSourceAndValidate(queryString);

                // Parameters are ignored because the WHERE clause that held them has been cut.
                System.Data.DataSet dSet = GetDataForDataSet(myDataSet, true);
                if (dSet == null)
                    return null;

                dt = dSet.Tables[0];
                if (LOGGER.IsDebugEnabled)
                    LOGGER.Debug(string.Format("GetSampleFieldData() dataset {0} field {1} returned {2} rows", myDataSet.Name, field.Name, dt.Rows.Count));
            }
            finally
            {
                // Runs on success and on failure; the text is restored only when it differs
                // ignoring case, so a rewrite that changed only letter case stays in place.
                if (!savedQueryString.Equals(myDataSet.Query.CommandText.ToString(), StringComparison.OrdinalIgnoreCase))
                    myDataSet.Query.CommandText.SetSourceAndValidate(savedQueryString);
            }
            return dt;
        }

        /// <summary>
        /// Gets the unique sample field data.
        /// </summary>
        /// <param name="field">The field.</param>
        /// <returns></returns>
        public override System.Collections.IEnumerable GetUniqueSampleFieldData(TorriRa.RDL.Field field, bool sortValues)
        {
            List<object> list;
            // Takes its rows through the four-variant fallback with the configured sample size;
            // the table is disposed when the block ends, after the values are copied out.
            using (DataTable dataTable = GetSampleFieldData(field))
            {
                // A field with a DataField reads that column from each row; a field without one
                // evaluates its Value expression, which needs the owning data set to carry the
                // current row.
                Expression expr = string.IsNullOrEmpty(field.DataField) ? field.Value : null;
                TorriRa.RDL.DataSet dataSet = null;
                if (expr != null)
                {
                    if (field.ParentElement != null)
                    {
                        dataSet = field.ParentElement.ParentElement as TorriRa.RDL.DataSet;
                    }

                    if (dataSet == null)
                    {
                        // Without an owning data set no value can be evaluated, so an empty array
                        // is returned and the table is still disposed.
                        return new object[] { };
                    }
                }

                object value;
                try
                {
                    list = new List<object>(dataTable.Rows.Count);
                    foreach (DataRow row in dataTable.Rows)
                    {
                        try
                        {
                            if (expr == null)
                            {
                                value = row[field.DataField];
                            }
                            else
                            {
                                // The expression reads the row through dataSet.DataRow, so it is
                                // set before every Evaluate; the finally block clears it so no row
                                // stays attached.
                                dataSet.DataRow = row;
                                value = expr.Evaluate();
                            }

                            // Contains uses Equals, so duplicates are dropped and values keep
                            // their first-seen order; a row whose read or evaluation throws is
                            // skipped.
                            if (!list.Contains(value))
                            {
                                list.Add(value);
                            }
                        }
                        catch
                        {
                            // keep going...
                        }
                    }
                }
                finally
                {
                    if (dataSet != null)
                    {
                        dataSet.DataRow = null;
                    }
                }
            }

            if (sortValues)
            {
                // Sorting happens after removing duplicates, using RDLUtil.CompareObjects.
                list.Sort(RDLUtil.CompareObjects);
            }

            return list;
        }

        /// <summary>
        /// Gets the data provider.
        /// </summary>
        /// <param name="ds">The DS.</param>
        /// <returns></returns>
        public override DbDataProvider  GetDataProvider(DataSource ds)
        {
            // Without connection properties there is nothing to match against, so null is
            // returned.
            if (ds == null || ds.CurrentConnectionProperties == null)
                return null;

            DbDataProvider dbFactory = null;
            foreach (DataRow dr in getDataProviders().Rows)
            {
                // The first factory whose invariant name contains the configured provider text
                // wins, ignoring case. The loop stops there even if that provider is not handled,
                // so the result may be null. Only that factory is loaded, so a registered one that
                // cannot load (OleDb under Mono) does not stop the others.
                if (((string)dr["InvariantName"]).IndexOf(
                    RDLUtil.ConvertToString(
                    ds.CurrentConnectionProperties.DataProvider), StringComparison.OrdinalIgnoreCase) >= 0)
                {
                    DBProviderInfo dbProviderInfo = new DBProviderInfo(dr);
                    // Only these three exact invariant names get a wrapper object; a matched
                    // System.Data.OracleClient yields null without a log entry, and any other
                    // matched name logs a warning.
                    switch (dbProviderInfo.InvariantName)
                    {
                        case "System.Data.SqlClient":
                            dbFactory = new SqlServerDataProvider(ds, dbProviderInfo);
                            break;
                        case "System.Data.Odbc":
                            dbFactory = new OdbcDataProvider(ds, dbProviderInfo);
                            break;
                        case "System.Data.OleDb":
                            dbFactory = new OleDbDataProvider(ds, dbProviderInfo);
                            break;
                        case "System.Data.OracleClient":
                            break;
                        default:
                            LOGGER.Warn("CreateDataProvider(" + dbProviderInfo.InvariantName + ") is unhandled");
                            break;
                    }
                    break;
                }
            }
            if (LOGGER.IsDebugEnabled)
                LOGGER.Debug("GetDataProvider(" + ds.CurrentConnectionProperties.DataProvider + ") found " + dbFactory);

            return dbFactory;
        }

        /// <summary>
        /// Gets the data providers.
        /// </summary>
        /// <returns></returns>
        private DataTable getDataProviders()
        {
            // Read once and kept, so later calls reuse the same table.
            if (_providers == null)
                _providers = DbProviderFactories.GetFactoryClasses();

            return _providers;
        }

        /// <summary>
        /// Connects to db.
        /// </summary>
        /// <param name="dataSource">The datasource.</param>
        /// <returns></returns>
        internal static DbConnection connectToDb(TorriRa.RDL.DataSource dataSource)
        {
            // Any other factory, Odbc included, ends in ConnectionTypeNotSupportedException before
            // a connection is created.
            bool isValidClients = ((dataSource.DbDataProvider.Factory is System.Data.SqlClient.SqlClientFactory) ||
                                   (dataSource.DbDataProvider.Factory is System.Data.OleDb.OleDbFactory));

            if (!isValidClients)
                throw new ConnectionTypeNotSupportedException();
            
            //create a connection
            DbConnection conn = dataSource.DbDataProvider.Factory.CreateConnection();

            // if logon fails, this counter will tell us how many times we've looped
            int firstLoop = 0;
            // Each pass rebuilds the connection string from the current properties, so a change a
            // logon handler made on the previous pass is used by the next Open.
            while (true)
            {
                try
                {
                    // Syncs the connection properties before the connect string is evaluated and
                    // assigned.
                    dataSource.CurrentConnectionProperties.SyncConnectionString();

                    conn.ConnectionString = dataSource.CurrentConnectionProperties.ConnectString.Evaluate() as string;

                    // An empty result is reported with the unevaluated connect string text, as are
                    // the two parse failures below.
                    if (String.IsNullOrEmpty(conn.ConnectionString))
                    {
                        string invalidConnString = dataSource.CurrentConnectionProperties.ConnectString.ToString();
                        LOGGER.Error("bad connection string syntax");
                        throw new InvalidConnectStringException(null, invalidConnString);
                    }
                }
                catch (ExpressionParserException expressionEx)
                {
                    string invalidConnString = dataSource.CurrentConnectionProperties.ConnectString.ToString();
                    LOGGER.Error("bad connection string syntax", expressionEx);
                    throw new InvalidConnectStringException(expressionEx, invalidConnString);
                }
                catch (System.ArgumentException argEx)
                {
                    // Assigning a malformed connection string raises ArgumentException, which is
                    // reported as a connect string error.
                    string invalidConnString = dataSource.CurrentConnectionProperties.ConnectString.ToString();
                    LOGGER.Error("bad connection string syntax", argEx);
                    throw new InvalidConnectStringException(argEx, invalidConnString);
                }

                try
                {
                    // A successful Open leaves the loop with the connection open; the caller owns
                    // it and disposes it.
                    conn.Open();
                    break;  //get out of our for loop when we open our connection successfully
                }
                catch (DbException ex)
                {
                    LOGGER.Info("DB logon failed", ex);
                    // Which flag is set decides the outcome: credentials errors may prompt again,
                    // connection errors throw ConnectionException, and neither throws
                    // DataAccessException.
                    bool isCredentialsError = false;
                    bool isConnectionError = false;

                    // the error "Cannot open user default database. Login failed. Login failed for user 'user'."
                    // is MS SQL server specific, but no need to check for specfic ADO provider
                    // Error Number : 4060
                    // Error Class : 11
                    // Error details : Cannot open database "xxx" requested by the login. The login failed.
                    // Login failed for user 'user'.
                    // Error source : .Net SqlClient data provider

                    // this means that logging failed due to invalid credentials OR due to a connection failure
                    // this is because there's no differentiation in the error message
                    if (ex is System.Data.SqlClient.SqlException)
                    {
                        System.Data.SqlClient.SqlException sqlClientEx = (ex as System.Data.SqlClient.SqlException);
                        // This is an error during the initial connection attempt
                        if (sqlClientEx.Class == 14)
                        {
                            // Both branches set the credentials flag, so every class 14
                            // SqlException is treated as a credentials problem.
                            if ((sqlClientEx.Number == 4060) ||  // Login failed on requested database.
                                (sqlClientEx.Number == 18456))   // Login failed for user.    
                            {
                                isCredentialsError = true;
                            }
                            else
                            {
                                // use this as the default to show credentials...  for an unknown error,
                                // there's really nothing else we can do.
                                isCredentialsError = true;
                            }
                        }
                        // this is the error during a broken connection
                        else if (sqlClientEx.Class == 20)
                        {
                            // Classes other than 14 and 20 leave both flags false and end in
                            // DataAccessException.
                            isConnectionError = true;
                        }
                    }
                    else if (ex is System.Data.Odbc.OdbcException)
                    {
                        System.Data.Odbc.OdbcException odbcEx = (ex as System.Data.Odbc.OdbcException);
                        // Only an ODBC failure whose first error has this SQLSTATE counts as a
                        // credentials error; every other ODBC failure falls through to
                        // DataAccessException.
                        if (odbcEx.Errors.Count > 0 && odbcEx.Errors[0].SQLState == "28000")
                        {
                            isCredentialsError = true;
                        }
                    }
                    else if (ex is System.Data.OleDb.OleDbException)
                    {
                        System.Data.OleDb.OleDbException oleDbEx = (ex as System.Data.OleDb.OleDbException);

                        // Handle oracle oledb connection exceptions
                        if (oleDbEx.Source.Equals("OraOLEDB") && (oleDbEx.Errors.Count > 0))
                        {
                            // Takes the digits between "ORA-" and the colon in the first error
                            // message; "ORA-01017: ..." gives "01017", which Convert.ToInt32 reads
                            // as 1017.
                            Group grp = Regex.Match(oleDbEx.Errors[0].Message, @"ORA-(?<errorCode>[0-9]*):")
                                .Groups["errorCode"];

                            if (grp.Success)
                            {
                                int errNumber = Convert.ToInt32(grp.Value);

                                // [Case 1 of 3]
                                // This error is received from the SecurityWrapper when authentication fails
                                // This will cause the password to be requested again
                                if (errNumber == 1017)
                                {
                                    isCredentialsError = true;
                                }
                                // [Case 2 of 3]
                                // This error is received from the SecurityWrapper due to a connection problem
                                // This will cause the server name to be required again
                                else if (errNumber == 12541)
                                {
                                    isConnectionError = true;
                                }
                                // [Case 3 of 3]
                                // If any other oleDb ORA- error arrives, we will just default to requesting
                                // username and password again
                                else
                                {
                                    isCredentialsError = true;
                                }
                            }
                            else
                            {
                                 isCredentialsError = true;
                            }
                        }
                        else
                        {
                            // OleDb errors from any other source, or with no errors listed, are
                            // treated as credentials errors.
                            isCredentialsError = true;
                        }
                    }

                    // firstLoop counts failed opens that were answered with a credentials prompt;
                    // when it equals DBLogonAttempts the loop gives up. With 3 attempts, failures
                    // at counts 0, 1 and 2 can prompt, and the failure at count 3 throws, so at
                    // most four opens are made; with 0, the first failure throws.
                    if (firstLoop == Settings.Default.DBLogonAttempts)
                    {
                        if (isCredentialsError)
                        {
                            throw new CredentialsException(ex);
                        }
                        throw new ConnectionException(ex, "DataAccess.Error.FailToConnectToDB", new[] { ex.Message });
                    }
                    else if (isCredentialsError)
                    {
                        if (dataSource.NeedCredentialsHasSubscribers)
                        {
                            // The handler learns whether this is the first failed attempt; a false
                            // result means the user cancelled.
                            bool isFirstConnectionAttempt = (firstLoop == 0);
                            bool success = dataSource.FireOnNeedLogonCredentials(isFirstConnectionAttempt);

                            if (!success)
                                throw new CancelledConnectionException();   // Exit if cancel was selected
                        }
                        else
                        {
                            // With no handler attached, nobody can supply new credentials, so the
                            // failure is thrown at once.
                            throw new CredentialsException(ex);
                        }
                    }
                    else if (isConnectionError)
                    {
                        throw new ConnectionException(ex, "DataAccess.Error.FailToConnectToDB", new[] { ex.Message });
                    }
                    else
                    {
                        // Reached when no flag was set, for example a SqlException of a class
                        // other than 14 or 20.
                        throw new DataAccessException(ex, "DataAccess.Error.FailToConnectToDB", new[] { ex.Message });
                    }
                }
                // Only a failed open answered by a successful prompt gets here, because success
                // breaks out of the loop and every other branch throws.
                firstLoop++;
            }
            return conn;
        }

        /// <summary>
        /// Stateds the procedure meda data.
        /// </summary>
        /// <param name="ds">The DS.</param>
        /// <param name="cmdtext">The cmdtext.</param>
        /// <returns></returns>
        public override System.Data.Common.DbCommand StoredProcedureMetadata(TorriRa.RDL.DataSource ds, string cmdtext)
        {
            // Other provider kinds return null without connecting.
            if (ds.ConnectionProperties.DataProvider != DataProviderType.SQL &&
                ds.ConnectionProperties.DataProvider != DataProviderType.OLEDB)
                return null;

            DbDataProvider provider = null;

            // Create the provider.
            provider = ds.DbDataProvider;

            if (provider == null)
                return null;

            DbCommand cmd = null;
            try
            {
                // The connection is open only inside the using block, long enough for
                // DeriveParameters to query the server for the parameter list.
                using (DbConnection con = connectToDb(ds))
                {
                    cmd = provider.Factory.CreateCommand();
                    cmd.Connection = con;
                    cmd.CommandType = CommandType.StoredProcedure;
                    cmd.CommandText = cmdtext;

                    // The casts assume the factory produced a SqlCommand or an OleDbCommand to
                    // match the provider kind; DeriveParameters fills cmd.Parameters through the
                    // open connection.
                    if (ds.ConnectionProperties.DataProvider == DataProviderType.SQL)
                    {
                        // Use the SqlCommandBuilder to determine the parameters for the 
                        // command.
                        System.Data.SqlClient.SqlCommandBuilder.DeriveParameters((System.Data.SqlClient.SqlCommand)cmd);
                    }
                    else if (ds.ConnectionProperties.DataProvider == DataProviderType.OLEDB)
                    {
                        System.Data.OleDb.OleDbCommandBuilder.DeriveParameters((System.Data.OleDb.OleDbCommand)cmd);
                    }
                }
            }
            finally
            {
                // Make sure to not close the connection.
                if (cmd != null)
                {
                    // The connection disposed by the using block is detached, so the returned
                    // command holds only its text, type and derived parameters, and the caller
                    // must give it a connection before running it.
                    cmd.Connection = null;
                }
            }

            // Null is returned when there is no provider; otherwise the command holds the derived
            // parameters.
            return cmd;
        }


    }
}
