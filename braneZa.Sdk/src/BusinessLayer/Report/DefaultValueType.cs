/*
 * Default value source: DataSetReference or a set of Values.
 */
namespace TorriRa.BusinessLayer.Report
{
    public enum DefaultValueType  { DataSetReference, Values };
}
