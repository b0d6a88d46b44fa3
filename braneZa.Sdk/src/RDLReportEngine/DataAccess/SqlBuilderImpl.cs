/*
 * Builds a SELECT statement from the tables, relations and filter parameters this builder holds,
 * and can add inner joins taken from foreign keys in a schema cache. Tables, Relations and
 * Parameters are created lazily on first access and kept until Clear drops them. ToString writes
 * the select list from each table's fields, the FROM clause from the relations, and WHERE from the
 * parameters. The FROM clause orders the relations so that each is written only after every
 * relation joining into its starting table. The FROM and WHERE builders can also copy table
 * parameters into a DbCommand, and two counters hand out numbers for generated alias names.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using TorriRa.BusinessLayer;
using TorriRa.BusinessLayer.DataAccess;
using TorriRa.BusinessLayer.DataAccess.Schema;
using TorriRa.BusinessLayer.DataAccess.Sql;
using TorriRa.Logging;
using TorriRa.RDL.DataAccess;

namespace TorriRa.RDLReportEngine.DataAccess {
  public sealed class SqlBuilderImpl : SqlBuilder {
    internal static readonly ILogger LOGGER = SDK.GetLogger(typeof(SqlBuilderImpl));
    /// <summary>
    /// _locker guards the first creation of each lazy collection. Relations takes it and then,
    /// through TableRelationsImpl, reads Tables, which takes it again on the same thread; Monitor
    /// allows that.
    /// </summary>
    private object _locker = new object();
    private Tables _tables = null;
    private TableRelations _relations = null;
    private Parameters _parameters = null;

    private SqlProvider _provider = null;

    public SqlBuilderImpl(SqlProvider providerImpl) {
      this._provider = providerImpl;
    }
    internal SqlProvider Provider {
      get { return this._provider; }
    }

    public override Tables Tables {
      get {
        // The outer test skips the lock once the collection exists. The inner test stops two
        // threads that both saw null from creating two instances.
        if (null == this._tables) {
          lock (this._locker) {
            if (null == this._tables) {
              this._tables = new TablesImpl(this._provider);
            }
          }
        }
        return this._tables;
      }
    }

    public override TableRelations Relations {
      get {
        if (null == this._relations) {
          lock (this._locker) {
            if (null == this._relations) {
              // TableRelationsImpl reads Tables in its constructor, so creating Relations also
              // creates Tables when needed.
              this._relations = new TableRelationsImpl(this);
            }
          }
        }
        return this._relations;
      }
    }

    public override Parameters Parameters {
      get {
        if (null == this._parameters) {
          lock (this._locker) {
            if (null == this._parameters) {
              this._parameters = new ParametersImpl(this._provider);
            }
          }
        }
        return this._parameters;
      }
    }

    /// <summary>
    /// Reads the foreign keys that each table's cached schema table carries. When both ends of a
    /// key are fields of two different tables here, it links them by an inner join from the
    /// primary-key table to the foreign-key table. The provider is cast to SchemaProviderImpl
    /// without a check. Returns Relations, holding the earlier and the new relations.
    /// </summary>
    public override TableRelations AutoJoin(TorriRa.BusinessLayer.DataAccess.Schema.SchemaProvider schemaProvider) {
      List<Table> tables = new List<Table>(this.Tables.Values);
      foreach (Table table in tables) {
        System.Data.DataTable dataTable = ((SchemaProviderImpl)schemaProvider).getTableSchema(table.Schema, table.Name);
        // A table with no cached schema or no foreign key list is skipped with a warning, and the
        // loop goes on with the next table.
        if (null == dataTable) {
          LOGGER.Warn("unable to get schemaTable from cache");
          continue;
        }
        ForeignKeyInfoCollection foreignKeys = dataTable.ExtendedProperties[SchemaProviderImpl.SchemaNames.ForeignKeys] as ForeignKeyInfoCollection;
        if (null == foreignKeys) {
          LOGGER.Warn("unable to get foreignKeyCollection");
          continue;
        }

        for (int i = 0; i < foreignKeys.Count; i++) {
          ForeignKeyInfo fkInfo = (ForeignKeyInfo)foreignKeys[i];
          // Both ends are looked up among this builder's tables by schema, table and column. A key
          // whose other end isn't a table here yields null and is ignored.
          TableField primaryField = this.findField(this.Tables, fkInfo.Primary.TableSchema, fkInfo.Primary.TableName, fkInfo.Primary.ColumnName);
          TableField foreignField = this.findField(this.Tables, fkInfo.Foreign.TableSchema, fkInfo.Foreign.TableName, fkInfo.Foreign.ColumnName);
          // The table test keeps a self-referencing key from joining a table to itself.
          if (null != primaryField && null != foreignField && primaryField.Table != foreignField.Table) {
            // see if there is already a relation between these tables
            TableRelation existingRelation = null;
            // A relation between the same two tables, in either direction, is reused, so a second
            // key column adds a pair to its ON clause instead of a second join. Example: keys A.x
            // to B.x and A.y to B.y give one relation written ON A.x = B.x AND A.y = B.y.
            foreach (TableRelation tr in this.Relations) {
              if (primaryField.Table.Equals(tr.ToTable) || primaryField.Table.Equals(tr.FromTable)) {
                if (foreignField.Table.Equals(tr.ToTable) || foreignField.Table.Equals(tr.FromTable)) {
                  existingRelation = tr;
                  break;
                }
              }
            }
            if (null != existingRelation) {
              existingRelation.Links.Add(primaryField, foreignField);
              LOGGER.InfoFormat("update existing relation with [{0}] [{1}] [{2}] keypair", primaryField.FullName, Conversions.StringFromJoinType(JoinType.InnerJoin), foreignField.FullName);
              continue;
            }
            // Named autojoin plus the key's index in this table's foreign key list, e.g. autojoin0
            // for the first key.
            this.Relations.Add(string.Format("autojoin{0}", i), primaryField, foreignField, JoinType.InnerJoin);
            LOGGER.InfoFormat("autojoined [{0}] [{1}] [{2}]", primaryField.FullName, Conversions.StringFromJoinType(JoinType.InnerJoin), foreignField.FullName);
          }
        }
      }
      return this.Relations;
    }

    /// <summary>
    /// Finds the table under the key "schema.table", then returns the first field whose stored key,
    /// before any ';', equals columnName case-sensitively. Returns null when the table or column is
    /// absent. Example: a field stored as "Id;Id_Expr1" matches "Id".
    /// </summary>
    private TableField findField(Tables tables, string schema, string tableName, string columnName) {
      string key = string.Format("{0}.{1}", schema, tableName);
      if (!tables.ContainsKey(key)) {
        return null;
      }
      Table table = tables[key];
      foreach (string fieldKey in table.Fields.Keys) {
        string[] items = fieldKey.Split(';');  // when aliasing, when the row is stored the key might be like name;alias
        if (items[0].Equals(columnName)) {
          return table.Fields[fieldKey];
        }
      }
      return null;
    }

    /// <summary>
    /// Each read increments and returns the counter atomically, so concurrent callers get distinct
    /// numbers 1, 2, 3 and so on, and every read uses up a number.
    /// </summary>
    int aliasNameCounter;
    internal int AliasNameExpressionCount {
      get {
#pragma warning disable 0420
        int count = System.Threading.Interlocked.Increment(ref this.aliasNameCounter);
#pragma warning restore 0420
        return count;
      }
    }

    /// <summary>
    /// A separate sequence from the field alias counter, so the two advance independently.
    /// </summary>
    int aliasTableNameCounter;
    internal int AliasTableNameExpressionCount {
      get {
#pragma warning disable 0420
        int count = System.Threading.Interlocked.Increment(ref this.aliasTableNameCounter);
#pragma warning restore 0420
        return count;
      }
    }

    /// <summary>
    /// Reads _tables directly, so the tables collection must already exist; ToString ensures this
    /// by reading Tables.Count first. Only fields marked InSelectList are written, in table order.
    /// Each gets its table's alias or full name as prefix when there is more than one table, plus
    /// "as alias" when aliased. Example: tables T and U give "T.a, U.b".
    /// </summary>
    internal string getSelectListClause() {
      StringBuilder builder = new StringBuilder();
      bool needTable = this._tables.Values.Count > 1;
      bool needDelimiter = false;
      foreach (Table table in this._tables.Values) {
        foreach (TableField field in table.Fields.Values) {
          if (field.InSelectList) {
            if (needDelimiter) {
              builder.Append(", ");
            }
            if (needTable) {
              string name = table.HasAlias ? table.Alias : table.FullName;
              builder.AppendFormat("{0}.", name);
            }
            builder.AppendFormat("{0}", field.Name);
            if (field.HasAlias) {
              builder.AppendFormat(" as {0}", field.Alias);
            }
            needDelimiter = true;
          }
        }
      }

      string clause = builder.ToString();
      LOGGER.InfoFormat("selectList: [{0}]", clause);
      return clause;
    }

    private string getFromClause() {
      return this.getFromClause(null);
    }

    /// <summary>
    /// Orders the relations, writes each with its join keyword and ON conditions, then appends
    /// tables that have no relations. With a command, input parameters of tables implementing
    /// IHasDbParameters are cloned into it as those tables are written. Throws DataAccessException
    /// with the key DataAccess.Error.CircularJoin when no order exists.
    /// </summary>
    internal string getFromClause(DbCommand command) {
      StringBuilder builder = new StringBuilder();
      LinkedList<TableRelation> relations1 = new LinkedList<TableRelation>();
      LinkedList<TableRelation> relations2 = new LinkedList<TableRelation>();
      foreach (TableRelation tableRelation in this.Relations) {
        relations1.AddLast(tableRelation);
      }

      int count = relations1.Count;
      // Queue loop. The head is moved to relations2 only when no other remaining relation has the
      // head's FromTable as its ToTable; otherwise it goes to the back. iMax counts moves to the
      // back since the last emission, and count is the queue size at that emission. A full pass
      // with no emission therefore means a cycle.
      for (int iMax = 0; ; ) {
        if (relations1.Count == 0) {
          break;
        }
        if (iMax >= count) {
          throw new TorriRa.RDL.DataAccess.DataAccessException("DataAccess.Error.CircularJoin");
        }
        bool found = false;
        // Example: queue [B->C, A->B]. B->C waits because A->B ends at B, A->B is emitted, then
        // B->C, giving A->B, B->C. With [A->B, B->A] both wait, iMax reaches 2 and the exception
        // is thrown.
        TableRelation tr = relations1.First.Value;
        foreach (TableRelation tableRelation in relations1) {
          // The head is still in the list during this scan, so it is skipped here.
          if (tableRelation.Equals(tr)) {
            continue;
          }
          if (tr.FromTable.Equals(tableRelation.ToTable)) {
            found = true;
            break;
          }
        }
        iMax++;
        relations1.RemoveFirst();
        if (!found) {
          // found a leaf
          relations2.AddLast(tr);
          iMax = 0;  // reset the counter
          count = relations1.Count; // reset the counter
          continue;
        }
        relations1.AddLast(tr);
      }

      // writtenTables keeps a FromTable that an earlier relation already brought in from being
      // written twice.
      bool needFirstJoin = true;
      List<Table> writtenTables = new List<Table>();
      foreach (TableRelation tableRelation in relations2) {
        if (!writtenTables.Contains(tableRelation.FromTable)) {
          // A relation whose FromTable is not yet written writes it: alone when it is the first
          // table, otherwise cross joined to what precedes it.
          if (needFirstJoin) {
            builder.AppendFormat("{0} ", tableRelation.FromTable.NameForFromClause);
          } else {
            builder.AppendFormat("{0} {1} ", TorriRa.BusinessLayer.DataAccess.Conversions.StringFromJoinType(JoinType.CrossJoin), tableRelation.FromTable.NameForFromClause);
          }
          if (null != command && tableRelation.FromTable is IHasDbParameters) {
            CopySQLParameters(((IHasDbParameters)tableRelation.FromTable).Parameters, command);
          }
          needFirstJoin = false;
          writtenTables.Add(tableRelation.FromTable);
        }
        // The ToTable is always written with the relation's own join keyword. Only joins other
        // than cross joins copy its parameters and get an ON list.
        builder.AppendFormat("{0} {1} ", TorriRa.BusinessLayer.DataAccess.Conversions.StringFromJoinType(tableRelation.JoinType), tableRelation.ToTable.NameForFromClause);
        writtenTables.Add(tableRelation.ToTable);
        if (JoinType.CrossJoin != tableRelation.JoinType) {
          if (null != command && tableRelation.ToTable is IHasDbParameters) {
            CopySQLParameters(((IHasDbParameters)tableRelation.ToTable).Parameters, command);
          }
          builder.Append("ON ");
          // first is set once a pair is written, so AND precedes the second and later pairs.
          bool first = false;
          foreach (LinkPair linkPair in tableRelation.Links) {
            if (first) {
              builder.Append("AND ");
            }
            builder.AppendFormat("{0} = {1} ", linkPair.FromField.FullName, linkPair.ToField.FullName);
            first = true;
          }
        }
      }


      // Tables in no relation are appended last. The first is written alone if nothing was written
      // before it, and the rest are cross joined. Example: unrelated A and B give A, the cross
      // join keyword, then B.
      foreach (Table table in this.Tables.Values) {
        if (0 == table.FromRelations.Count && 0 == table.ToRelations.Count) {
          if (needFirstJoin) {
            builder.AppendFormat("{0} ", table.NameForFromClause);
            needFirstJoin = false;
          } else {
            builder.AppendFormat("{0} {1} ", TorriRa.BusinessLayer.DataAccess.Conversions.StringFromJoinType(JoinType.CrossJoin), table.NameForFromClause);
          }
          if (null != command && table is IHasDbParameters) {
            CopySQLParameters(((IHasDbParameters)table).Parameters, command);
          }
        }
      }

      string clause = builder.ToString();
      LOGGER.InfoFormat("fromClause: [{0}]", clause);
      return clause;
    }

    /// <summary>
    /// Adds to command a clone of each Input or InputOutput parameter, so the command never holds
    /// the table's own parameter objects. Output and return-value parameters, and parameters that
    /// don't implement ICloneable, are skipped.
    /// </summary>
    internal void CopySQLParameters(DbParameterCollection parameters, DbCommand command) {
      foreach (DbParameter parameter in parameters) {
        if (parameter.Direction == System.Data.ParameterDirection.InputOutput || parameter.Direction == System.Data.ParameterDirection.Input) {
          ICloneable cloneParm = parameter as ICloneable;
          if (null != cloneParm) {
            command.Parameters.Add(cloneParm.Clone());
          }
        }
      }
    }

    internal string getWhereClause() {
      return this.getWhereClause(null);
    }
    /// <summary>
    /// Writes "(field IN (dbName))" for each parameter other than stored procedure ones, joined by
    /// " and ". The result is empty when none remain, and then ToString omits WHERE. Example:
    /// filters on T.a and U.b give "(T.a IN (x)) and (U.b IN (y))", with x and y their DBName
    /// values.
    /// </summary>
    internal string getWhereClause(DbCommand command) {
      StringBuilder builder = new StringBuilder();
      bool first = false;

      foreach (Parameter parameter in Parameters) {
        if (parameter is SPParameterImpl) {
          continue;  // skip stored procedure parameters as there are no filters for them.
        }
        if (first) {
          builder.Append(" and ");
        }
        builder.AppendFormat("({0} IN ({1}))", parameter.Field.FullName, parameter.DBName);
        first = true;
      }

      string clause = builder.ToString();
      LOGGER.InfoFormat("whereClause: [{0}]", clause);
      return clause;
    }

    internal string getGroupByClause() {
      StringBuilder builder = new StringBuilder();
      string clause = builder.ToString();
      LOGGER.InfoFormat("groupByClause: [{0}]", clause);
      return clause;
    }

    internal string getOrderByClause() {
      StringBuilder builder = new StringBuilder();
      string clause = builder.ToString();
      LOGGER.InfoFormat("orderByClause: [{0}]", clause);
      return clause;
    }


    /// <summary>
    /// Replaces everything before the first whole word "from", matched case-insensitively; without
    /// one the whole statement is replaced.
    /// </summary>
    internal string ReplaceSelectList(string sqlStmt, string newFieldList) {
      // Example: "SELECT a FROM t" with "count(*)" gives "select count(*) FROM t". The match is
      // made in the lower-cased copy, but the text is cut from the original, so its case is kept.
      string lower = sqlStmt.ToLower();
      Match fromMatch = Regex.Match(lower, @"\bfrom\b");
      int fromIndex = fromMatch.Success ? fromMatch.Index : sqlStmt.Length;
      string newStmt = string.Format("select {0} {1}", newFieldList, sqlStmt.Substring(fromIndex));
      return newStmt;
    }

    /// <summary>
    /// Returns only the stored procedure's full name when the sole table is a StoredProcedure.
    /// Otherwise writes "SELECT list FROM clause" plus WHERE when non-empty, trimmed of the
    /// trailing space.
    /// </summary>
    public override string ToString() {
      StringBuilder builder = new StringBuilder();

      if (this.Tables.Count == 1) {
        List<Table> tables = new List<Table>(this.Tables.Values);
        StoredProcedure sp = tables[0] as StoredProcedure;
        if (null != sp) {
          //INFO: someone may have passed sql that is just the name of the stored procedure if this builder
          //INFO: does not build the query to call the stored procedure directly the SPCommandWrapper
          //INFO: run will have the a command with commandype = text instead of storedprocedure
          return sp.FullName;
        }
      }

      string fieldList = this.getSelectListClause();
      string fromClause = this.getFromClause();
      string whereClause = this.getWhereClause();
      string groupByClause = this.getGroupByClause();
      string orderByClause = this.getOrderByClause();

      builder.AppendFormat("{0} {1} ", SqlKeywords.Select, fieldList);
      builder.AppendFormat("{0} {1} ", SqlKeywords.From, fromClause);
      if (whereClause.Length > 0) {
        builder.AppendFormat("{0} {1}", SqlKeywords.Where, whereClause);
      }
      if (groupByClause.Length > 0) {
        builder.AppendFormat("{0} {1}", SqlKeywords.GroupBy, groupByClause);
      }
      if (orderByClause.Length > 0) {
        builder.AppendFormat("{0} {1}", SqlKeywords.OrderBy, orderByClause);
      }
      return builder.ToString().Trim();
    }

    /// <summary>
    /// The next access to Tables, Relations or Parameters builds fresh collections. The alias
    /// counters are not reset.
    /// </summary>
    public override void Clear() {
      this._tables = null;
      this._relations = null;
      this._parameters = null;
    }

    #region Utilities

    /// <summary>
    /// Renders a parameter value as a SQL literal: text-like, date, guid, currency and byte types
    /// are quoted with single quotes doubled, numeric and boolean types are written as is (with a
    /// point for decimals in any culture), binary as 0x and hex digits; unlisted DbTypes throw
    /// ArgumentException.
    /// </summary>
    internal static string EscapeParameterValue(DbParameter param) {
      // Dates, times and integers use Convert.ToString without a culture, so their text follows
      // the current culture, e.g. a DateTime in that culture's pattern inside quotes. A null value
      // becomes an empty string, giving ''.
      string format = "'{0}'";
      switch (param.DbType) {
        case System.Data.DbType.AnsiString:
          return string.Format(format, Convert.ToString(param.Value).Replace("'", "''"));
        // The value must be a byte array, or the cast throws InvalidCastException.
        case System.Data.DbType.Binary:
          return "0x" + TorriRa.Sdk.Utils.ConvertToHexadecimalString((byte[]) param.Value);
        case System.Data.DbType.Byte:
          return string.Format(format, Convert.ToString(param.Value).Replace("'", "''"));
        case System.Data.DbType.Boolean:
          return Convert.ToString(param.Value);
        case System.Data.DbType.Currency:
          return string.Format(format, Convert.ToString(param.Value).Replace("'", "''"));
        case System.Data.DbType.Date:
          return string.Format(format, Convert.ToString(param.Value).Replace("'", "''"));
        case System.Data.DbType.DateTime:
          return string.Format(format, Convert.ToString(param.Value).Replace("'", "''"));
        case System.Data.DbType.Decimal:
          return Convert.ToString(param.Value, System.Globalization.CultureInfo.InvariantCulture);
        case System.Data.DbType.Double:
          return Convert.ToString(param.Value, System.Globalization.CultureInfo.InvariantCulture);
        case System.Data.DbType.Guid:
          return string.Format(format, Convert.ToString(param.Value).Replace("'", "''"));
        case System.Data.DbType.Int16:
          return Convert.ToString(param.Value);
        case System.Data.DbType.Int32:
          return Convert.ToString(param.Value);
        case System.Data.DbType.Int64:
          return Convert.ToString(param.Value);
        case System.Data.DbType.Object:
          return Convert.ToString(param.Value);
        case System.Data.DbType.SByte:
          return string.Format(format, Convert.ToString(param.Value).Replace("'", "''"));
        case System.Data.DbType.Single:
          return Convert.ToString(param.Value, System.Globalization.CultureInfo.InvariantCulture);
        case System.Data.DbType.String:
          return string.Format(format, Convert.ToString(param.Value).Replace("'", "''"));
        case System.Data.DbType.Time:
          return string.Format(format, Convert.ToString(param.Value).Replace("'", "''"));
        case System.Data.DbType.UInt16:
          return Convert.ToString(param.Value);
        case System.Data.DbType.UInt32:
          return Convert.ToString(param.Value);
        case System.Data.DbType.UInt64:
          return Convert.ToString(param.Value);
        case System.Data.DbType.VarNumeric:
          return Convert.ToString(param.Value, System.Globalization.CultureInfo.InvariantCulture);
        case System.Data.DbType.AnsiStringFixedLength:
          return string.Format(format, Convert.ToString(param.Value).Replace("'", "''"));
        case System.Data.DbType.StringFixedLength:
          return string.Format(format, Convert.ToString(param.Value).Replace("'", "''"));
        case System.Data.DbType.Xml:
          return string.Format(format, Convert.ToString(param.Value).Replace("'", "''"));
        // DbTypes without a case here, such as DateTime2 or DateTimeOffset, land here.
        default:
          throw new ArgumentException();
      }
    }

    #endregion
  }
}
