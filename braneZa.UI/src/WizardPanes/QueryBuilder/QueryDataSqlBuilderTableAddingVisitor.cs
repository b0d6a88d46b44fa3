using TorriRa.BusinessLayer.DataAccess.Sql;

namespace TorriRa.UI.WizardPanes.QueryBuilder
{
    /// <summary>
    /// Adds the QueryBuilderTable passed as visitor data to the SqlBuilder's tables, in the form
    /// its data type needs, and returns the added Table.
    /// </summary>
    public class QueryDataSqlBuilderTableAddingVisitor : IQueryDataTypeVisitor
    {
        private SqlBuilder _sqlBuilder;

        public QueryDataSqlBuilderTableAddingVisitor(SqlBuilder sqlBuilder)
        {
            _sqlBuilder = sqlBuilder;
        }

        public object VisitingTableType(QueryDataType dataType, object visitorSpecificData)
        {
            QueryBuilderTable table = (QueryBuilderTable)visitorSpecificData;
            return _sqlBuilder.Tables.Add(table.Schema, table.Name);
        }

        public object VisitingViewType(QueryDataType dataType, object visitorSpecificData)
        {
            return VisitingTableType(dataType, visitorSpecificData);
        }

        /// <summary>
        /// GetSchema has filled the table's DbCommand with the procedure's parameters.
        /// </summary>
        public object VisitingStoredProcedureType(QueryDataType dataType, object visitorSpecificData)
        {
            QueryBuilderTable table = (QueryBuilderTable)visitorSpecificData;
            StoredProcedure storedProcedure = _sqlBuilder.Tables.AddStoredProcedure(table.Schema, table.Name);
            storedProcedure.Parameters = table.DbCommand.Parameters;
            return storedProcedure;
        }

        public object VisitingTableFunctionType(QueryDataType dataType, object visitorSpecificData)
        {
            QueryBuilderTable table = (QueryBuilderTable)visitorSpecificData;
            TableValuedFunction function = _sqlBuilder.Tables.AddTableValuedFunction(table.Schema, table.Name);
            function.Parameters = table.DbCommand.Parameters;
            return function;
        }
    }
}
