/*
 * Two plot type choices, Auto as zero or Line.
 */
namespace TorriRa.BusinessLayer.Report
{
    public enum PlotType { Auto, Line }
}
