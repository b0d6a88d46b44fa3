/*
 * Holds one named filter parameter of a query: the table field it binds to, its relation and its
 * name, plus the owning Parameters collection, which DBName reads to choose the marker written
 * into SQL text.
 */
using TorriRa.BusinessLayer.DataAccess.Sql;

namespace TorriRa.RDLReportEngine.DataAccess {
    /// <summary>
    /// Summary description for ParameterImpl.
    /// </summary>
    internal class ParameterImpl : Parameter {
        /// <summary>
        /// Backing field for Field property.
        /// </summary>
        private TableField _field;

        /// <summary>
        /// Backing field for Name property.
        /// </summary>
        private string _name;

        /// <summary>
        /// Backing field for Relation property.
        /// </summary>
        private RelationType _relation;

        /// <summary>
        /// Backing field for Parameters property.
        /// </summary>
        private Parameters _parameters;

        /// <summary>
        /// Only stores its arguments; ParametersImpl.Add passes a name that is already unique
        /// within the collection.
        /// </summary>
        public ParameterImpl(Parameters parent, TableField field, RelationType relation, string name) {
            _parameters = parent;
            _field = field;
            _name = name;
            _relation = relation;
        }

        public override TableField Field {
            get {
                return _field;
            }
            set {
                _field = value;
            }
        }

        public override string Name {
            get {
                return _name;
            }
            set {
                _name = value;
            }
        }

        /// <summary>
        /// Falls back to the plain name when the collection's builder is not a SqlBuilderImpl;
        /// otherwise the schema provider's ParameterMarkerFormat decides between a named and a
        /// positional marker.
        /// </summary>
        public override string DBName {
            get {
                SqlBuilderImpl sqlBuilder = _parameters.SqlBuilder as SqlBuilderImpl;
                if (sqlBuilder == null) return _name;

                SchemaProviderImpl p = (SchemaProviderImpl) ((SqlProviderImpl) sqlBuilder.Provider).Provider.GetSchemaProvider();

                // Any format other than "?" gives a named marker, so a parameter named Cust
                // becomes "@Cust"; a "?" format gives "?" for every parameter, so their order in
                // the SQL then matters.
                bool bParamNameSigil = p.ParameterMarkerFormat != "?";
                if (bParamNameSigil) return "@" + Name;

                return "?";
            }
        }

        public override RelationType Relation {
            get {
                return _relation;
            }
            set {
                _relation = value;
            }
        }

        public override Parameters Parameters {
            get {
                return _parameters;
            }
        }
    }
}
