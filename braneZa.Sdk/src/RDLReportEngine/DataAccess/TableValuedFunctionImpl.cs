/*
 * Represents a table-valued function as a query source. Table-like members forward to an inner
 * TableImpl, and the Parameters setter mirrors input arguments into the builder's parameter
 * collection as SPParameterImpl entries. NameForFromClause writes the function call with its
 * argument markers. That FROM text is cached in _queryString and rebuilt only after the Parameters
 * setter clears it.
 */
using System.Data;
using System.Data.Common;
using System.Data.SqlClient;
using System.Text;
using TorriRa.BusinessLayer.DataAccess.Sql;

namespace TorriRa.RDLReportEngine.DataAccess {
    public class TableValuedFunctionImpl : TableValuedFunction {
        /// <summary>
        /// The DbParameter collection last assigned; NameForFromClause reads it for the argument
        /// order.
        /// </summary>
        private DbParameterCollection _params;
        private string _queryString;
        private TableImpl _table;

        internal TableValuedFunctionImpl(Tables tablesCollection, string schema, string name, SqlProvider provider) {
            _table = new TableImpl(tablesCollection, schema, name, provider);
        }

        public override DbParameterCollection Parameters {
            set {
                // A null or empty collection removes the builder parameters created for the
                // previous collection, found by name without the leading @; a non-empty collection
                // adds new entries without removing earlier ones.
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
                        // Only Input and InputOutput arguments are mirrored, typed by item.Value's
                        // runtime type, so those arguments need a non-null Value.
                        if (item.Direction == ParameterDirection.Input || item.Direction == ParameterDirection.InputOutput) {
                            staticParams.AddSPParameter(new TableFieldImpl(_table, FixParamName(item.ParameterName), item.Value.GetType()), item);
                        }
                    }
                }

                // _queryString is reset here, so the FROM text is rebuilt with the new
                // arguments.
                _params = value;
                _queryString = null;
            }
            get {
                return _params;
            }
        }

        /// <summary>
        /// Drops one leading @ so builder names match SPParameterImpl's field-based name; names
        /// must be non-empty.
        /// </summary>
        private string FixParamName(string paraName) {
            if (paraName[0] == '@') {
                return paraName.Remove(0, 1);
            }

            return paraName;
        }

        public override string NameForFromClause {
            get {
                // Arguments keep their @ in the FROM text, unlike the builder parameter names.
                // With FullName F, inputs @a and @b, a ReturnValue @r, and alias t on SqlClient,
                // the text is "F(@a,@b) AS t".
                if (_queryString == null) {
                    StringBuilder sb = new StringBuilder();
                    sb.Append(_table.FullName);

                    // The opening parenthesis is written before the first qualifying argument, so
                    // a function with no input arguments gets no parentheses at all.
                    bool bFirstTime = true;
                    if (_params != null) {
                        foreach (DbParameter item in _params) {
                            if (item.Direction == ParameterDirection.Input || item.Direction == ParameterDirection.InputOutput) {
                                if (bFirstTime) {
                                    bFirstTime = false;
                                    sb.Append("(");
                                }
                                else {
                                    sb.Append(",");
                                }
                                sb.Append(item.ParameterName);
                            }
                        }
                        if (bFirstTime == false) {
                            sb.Append(")");
                        }
                    }
                    if (HasAlias) {
                        // SqlClient takes " AS " before the alias and other factories a single
                        // space, as in TableImpl.NameForFromClause.
                        sb.Append(((SqlProviderImpl) _table.SqlProvider).Provider.Factory is SqlClientFactory ? " AS " : " ").Append(Alias);
                    }
                    
                    _queryString = sb.ToString();
                }

                return _queryString;
            }
        }

        /// <summary>
        /// The key depends only on schema, name and alias, not on the arguments.
        /// </summary>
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
    }
}
