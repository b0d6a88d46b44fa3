/*
 * Visitor over query data types, with one method per kind: table, view, stored procedure and table
 * function. Each takes visitor-specific data and returns an object.
 */
namespace TorriRa.UI.WizardPanes.QueryBuilder
{
    public interface IQueryDataTypeVisitor
    {
        object VisitingTableType(QueryDataType dataType, object visitorSpecificData);
        object VisitingViewType(QueryDataType dataType, object visitorSpecificData);
        object VisitingStoredProcedureType(QueryDataType dataType, object visitorSpecificData);
        object VisitingTableFunctionType(QueryDataType dataType, object visitorSpecificData);
    }
}
