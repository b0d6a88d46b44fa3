namespace TorriRa.BusinessLayer.Report
{
}
