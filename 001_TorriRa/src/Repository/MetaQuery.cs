using System.Xml;
using TorriRa.BusinessLayer.Repository;
using TorriRa.Dataview;
using TorriRa.Logging;
using TorriRa.P2P;
using TorriRa.RDLReportEngine.DataAccess;


namespace TorriRa.Repository
{
    /// <summary>
    /// Called when an asynchronous meta query completes. The XmlReader is handed over as-is, so the
    /// receiver reads it and disposes of it.
    /// </summary>
    internal delegate void MetaQueryCallback(MetaQueryAsyncState userState, XmlReader results);
}
