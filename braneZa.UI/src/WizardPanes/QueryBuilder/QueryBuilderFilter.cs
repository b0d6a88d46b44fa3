/*
 * Holds one filter condition for a query builder column: the column it applies to, a relation type
 * and the comparison text. The field selection step creates and edits these, and BuildSqlStatement
 * reads the relation type when it builds the SQL.
 */
using TorriRa.BusinessLayer.DataAccess;
using TorriRa.BusinessLayer.DataAccess.Sql;

namespace TorriRa.UI.WizardPanes.QueryBuilder {
    public class QueryBuilderFilter {
        private QueryBuilderColumn _associatedField;
        private RelationType _relationType;
        private string _value;

        /// <summary>
        /// Value is stored as given; the field selection step trims it first and drops the filter
        /// entirely when the value is blank.
        /// </summary>
        public QueryBuilderFilter(QueryBuilderColumn associatedField, RelationType relationType, string value) {
            _associatedField = associatedField;
            _relationType = relationType;
            _value = value;
        }

        public QueryBuilderColumn AssociatedField {
            get { return _associatedField; }
            set { _associatedField = value; }
        }

        public RelationType RelationType {
            get { return _relationType; }
            set { _relationType = value; }
        }

        public string Value {
            get { return _value; }
            set { _value = value; }
        }
    }
}
