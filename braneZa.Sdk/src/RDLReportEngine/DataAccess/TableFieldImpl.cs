/*
 * Implements the field, field collection, link pair and relation types that SqlBuilderImpl uses to
 * write its select list and FROM clause. A field keeps its raw name and passes it through the
 * provider's EscapeName on every read. If its escaped name already belongs to a field of any table
 * in the same builder, it gets an alias name_ExprN numbered by the builder's counter. Fields are
 * stored under "name" or "name;alias", which findField splits on ';'. A relation holds two tables,
 * a join type and link pairs, and accepts only pairs whose fields belong to those tables.
 */
using System;
using System.Data;
using TorriRa.BusinessLayer.DataAccess;
using TorriRa.BusinessLayer.DataAccess.Sql;
using TorriRa.Logging;

namespace TorriRa.RDLReportEngine.DataAccess {
  internal sealed class TableFieldImpl : TableField {
    private const string baseExprName = "Expr"; // item/# must be appended e.g. Expr1
    private Table _table;
    private string _name;
    private Type _fieldType;
    private string _alias;
    private bool _bHasAlias;
    private TorriRa.BusinessLayer.DataAccess.DbDataProvider _provider;
    private object _locker = new object();
    private bool _bInSelectList = true;

    /// <summary>
    /// The provider is reached by casting the table to TableImpl and its SqlProvider to
    /// SqlProviderImpl. The alias test runs before the collection stores this field, so it sees
    /// only earlier fields. Example: a second table adding Id after one with Id gets an alias such
    /// as Id_Expr1.
    /// </summary>
    internal TableFieldImpl(Table table, string name, Type fieldType, string alias) {
      this._provider = ((SqlProviderImpl)((TableImpl)table).SqlProvider).Provider;
      this._table = table;
      this._name = name;
      this._fieldType = fieldType;
      if (NeedsAlias) {
        string fieldAlias = CreateAliasName(name);
        this.Alias = fieldAlias;
      }
    }

    internal TableFieldImpl(Table table, string name, Type fieldType)
      : this(table, name, fieldType, null) {
    }

    public override Table Table {
      [System.Diagnostics.DebuggerStepThrough]
      get { return this._table; }
    }
    public override string Name {
      [System.Diagnostics.DebuggerStepThrough]
      get { return this._provider.EscapeName(this._name); }
    }
    public override Type FieldType {
      get { return this._fieldType; }
    }
    /// <summary>
    /// Uses the table's alias when it has one, else its full name, matching the prefix
    /// getSelectListClause writes.
    /// </summary>
    public override string FullName {
      [System.Diagnostics.DebuggerStepThrough]
      get { string tableName = this._table.HasAlias ? this._table.Alias : this._table.FullName; ; return string.Format("{0}.{1}", tableName, this._provider.EscapeName(this._name)); }
    }
    public override string Alias {
      [System.Diagnostics.DebuggerStepThrough]
      get { return this._provider.EscapeName(this._alias); }
      // A null or empty value only clears the flag; the old alias text stays stored but createKey
      // no longer uses it.
      set {
        if (null != value && string.Empty != value) {
          this._alias = value;
          this._bHasAlias = true;
        } else {
          this._bHasAlias = false;
        }
      }
    }
    public override bool InSelectList {
      get { return _bInSelectList; }
      set { _bInSelectList = value; }
    }
    public override bool HasAlias {
      [System.Diagnostics.DebuggerStepThrough]
      get { return this._bHasAlias; }
      [System.Diagnostics.DebuggerStepThrough]
      set { this._bHasAlias = value; }
    }

    private bool NeedsAlias {
      get { return this.IsFieldNameUsed(this.Name); }
    }

    /// <summary>
    /// Compares escaped names ordinally ignoring case across all tables of the builder, so Id and
    /// ID clash.
    /// </summary>
    private bool IsFieldNameUsed(string name) {
      foreach (Table table in this.Table.Tables.Values) {
        foreach (TableField field in table.Fields.Values) {
          if (field.Name.Equals(name, StringComparison.OrdinalIgnoreCase)) {
            return true;
          }
        }
      }
      return false;
    }

    /// <summary>
    /// The number comes from the builder's shared counter: name Id with counter value 3 gives
    /// Id_Expr3.
    /// </summary>
    private string CreateAliasName(string name) {
      SqlBuilderImpl sqlBuilderImpl = (SqlBuilderImpl)this.Table.Tables.SqlBuilder;
      int counter = sqlBuilderImpl.AliasNameExpressionCount;
      string newName = string.Format("{0}_{1}{2}", name, baseExprName, counter);
      return newName;
    }

    /// <summary>
    /// Uses the raw name and alias, so findField's split on ';' gives the plain column name, e.g.
    /// Id from "Id;Id_Expr3".
    /// </summary>
    internal string createKey() {
      string key = this._bHasAlias ? string.Format("{0};{1}", this._name, this._alias) : this._name;
      return key;
    }
  }


  internal sealed class TableFieldsImpl : TableFields {
    private Table _table;

