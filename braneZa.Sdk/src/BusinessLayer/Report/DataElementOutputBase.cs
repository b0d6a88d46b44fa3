/*
 * Data element output choice with an Auto default and a ContentsOnly option.
 */
namespace TorriRa.BusinessLayer.Report
{
    public enum DataElementOutputBase
    {
        Auto, Output, NoOutput, ContentsOnly
    }
}
