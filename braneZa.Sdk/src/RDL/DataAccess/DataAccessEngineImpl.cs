/*
 * Defines resource-keyed data-access exceptions, a base ADO.NET data provider, a provider-factory
 * record and schema key holders. The base provider gets its factory from a DBProviderInfo and uses
 * it to create command parameters. Escaping works as a chain: EscapeName asks NameNeedsEscaping,
 * which asks IsKeyword. IsKeyword loads the database's reserved words once per instance through a
 * connection and keeps them. ParameterizeQuery rewrites a command so that each value of a
 * multi-valued report parameter gets its own placeholder, then binds every value as a DbParameter.
 * Foreign-key rows from a schema table become pairs of SchemaKeyInfoImpl objects.
 */
#region Using Directives

using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Data.Common;
using System.Diagnostics;
using System.Drawing.Imaging;
using System.Reflection;
using System.Resources;
using System.Runtime.CompilerServices;
using System.Security;
using System.Security.Cryptography;
using System.Text;
using System.Xml.Serialization;
using NDS = TorriRa.RDLReportEngine;
using TorriRa.BusinessLayer.DataAccess;
using TorriRa.BusinessLayer.DataAccess.Sql;
using TorriRa.RDL.DataAccess;
using TorriRa.BusinessLayer.DataAccess.Schema;
using System.Windows.Forms;
#endregion

namespace TorriRa.RDL.DataAccess
{
    /// <summary>
    /// Root of the data-access exceptions; each constructor forwards a resource ID, optional format
    /// arguments and an optional inner exception to RDLException.
    /// </summary>
    public class DataAccessException : RDLException
    {
        public DataAccessException(string resourceID)
            : base(resourceID)
        {
        }
        public DataAccessException(string resourceID, params object[] args)
            : base(resourceID, args)
        {
        }
        public DataAccessException(System.Exception innerException, string resourceId)
            : base(innerException, resourceId)
        {
        }
        public DataAccessException(System.Exception innerException, string resourceId, params object[] args)
            : base(innerException, resourceId, args)
        {
        }
    }

    /// <summary>
    /// Groups failures that happen while opening or configuring a database connection, so callers
    /// can catch them apart from other data-access errors.
    /// </summary>
    public class ConnectionException : DataAccessException
    {
        public ConnectionException(string resourceID)
            : base(resourceID)
        {
        }
        public ConnectionException(string resourceID, params object[] args)
            : base(resourceID, args)
        {
        }
        public ConnectionException(System.Exception innerException, string resourceId)
            : base(innerException, resourceId)
        {
        }
        public ConnectionException(System.Exception innerException, string resourceId, params object[] args)
            : base(innerException, resourceId, args)
        {
        }

    }
    /// <summary>
    /// Always reports the fixed invalid-credentials resource ID.
    /// </summary>
    public class CredentialsException : ConnectionException
    {
        public CredentialsException(System.Exception innerException)
            : base("DataAccess.Error.FailToConnectToDB.InvalidCredentials")
        {
        }
    }
    /// <summary>
    /// The offending connection string is passed as the single format argument of the
    /// invalid-connection-string resource.
    /// </summary>
    public class InvalidConnectStringException : ConnectionException
    {
        public InvalidConnectStringException(System.Exception innerException, string connStr)
            : base("DataAccess.Error.FailToConnectToDB.InvalidConnectionString", connStr)
        {
        }
    }
    public class ConnectionTypeNotSupportedException : ConnectionException
    {
        public ConnectionTypeNotSupportedException()
            : base("DataAccess.Error.DataSource.NotSupported")
        {
        }
    }

