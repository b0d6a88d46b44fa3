/*
 * Models one table in a query being built. It keeps the raw schema, name and alias, returns them
 * escaped by the data provider, and finds its own entries among the builder's relations. The
 * constructor reads the parent collection to decide whether a generated alias is needed, and
 * createKey produces the key TablesImpl stores the table under. StoredProcedureImpl and
 * TableValuedFunctionImpl wrap an instance and forward to it.
 */
using System;
using System.Data.SqlClient;

using TorriRa.BusinessLayer.DataAccess.Sql;
using System.Diagnostics;

namespace TorriRa.RDLReportEngine.DataAccess {
    /// <summary>
    /// Summary description for TableImpl.
    /// </summary>
    internal sealed class TableImpl : Table {
        private string _schema;

        private string _name;

        private string _alias = string.Empty;

        private bool _bHasSchema;

        private bool _bHasAlias;

        private SqlProviderImpl _provider;

        private TableFields _fields;

        private Tables _parentCollection;

        private object _locker = new object();

        internal TableImpl(Tables tablesCollection, string schema, string name, SqlProvider provider)
            : this(tablesCollection, schema, name, provider, null) {
        }

        /// <summary>
        /// Parent, provider, schema and name are set before the alias step because NeedsAlias reads
        /// Tables and FullName.
        /// </summary>
        internal TableImpl(Tables tablesCollection, string schema, string name, SqlProvider provider, string alias) {
            _parentCollection = tablesCollection;
            _provider = (SqlProviderImpl) provider;
            this.Schema = schema;
            _name = name;

            // Without an explicit alias, one is generated only when a same-named source already
            // exists; for example, a second Orders becomes Orders_N.
            if (String.IsNullOrEmpty(alias)) {
                if (NeedsAlias) {
                    Alias = CreateAliasName(name);
                }
            }
            else {
                Alias = alias;
            }
        }

        public override string Name {
            [DebuggerStepThrough]
            get {
                return _provider.Provider.EscapeName(_name);
            }
        }

        /// <summary>
        /// Escaped on every read; the stored value stays raw for createKey.
        /// </summary>
        public override string Schema {
            get {
                return _provider.Provider.EscapeName(_schema);
            }
            internal set {
                // A null or empty value clears HasSchema but leaves the earlier _schema in place.
                if (value != null && value != string.Empty) {
                    _schema = value;
                    _bHasSchema = true;
                }
                else {
                    _bHasSchema = false;
                }
            }
        }

        public override bool HasSchema {
            [DebuggerStepThrough]
            get {
                return _bHasSchema;
            }
        }

        public override bool HasAlias {
            get {
                return _bHasAlias;
            }
        }

        public override string FullName {
            get {
                if (HasSchema) {
                    return string.Format("{0}.{1}", Schema, Name);
                }
                else {
                    return Name;
                }
            }
        }

        public override string Alias {
            [DebuggerStepThrough]
            get {
                return _provider.Provider.EscapeName(_alias);
            }
            set {
                _alias = value;
                _bHasAlias = String.IsNullOrEmpty(value) ? false : true;
            }
        }

        /// <summary>
        /// Compares FullName, ignoring case, with each source already in the parent collection.
        /// During construction TablesImpl has not yet added this table, so only earlier entries
        /// count.
        /// </summary>
        private bool NeedsAlias {
            get {
                foreach (Table item in this.Tables.Values) {
                    if (FullName.Equals(item.FullName, StringComparison.OrdinalIgnoreCase)) {
                        // this table, and another table share the same name
                        return true;
                    }
                }
                return false;
            }
        }

        /// <summary>
        /// Uses the raw name and the builder's AliasTableNameExpressionCount, so Orders with a
        /// count of 2 gives Orders_2.
        /// </summary>
        private string CreateAliasName(string name) {
            string generatedAlias = null;
            SqlBuilderImpl sqlBuilder = (SqlBuilderImpl) Tables.SqlBuilder;
            generatedAlias = string.Format("{0}_{1}", name, sqlBuilder.AliasTableNameExpressionCount);
            return generatedAlias;
        }

        public override TableFields Fields {
            get {
                // Created on first use under a double-checked lock.
                if (_fields == null) {
                    lock (_locker) {
                        if (_fields == null) {
                            _fields = new TableFieldsImpl(this);
                        }
                    }
                }
                return _fields;
            }
        }

        public override Tables Tables {
            get {
                return _parentCollection;
            }
        }

        /// <summary>
        /// Builds a new list on each call by scanning the builder's relations. This table and each
        /// relation's FromTable are identified by alias when they have one, else by full name, and
        /// compared ignoring case.
        /// </summary>
        public override TableRelations FromRelations {
            get {
                TableRelations list = new TableRelationsImpl(_provider.GetSqlBuilder());

                foreach (TableRelation item in _provider.GetSqlBuilder().Relations) {
                    string linkedTableAliasOrFullName = this.HasAlias ? this.Alias : this.FullName;
                    string linkingTableAliasOrFullName = item.FromTable.HasAlias ? item.FromTable.Alias : item.FromTable.FullName;

                    if (linkedTableAliasOrFullName.Equals(linkingTableAliasOrFullName, StringComparison.OrdinalIgnoreCase)) {
                        list.Add(item);
                    }
                }

                return list;
            }
        }

        /// <summary>
        /// Same scan as FromRelations, matched against each relation's ToTable.
        /// </summary>
        public override TableRelations ToRelations {
            get {
                TableRelations list = new TableRelationsImpl(_provider.GetSqlBuilder());

                foreach (TableRelation item in _provider.GetSqlBuilder().Relations) {
                    string linkedTableAliasOrFullName = this.HasAlias ? this.Alias : this.FullName;
                    string linkingTableAliasOrFullName = item.ToTable.HasAlias ? item.ToTable.Alias : item.ToTable.FullName;

                    if (linkedTableAliasOrFullName.Equals(linkingTableAliasOrFullName, StringComparison.OrdinalIgnoreCase)) {
                        list.Add(item);
                    }
                }

                return list;
            }
        }

        internal SqlProvider SqlProvider {
            get {
                return _provider;
            }
        }

        /// <summary>
        /// The SqlClient factory gets "Orders AS o", other factories get "Orders o", and without an
        /// alias only FullName is written.
        /// </summary>
        public override string NameForFromClause {
            get {
                if (HasAlias) {
                    return _provider.Provider.Factory is SqlClientFactory ?
                        string.Format("{0} AS {1}", this.FullName, this.Alias) : string.Format("{0} {1}", this.FullName, this.Alias);
                }

                return this.FullName;
            }
        }

        /// <summary>
        /// Built from raw values, so schema dbo, name Orders and alias o give "dbo.Orders;o", and
        /// with no schema or alias the key is just "Orders".
        /// </summary>
        internal string createKey() {
            string schemaAndTable = HasSchema ? string.Format("{0}.{1}", _schema, _name) : _name;
            string key = HasAlias ? string.Format("{0};{1}", schemaAndTable, _alias) : schemaAndTable;
            return key;
        }
    }
}
