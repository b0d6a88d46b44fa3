/*
 * RDL element with a settable Name and a separate settable DisplayName.
 */
namespace TorriRa.BusinessLayer.Report
{
    public interface IIdentifiable : IRdlBase
    {
        string Name { get; set; }
        string DisplayName { get; set; }
    }
}