    /// <summary>
    /// Raised when a connection attempt is abandoned; the flag records whether the user, rather
    /// than code, caused the cancellation.
    /// </summary>
    public sealed class CancelledConnectionException : ConnectionException
    {
        private bool _bUserCancelled;
        /// <summary>
        /// The parameterless form assumes the user cancelled.
        /// </summary>
        public CancelledConnectionException()
            : this(true)
        {
        }
        public CancelledConnectionException(bool bUserCancelled)
            : base("DataAccess.Error.UserCancelledConnection")
        {
            _bUserCancelled = bUserCancelled;
        }

        public bool UserCancelled
        {
            get { return _bUserCancelled; }
            set { _bUserCancelled = value; }
        }
    }
}

namespace TorriRa.RDLReportEngine.DataAccess
{
    /// <summary>
    /// Base for concrete database providers; subclasses supply quote characters, the schema and SQL
    /// providers, the connection string helper and server enumeration.
    /// </summary>
    internal abstract class DbDataProviderBaseImpl : DbDataProvider, IDisposable
    {
        /// <summary>
        /// Shared by every instance for debug and error output.
        /// </summary>
        private static Logging.ILogger LOGGER = Logging.LogManager.Instance.GetLogger(typeof(DbDataProviderBaseImpl));
        private string _providerNameFullyQualified;
        private TorriRa.RDL.DataSource _dataSource;
        private DBProviderInfo _providerInfo;
        protected SqlProvider _sqlProvider;
        private TorriRa.RDL.ConnectionProperties _connectionProperties;
        private ConnectionStringHelper _connectionStringHelper;
        /// <summary>
        /// Reserved words keyed by word with null values, used as a set; it stays null until
        /// IsKeyword first runs.
        /// </summary>
        protected Dictionary<string, string> _keywords;

        /// <summary>
        /// Takes the connection properties current on the data source at construction time; later
        /// changes to the data source are not picked up here.
        /// </summary>
        protected DbDataProviderBaseImpl(TorriRa.RDL.DataSource ds, DBProviderInfo provider)
        {
            _dataSource = ds;
            _connectionProperties = _dataSource.CurrentConnectionProperties;
            _providerInfo = provider;
            _providerNameFullyQualified = _providerInfo.InvariantName;
        }
        /// <summary>
        /// Instances built this way have no data source, so DataSource returns null for them.
        /// </summary>
        protected DbDataProviderBaseImpl(TorriRa.RDL.ConnectionProperties connectionProperties, DBProviderInfo provider)
        {
            _connectionProperties = connectionProperties;
            _providerInfo = provider;
            _providerNameFullyQualified = _providerInfo.InvariantName;
        }

        /// <summary>
        /// The finalizer passes false so that subclasses can skip releasing managed objects during
        /// finalization.
        /// </summary>
        ~DbDataProviderBaseImpl()
        {
            disposeHelper(false);
        }

        public override TorriRa.RDL.DataSource DataSource
        {
            [DebuggerStepThrough]
            get { return _dataSource; }
        }

        /// <summary>
        /// Holds the provider's invariant name, copied from DBProviderInfo at construction.
        /// </summary>
        public override string ProviderNameFullyQualified
        {
            [DebuggerStepThrough]
            get { return _providerNameFullyQualified; }
        }
        public abstract override BusinessLayer.Report.DataProviderType ProviderName { get; }
        public abstract override bool CanEnumerateProviders { get; }
        public abstract override bool CanEnumerateServers { get; }
        public abstract override bool CanEnumerateDatabases { get; }
        public abstract override List<string> GetServers();
        public override DbProviderFactory Factory
        {
            [DebuggerStepThrough]
            get { return _providerInfo.Factory; }
        }
        /// <summary>
        /// The provider-source members below are not supported at this level and throw unless a
        /// subclass overrides them.
        /// </summary>
        public override DataTable GetProviderSources()
        {
            throw new NotSupportedException();
        }

        public override string GetProvider(DataRow providerSource)
        {
            throw new NotSupportedException();
        }

        public override string GetProviderSourceDescription(string provider)
        {
            throw new NotSupportedException();
        }

        public override int GetProviderIndex(string provider)
        {
            throw new NotSupportedException();
        }

