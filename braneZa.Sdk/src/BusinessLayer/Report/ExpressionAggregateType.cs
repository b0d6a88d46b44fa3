/*
 * Aggregate kinds for expressions, from Sum and Count to RunningValue, plus NoAggregate.
 */
namespace TorriRa.BusinessLayer.Report
{
    public enum ExpressionAggregateType { Sum, Avg, Max, Min, Count, CountDistinct, CountRows, StDev, StDevp, Var, VarP, First, Last, Previous, RunningValue, RowNumber, Aggregate, NoAggregate}
}
