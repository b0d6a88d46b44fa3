/*
 * Holds the query's sources keyed by schema, name and alias. Plain tables, table-valued functions
 * and stored procedures are each built with this collection as their parent and stored under their
 * createKey value, so adding a source with an existing key replaces the earlier one.
 */
using System;

using TorriRa.BusinessLayer.DataAccess.Sql;

namespace TorriRa.RDLReportEngine.DataAccess {
    /// <summary>
    /// Summary description for TablesImpl.
    /// </summary>
    internal class TablesImpl : Tables {
        private SqlProvider _provider;
        private object _locker = new object();

        public TablesImpl(SqlProvider providerImpl) {
            _provider = providerImpl;
        }

        #region DBImplementation.Tables Members

        public override SqlBuilder SqlBuilder {
            get {
                return _provider.GetSqlBuilder();
            }
        }

        /// <summary>
        /// Looks up "schema.tableName" or tableName with no alias part, so a table added as
        /// dbo.Orders with alias o, keyed "dbo.Orders;o", is not found here; a missing key yields
        /// null.
        /// </summary>
        public override Table this[string schema, string tableName] {
            get {
                string key;
                if (string.IsNullOrEmpty(schema)) {
                    key = tableName;
                }
                else {
                    key = schema + "." + tableName;
                }

                Table value;
                TryGetValue(key, out value);
                return value;
            }
        }

        public override Table Add(string schema, string name) {
            return Add(schema, name, null);
        }

        public override Table Add(string schema, string name, string alias) {
            // The table is constructed before it is stored, so its alias check sees only the
            // sources already present.
            TableImpl table = new TableImpl(this, schema, name, _provider, alias);
            string key = table.createKey();
            base[key] = table;
            return table;
        }

        public override TableValuedFunction AddTableValuedFunction(string schema, string name) {
            TableValuedFunctionImpl table = new TableValuedFunctionImpl(this, schema, name, _provider);
            string key = table.createKey();
            base[key] = table;
            return table;
        }

        public override StoredProcedure AddStoredProcedure(string schema, string name) {
            // A stored procedure must be the only source: adding one to a non-empty collection
            // throws ArgumentException.
            if (Count > 0) {
                throw new ArgumentException();
            }

            StoredProcedureImpl table = new StoredProcedureImpl(this, schema, name, _provider);
            string key = table.createKey();
            base[key] = table;
            return table;
        }

        /// <summary>
        /// Convenience method
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public Table Add(string name) {
            return Add(null, name);
        }

        /// <summary>
        /// Each read returns a new TableRelationsImpl over the builder.
        /// </summary>
        public override TableRelations Relations {
            get {
                return new TableRelationsImpl(SqlBuilder);
            }
        }

        #endregion
    }
}