        protected internal DBProviderInfo DbProviderInfo
        {
            [DebuggerStepThrough]
            get { return _providerInfo; }
            [DebuggerStepThrough]
            set { _providerInfo = value; }
        }

        public abstract override SchemaProvider GetSchemaProvider();
        public abstract override SqlProvider GetSqlProvider();

        /// <summary>
        /// By default one or more whitespace characters or dots make a name need escaping;
        /// subclasses may widen the pattern.
        /// </summary>
        protected virtual string IllegalCharactersRegex
        {
            [DebuggerStepThrough]
            get { return @"[\s\.]+"; }
        }

        /// <summary>
        /// Uses double-checked locking: the dictionary is built in a local and assigned only when
        /// complete, so a thread that sees _keywords non-null never reads a half-filled set. The
        /// first call opens a connection and reads the ReservedWords schema collection, so it can
        /// fail or block. Duplicate words are skipped. The name is upper-cased before lookup, so
        /// the stored words are matched as the schema returns them. Any failure is logged and
        /// rethrown.
        /// </summary>
        public override bool IsKeyword(string name)
        {
            try
            {
                if (_keywords == null)
                {
                    lock (_locker)
                    {
                        if (_keywords == null)
                        {
                            LOGGER.Debug("initalizing reserved words");
                            using (DbConnection c = DataAccessEngineImpl.connectToDb(DataSource))
                            {
                                Dictionary<string, string> keywords = new Dictionary<string, string>();
                                using (DataTable dt = c.GetSchema("ReservedWords"))
                                {
                                    foreach (DataRow row in dt.Rows)
                                    {
                                        object value = row["ReservedWord"];
                                        if (!keywords.ContainsKey(value.ToString()))
                                            keywords.Add((string)value, null);
                                    }
                                }
                                _keywords = keywords;
                            }
                        }
                    }   // end locker area
                }
                return _keywords.ContainsKey(name.ToUpper());
            }
            catch (Exception e)
            {
                LOGGER.Error("unable to retrieve keywords", e);
                throw e;
            }
        }

        /// <summary>
        /// A per-instance lock object, so keyword loading is serialised per provider instance, not
        /// across instances.
        /// </summary>
        private object _locker = new object();

        /// <summary>
        /// Null or empty names never need escaping. A name needs escaping if it is a reserved word,
        /// if it starts with a numeric character (for example "1stQuarter"), or if it matches
        /// IllegalCharactersRegex (for example "Order Date"). The keyword check runs first, so the
        /// first call may hit the database even for names that would qualify anyway.
        /// </summary>
        public override bool NameNeedsEscaping(string name)
        {
            if (string.IsNullOrEmpty(name))
                return false;

            bool bKeyword = IsKeyword(name);

            bool bStartsWithNumber = Char.IsNumber(name[0]);

            bool bContainsIllegalCharacters = System.Text.RegularExpressions.Regex.IsMatch(name, IllegalCharactersRegex);

            if (bKeyword || bStartsWithNumber || bContainsIllegalCharacters)
                return true;

            return false;
        }

        protected abstract char GetQuoteSuffix();
        protected abstract char GetQuotePrefix();

        protected abstract ConnectionStringHelper createConnectionStringHelper();

        /// <summary>
        /// Wraps the name in the subclass's quote characters only when NameNeedsEscaping says so.
        /// With '[' and ']', "Order Date" becomes "[Order Date]" while "Amount" is returned
        /// unchanged.
        /// </summary>
        public override string EscapeName(string name)
        {
            string orig = name;
            if (NameNeedsEscaping(name))
            {
                name = string.Format(
                    "{0}{1}{2}",
                    GetQuotePrefix(),
                    name,
                    GetQuoteSuffix());
            }
            if (LOGGER.IsDebugEnabled)
            {
                if (!orig.Equals(name))
                    LOGGER.Debug(string.Format("EscapeName escaped \"{0}\" as \"{1}\"",
                        orig, name));
            }
            return name;
        }

