/*
 * Keeps the query's parameters, finds them by field or by name, and hands out unique names. Add
 * cleans and de-duplicates the requested name before wrapping it in a ParameterImpl, while
 * AddSPParameter wraps a procedure's DbParameter as given.
 */
using System.Data.Common;
using TorriRa.BusinessLayer.DataAccess.Sql;

namespace TorriRa.RDLReportEngine.DataAccess {
    /// <summary>
    /// Summary description for ParametersImpl.
    /// </summary>
    internal class ParametersImpl : Parameters {
        private SqlProvider _provider;
        private object _locker = new object();

        public ParametersImpl(SqlProvider provider) {
            _provider = provider;
        }

        #region DBImplementation.Parameters Members

        public override SqlBuilder SqlBuilder {
            get {
                return _provider.GetSqlBuilder();
            }
        }

        /// <summary>
        /// Linear scan that returns the first parameter whose Field compares equal with ==, or null
        /// when none does.
        /// </summary>
        public override Parameter this[TableField field] {
            get {
                foreach (Parameter param in this) {
                    if (field == param.Field) return param;
                }
                return null;
            }
        }

        public override Parameter this[string name] {
            get {
                foreach (Parameter param in this) {
                    if (name == param.Name) return param;
                }
                return null;
            }
        }

        public override Parameter Add(TableField field, RelationType relation, string name) {
            bool bFound = false;
            int staticCount = 0;
            SqlProviderImpl spi = _provider as SqlProviderImpl;
            if (spi != null) {
                // Names are first unescaped by the data provider; a name that would still need
                // escaping is replaced by "Parameter", so the result can be written as a bare
                // marker.
                name = spi.Provider.UnEscapeName(name);
                if (spi.Provider.NameNeedsEscaping(name)) {
                    name = "Parameter";
                }
            }
            string newName = string.Copy(name);
            // Rescans from the start after each clash and appends a growing counter to the base
            // name: with Id and Id1 present, adding Id tries Id, then Id1, then settles on Id2.
            while (!bFound) {
                bool dupFound = false;
                foreach (Parameter param in this) {
                    if (param.Name == newName) {
                        ++staticCount;
                        newName = name + staticCount.ToString();
                        dupFound = true;
                        break;
                    }
                }
                if (dupFound == false) {
                    bFound = true;
                }
            }

            Parameter p = new ParameterImpl(this, field, relation, newName);
            base.Add(p);
            return p;
        }

        /// <summary>
        /// Adds without renaming, so procedure parameters bound to fields of the same name end up
        /// with the same name.
        /// </summary>
        internal Parameter AddSPParameter(TableField field, DbParameter value) {
            Parameter p = new SPParameterImpl(this, field, value);
            base.Add(p);
            return p;
        }

        #endregion
    }
}
