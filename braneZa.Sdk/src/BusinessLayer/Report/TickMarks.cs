/*
 * Tick mark styles: None as zero, Inside, Outside or Cross.
 */
namespace TorriRa.BusinessLayer.Report
{
    public enum TickMarks { None, Inside, Outside, Cross }
}