        /// <summary>
        /// Trims the name, then strips one pair of surrounding square brackets regardless of the
        /// subclass's quote characters, so "[Order Date]" gives "Order Date". An empty or
        /// all-whitespace name makes the first index access throw.
        /// </summary>
        public override string UnEscapeName(string name)
        {
            string orig = name;
            name = name.Trim();
            if (name[0] == '[' && name[name.Length - 1] == ']')
            {
                name = name.Substring(1, name.Length - 2);
            }
            if (LOGGER.IsDebugEnabled)
            {
                if (!orig.Equals(name))
                    LOGGER.Debug(string.Format("UnEscapeName \"{0}\" -> \"{1}\"",
                            orig, name));
            }
            return name;
        }

        /// <summary>
        /// Created on first access by the subclass factory method and reused afterwards.
        /// </summary>
        public override ConnectionStringHelper ConnectionStringHelper
        {
            get
            {
                if (_connectionStringHelper == null)
                {
                    _connectionStringHelper = createConnectionStringHelper();
                }
                return _connectionStringHelper;
            }
        }

        /// replace named parameters in sql with positionsal parameters.  Query parameters are
        /// concatenations of all query parameters in the report evaluated (in the event one if 
        /// multi-value.
        private class ParamPair
        {
            private string _name;
            private object _value;
            public ParamPair(string name, object value)
            {
                _name = name;
                _value = value;
            }
            public string Name { get { return _name; } }
            public object Value { get { return _value; } }
        }

