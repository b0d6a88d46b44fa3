/*
 * Expression kinds: plain Text, Field, SummaryField, Global, Parameter or Calculation.
 */
namespace TorriRa.BusinessLayer.Report
{
    public enum ExpressionSubType
    {
        Text, Field, SummaryField, Global, Parameter, Calculation
    }
}
