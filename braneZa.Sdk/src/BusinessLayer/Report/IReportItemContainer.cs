namespace TorriRa.BusinessLayer.Report
{
    /// <summary>
    /// Element that report items can be placed into, such as the body, a rectangle or a cell.
    /// </summary>
    public interface IReportItemContainer : IReportLink
    {
    }
}
