/*
 * Report element categories, from Report itself through EmbeddedImage, the data elements,
 * ReportItem and Grouping.
 */
namespace TorriRa.BusinessLayer.Report
{
    public enum ReportElementType
    {
        Report,
        EmbeddedImage,
        DataSource,
        DataSet,
        Field,
        ReportParameter,
        ReportItem,
        Grouping
    };
}