    public TableFieldsImpl(Table table) {
      this._table=table;
    }
    public override Table Table {
      [System.Diagnostics.DebuggerStepThrough]
      get { return this._table; }
    }

    public override TableField Add(DataColumn column) {
      return this.Add(column.ColumnName, column.DataType);
    }

    public override TableField Add(string name, Type fieldType) {
      TableFieldImpl tableFieldImpl = new TableFieldImpl(this.Table, name, fieldType);
      // the key value will mirror what is returned by the database. TableFieldImpl may have an accompanying alias
      string key = tableFieldImpl.createKey();
      base[key] = tableFieldImpl;
      return tableFieldImpl;
    }
  }



  /// <summary>
  /// FromField is written left and ToField right of "=" in the ON condition.
  /// </summary>
  internal class LinkPairImpl : LinkPair {
    private TableField _field1;
    private TableField _field2;

    public LinkPairImpl(TableField field1, TableField field2) {
      this._field1 = field1;
      this._field2 = field2;
    }

    public override TableField FromField {
      get { return this._field1; }
      set { this._field1 = value; }
    }
    public override TableField ToField {
      get { return this._field2; }
      set { this._field2 = value; }
    }
  }



  internal class LinkPairsImpl : LinkPairs {
    private TableRelation _tRelation;

    public LinkPairsImpl(TableRelation tr) {
      this._tRelation = tr;
    }
    /// <summary>
    /// This constructor leaves the relation unset, so it stores the pair without the relation
    /// check.
    /// </summary>
    public LinkPairsImpl(TableField field1, TableField field2) {
      base.Add(new LinkPairImpl(field1, field2));
    }
    /// <summary>
    /// Each field's table must have the same FullName as the relation's FromTable or ToTable,
    /// checked separately; otherwise ArgumentException is thrown.
    /// </summary>
    public override LinkPair Add(TableField field1, TableField field2) {
      Table t1 = field1.Table;
      Table t2 = field2.Table;
      bool b1 = t1.FullName.Equals(this._tRelation.FromTable.FullName) || t1.FullName.Equals(this._tRelation.ToTable.FullName);
      bool b2 = t2.FullName.Equals(this._tRelation.FromTable.FullName) || t2.FullName.Equals(this._tRelation.ToTable.FullName);
      if (!b1 || !b2) {
        throw new ArgumentException();
      }
      LinkPair _link = new LinkPairImpl(field1, field2);
      base.Add(_link);
      return _link;
    }
  }




  internal sealed class TableRelationImpl : TableRelation {
    private string _name;
    private Table _table1;
    private Table _table2;
    JoinType _joinType;
    LinkPairs _links;

    public TableRelationImpl(string name, Table table1, Table table2, JoinType joinType) {
      this._name = name;
      this._table1 = table1;
      this._table2 = table2;
      this._joinType = joinType;
      // Pairs are checked against whatever FromTable and ToTable hold when they're added.
      this._links = new LinkPairsImpl(this);
    }

    public override string Name {
      get { return this._name; }
      set { this._name = value; }
    }
    public override Table FromTable {
      [System.Diagnostics.DebuggerStepThrough]
      get { return this._table1; }
      set { this._table1 = value; }
    }
    public override Table ToTable {
      [System.Diagnostics.DebuggerStepThrough]
      get { return this._table2; }
      set { this._table2 = value; }
    }
    public override JoinType JoinType {
      [System.Diagnostics.DebuggerStepThrough]
      get { return this._joinType; }
      [System.Diagnostics.DebuggerStepThrough]
      set { this._joinType = value; }
    }
    public override LinkPairs Links {
      get { return this._links; }
    }
  }



  internal sealed class TableRelationsImpl : TableRelations {
    private SqlBuilder _parent;
    private Tables _tables;
    /// <summary>
    /// Reading parent.Tables shares the builder's tables collection, creating it if needed.
    /// </summary>
    internal TableRelationsImpl(SqlBuilder parent) {
      this._parent = parent;
      this._tables = this._parent.Tables;
    }
    /// <summary>
    /// Relates field1's table to field2's table, with this pair as the first ON condition.
    /// </summary>
    public override TableRelation Add(string name, TableField field1, TableField field2, JoinType joinType) {
      TableRelation tr = new TableRelationImpl(name, field1.Table, field2.Table, joinType);
      tr.Links.Add(field1, field2);
      base.Add(tr);
      return tr;
    }
    /// <summary>
    /// This overload adds the relation with no link pairs.
    /// </summary>
    public override TableRelation Add(string name, Table table1, Table table2, JoinType joinType) {
      TableRelation tr = new TableRelationImpl(name, table1, table2, joinType);
      base.Add(tr);
      return tr;
    }

    /// <summary>
    /// Returns the first relation whose name matches ignoring case, or throws
    /// NullReferenceException.
    /// </summary>
    public override TableRelation this[string name] {
      get {
        foreach (TableRelation tr in this) {
          if (tr.Name.Equals(name, StringComparison.OrdinalIgnoreCase)) {
            return tr;
          }
        }
        throw new NullReferenceException();
      }
    }
  }
}
