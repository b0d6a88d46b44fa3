/*
 * Two-valued data element output choice, Output or NoOutput, with no Auto.
 */
namespace TorriRa.BusinessLayer.Report
{
    public enum DataElementOutputNormal
    {
        Output, NoOutput
    }
}
