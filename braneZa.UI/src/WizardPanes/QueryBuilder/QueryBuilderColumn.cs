/*
 * Pairs one schema column with the query table it came from and an optional filter, so the query
 * builder can move it between lists and later emit it under its table.
 */
namespace TorriRa.UI.WizardPanes.QueryBuilder {
    public class QueryBuilderColumn {
        private QueryBuilderTable _ownerTable;
        private System.Data.DataColumn _column;
        private QueryBuilderFilter _filter;

        public QueryBuilderColumn(QueryBuilderTable ownerTable, System.Data.DataColumn column) {
            _ownerTable = ownerTable;
            _column = column;
            // A column starts with no filter; the filter dialog in the field selection step
            // attaches one.
            _filter = null;
        }

        public QueryBuilderTable OwnerTable {
            get { return _ownerTable; }
        }

        public System.Data.DataColumn Column {
            get { return _column; }
        }

        public QueryBuilderFilter Filter {
            get { return _filter; }
            set { _filter = value; }
        }

        public override string ToString() {
            // Renders as "[table] column", for example "[Orders] Id", relying on the owner table's
            // own ToString.
            return string.Format("[{0}] {1}", _ownerTable.ToString(), _column.ColumnName);
        }
    }
}
