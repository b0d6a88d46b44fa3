/*
 * Represents a stored procedure as a query source. Everything table-like is forwarded to an inner
 * TableImpl, while the Parameters setter mirrors the procedure's input arguments into the SQL
 * builder's parameter collection as SPParameterImpl entries. A procedure cannot appear in a FROM
 * clause, so NameForFromClause throws.
 */
using System;
using System.Data;
using System.Data.Common;
using TorriRa.BusinessLayer.DataAccess.Sql;

namespace TorriRa.RDLReportEngine.DataAccess {
    public class StoredProcedureImpl : StoredProcedure {
        private DbParameterCollection _params;
        private TableImpl _table;

        /// <summary>
        /// The inner TableImpl gets no explicit alias, so it receives a generated one only when its
        /// parent collection already holds a source with the same full name.
        /// </summary>
        internal StoredProcedureImpl(Tables tablesCollection, string schema, string name, SqlProvider provider) {
            _table = new TableImpl(tablesCollection, schema, name, provider);
        }

        public override DbParameterCollection Parameters {
            set {
                // A null or empty collection removes from the builder the parameters added for the
                // previous collection, matched by name without the leading @; a non-empty
                // collection adds entries without removing earlier ones.
                if (value == null || value.Count == 0) {
                    ParametersImpl staticParams = Tables.SqlBuilder.Parameters as ParametersImpl;
                    if (_params != null) {
                        foreach (DbParameter item in _params) {
                            Parameter param = staticParams[FixParamName(item.ParameterName)];
                            if (param != null) {
                                staticParams.Remove(param);
                            }
                        }
                    }
                }
                else {
                    ParametersImpl staticParams = Tables.SqlBuilder.Parameters as ParametersImpl;
                    foreach (DbParameter item in value) {
                        // Only Input and InputOutput arguments become builder parameters; each
                        // field is typed from item.Value's runtime type, so those arguments need a
                        // non-null Value.
                        if (item.Direction == ParameterDirection.Input || item.Direction == ParameterDirection.InputOutput) {
                            staticParams.AddSPParameter(new TableFieldImpl(_table, FixParamName(item.ParameterName), item.Value.GetType()), item);
                        }
                    }
                }

                // Stored even when empty, so a second empty assignment finds nothing left to
                // remove.
                _params = value;
            }
            get {
                return _params;
            }
        }

        public override string NameForFromClause {
            get {
                throw new NotSupportedException();
            }
        }

        internal string createKey() {
            return _table.createKey();
        }

        public override TableFields Fields {
            get {
                return _table.Fields;
            }
        }

        public override string FullName {
            get {
                return _table.FullName;
            }
        }

        public override bool HasSchema {
            get {
                return _table.HasSchema;
            }
        }

        public override string Name {
            get {
                return _table.Name;
            }
        }

        public override string Schema {
            get {
                return _table.Schema;
            }
            internal set {
                _table.Schema = value;
            }
        }

        public override string Alias {
            [System.Diagnostics.DebuggerStepThrough]
            get {
                return _table.Alias;
            }
            [System.Diagnostics.DebuggerStepThrough]
            set {
                _table.Alias = value;
            }
        }

        public override bool HasAlias {
            get {
                return _table.HasAlias;
            }
        }

        public override TableRelations FromRelations {
            get {
                return _table.FromRelations;
            }
        }

        public override TableRelations ToRelations {
            get {
                return _table.ToRelations;
            }
        }

        public override Tables Tables {
            get {
                return _table.Tables;
            }
        }

        private string FixParamName(string paraName) {
            if (paraName[0] == '@')
                return paraName.Remove(0, 1);
            return paraName;
        }
    }
}