        /// <summary>
        /// Only SqlClient gets named "@" placeholders; every other factory uses positional "?"
        /// markers. Query parameters are walked from last to first. For the positional case,
        /// nSemiColonPos tracks how far left in the original SQL the next unreplaced '?' may lie.
        /// Each null or single-valued parameter moves the cursor past its own '?'. A multi-valued
        /// parameter replaces the '?' found scanning left from the cursor with a list of markers.
        /// Because replacements go right to left, text to the left of the cursor is unchanged, so
        /// indexes into sql still line up with cmd.CommandText.
        /// </summary>
        public override DbCommand ParameterizeQuery(DbCommand cmd, TorriRa.RDL.DataSet ds)
        {
            if (LOGGER.IsDebugEnabled)
            {
                LOGGER.DebugFormat("before parameterizing [{0}]", ds.Query.CommandText);
            }
            bool bUsingNamedParameters = Factory is System.Data.SqlClient.SqlClientFactory;
            string sql = cmd.CommandText;
            int nSemiColonPos = sql.Length - 1;
            string parameterPrefixIndicator = bUsingNamedParameters ? "@" : "?";
            List<ParamPair> paramList = new List<ParamPair>();
            for (int i = ds.Query.QueryParameters.Count - 1; i >= 0; i--)
            {
                string paramName = ds.Query.QueryParameters[i].Name.Trim();
                IList<object> vals = TorriRa.RDL.RDLUtil.EvaluateExpression(ds.Query.QueryParameters[i].Value);
                // Example: "a = ? and b in (?)" with b holding three values. b is handled first
                // and leaves the cursor at the end. Its "(?)" becomes "(?,?,?)", and the cursor
                // then moves before that '?'. Then a, single-valued, moves the cursor before its
                // own '?'.
                if (!bUsingNamedParameters && (vals == null || vals.Count == 1) && nSemiColonPos >= 0)
                    nSemiColonPos = sql.LastIndexOf('?', nSemiColonPos) - 1;
                if (vals == null)
                {
                    paramList.Add(new ParamPair(paramName, null));
                    continue;
                }
                if (vals.Count == 1)
                {
                    paramList.Add(new ParamPair(paramName, vals[0]));
                    continue;
                }
                // bFirst is set after the first marker, so commas go between markers only; the
                // result is "?,?,?", or "@tmpParam10,@tmpParam11,@tmpParam12" for a three-valued
                // parameter at index 1.
                StringBuilder sb = new StringBuilder();
                bool bFirst = false;
                for (int lv = 0; lv < vals.Count; lv++)
                {
                    if (bFirst)
                        sb.Append(",");
                    string pName = parameterPrefixIndicator;
                    if (bUsingNamedParameters)
                    {
                        pName = string.Format("@tmpParam{0}{1}", i, lv);
                    }
                    sb.Append(pName);
                    bFirst = true;
                    paramList.Add(new ParamPair(pName, vals[lv]));
                }
                if (bUsingNamedParameters)
                {
                    // The lookahead stops a name X from being replaced inside a longer name XY.
                    // Every occurrence is replaced, case-insensitively.
                    string regexSearch = string.Format(@"{0}(?!\w)", paramName);
                    cmd.CommandText = System.Text.RegularExpressions.Regex.Replace(cmd.CommandText, regexSearch, sb.ToString(), System.Text.RegularExpressions.RegexOptions.IgnoreCase);
                }
                else
                {   // cant use naming so we need to replace ? parameters with ? on left to ? on right
                    // needs to be in reverse order
                    for (int iPos = nSemiColonPos; iPos > 0; iPos--)
                    {
                        if (sql[iPos] == '?')
                        {
                            string s1 = cmd.CommandText.Substring(0, iPos);
                            string s2 = cmd.CommandText.Substring(iPos + 1);
                            cmd.CommandText = string.Format("{0}{1}{2}", s1, sb.ToString(), s2);
                            nSemiColonPos = iPos - 1;
                            break;
                        }
                    }
                }
            }
            // now cycle thru parameters
            for (int i = paramList.Count - 1; i >= 0; i--)
            {
                ParamPair pp = paramList[i];
                DbParameter param = Factory.CreateParameter();
                param.ParameterName = pp.Name;
                param.Value = pp.Value;
                param.DbType = Sdk.Utils.GetMatchingDbType(pp.Value);
                cmd.Parameters.Add(param);
                if (LOGGER.IsDebugEnabled)
                {
                    LOGGER.DebugFormat("adding DbParameter for [{0}] value [{1}]", pp.Name, pp.Value);
                }
            }
            if (LOGGER.IsDebugEnabled)
            {
                LOGGER.DebugFormat("after parameterizing [{0}]", ds.Query.CommandText);
            }
            return cmd;
        }

        /// <summary>
        /// Called with true from Dispose and with false from the finalizer; the base implementation
        /// holds nothing to release.
        /// </summary>
        protected virtual void disposeHelper(bool bDisposeCalled)
        {
        }

        public override void Dispose()
        {
            disposeHelper(true);
            GC.SuppressFinalize(this);
        }
    }

    /// <summary>
    /// Describes one registered ADO.NET provider and resolves its DbProviderFactory when
    /// constructed.
    /// </summary>
    internal sealed class DBProviderInfo
    {
        private string _name;
        private string _description;
        private string _invariantName;
        private string _assemblyName;
        private DbProviderFactory _factory;
        /// <summary>
        /// Reads the Name, Description, InvariantName and AssemblyQualifiedName columns of a
        /// provider-factory table row. A DBNull in any of them makes the string cast throw.
        /// </summary>
        public DBProviderInfo(DataRow row)
            : this((string)row["Name"], (string)row["Description"], (string)row["InvariantName"],
            (string)row["AssemblyQualifiedName"])
        {

        }
        /// <summary>
        /// Construction fails with a DataAccessException naming the invariant name if no factory is
        /// returned, so a constructed instance always has a non-null Factory.
        /// </summary>
        public DBProviderInfo(string name, string desc, string invariantName, string assmQualifiedName)
        {
            _name = name;
            _description = desc;
            _invariantName = invariantName;
            _assemblyName = assmQualifiedName;
            _factory = DbProviderFactories.GetFactory(_invariantName);
            if (_factory == null)
            {
                throw new DataAccessException("DataAccess.Error.FailToLoadProvider", _invariantName);
            }
        }
        public string Name
        {
            [DebuggerStepThrough]
            get { return _name; }
            [DebuggerStepThrough]
            set { _name = value; }
        }
        public string Description
        {
            [DebuggerStepThrough]
            get { return _description; }
            [DebuggerStepThrough]
            set { _description = value; }
        }
        /// <summary>
        /// Changing this after construction does not re-resolve Factory.
        /// </summary>
        public string InvariantName
        {
            [DebuggerStepThrough]
            get { return _invariantName; }
            [DebuggerStepThrough]
            set { _invariantName = value; }
        }
        public string AssemblyName
        {
            [DebuggerStepThrough]
            get { return _assemblyName; }
            [DebuggerStepThrough]
            set { _assemblyName = value; }
        }
        public DbProviderFactory Factory
        {
            [DebuggerStepThrough]
            get { return _factory; }
        }
    }
}

namespace TorriRa.RDLReportEngine.DataAccess
{
    /// <summary>
    /// Identifies one column by optional schema, table and column name.
    /// </summary>
    internal class SchemaKeyInfoImpl : SchemaKeyInfo
    {
        String _tableSchema;
        String _tableName;
        String _columnName;

        public SchemaKeyInfoImpl(String schema, String tableName, String columnName)
        {
            _tableSchema = schema;
            _tableName = tableName;
            _columnName = columnName;
        }

        public override String TableSchema
        {
            [DebuggerStepThrough]
            get { return _tableSchema; }
        }

        public override String TableName
        {
            [DebuggerStepThrough]
            get { return _tableName; }
        }
        public override String ColumnName
        {
            [DebuggerStepThrough]
            get { return _columnName; }
        }
        /// <summary>
        /// The schema part is dropped when empty or null: ("dbo", "Orders", "Id") gives
        /// "dbo.Orders.Id", and (null, "Orders", "Id") gives "Orders.Id".
        /// </summary>
        public override String FullName
        {
            get
            {
                if (string.IsNullOrEmpty(_tableSchema))
                    return string.Format("{0}.{1}", _tableName, _columnName);
                else
                    return string.Format("{0}.{1}.{2}", _tableSchema, _tableName, _columnName);

            }
        }
    }
    /// <summary>
    /// Pairs the referenced primary-key column with the referencing foreign-key column of one
    /// relationship.
    /// </summary>
    public sealed class ForeignKeyInfo : SchemaKeys
    {
        SchemaKeyInfo _primary;
        SchemaKeyInfo _foreign;
        public ForeignKeyInfo(SchemaKeyInfo primary, SchemaKeyInfo foreign)
        {
            _primary = primary;
            _foreign = foreign;
        }

        public override SchemaKeyInfo Primary
        {
            [DebuggerStepThrough]
            get { return _primary; }
        }

        public override SchemaKeyInfo Foreign
        {
            [DebuggerStepThrough]
            get { return _foreign; }
        }

        /// <summary>
        /// Expects a row with the six PK_/FK_ schema, table and column fields. A DBNull in any of
        /// them makes the string cast throw, so rows without a schema must carry an empty string
        /// instead.
        /// </summary>
        public static ForeignKeyInfo createForeignKeyInfo(DataRow row)
        {
            ForeignKeyInfo fki = new ForeignKeyInfo(
                new SchemaKeyInfoImpl((String)row["PK_TABLE_SCHEMA"], (String)row["PK_TABLE_NAME"], (String)row["PK_COLUMN_NAME"]),
                new SchemaKeyInfoImpl((String)row["FK_TABLE_SCHEMA"], (String)row["FK_TABLE_NAME"], (String)row["FK_COLUMN_NAME"]));
            return fki;
        }
    }
}
