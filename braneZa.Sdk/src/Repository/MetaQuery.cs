using System.Xml;
using TorriRa.BusinessLayer.Repository;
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

    /// <summary>
    /// Query whose results are the FOR XML output of the repository, read as XML.
    /// </summary>
    internal class MetaQuery : Query, IMetaQuery
    {
        public MetaQuery(Peer peer, string queryString)
            : base(peer, queryString, QueryResultType.Meta)
        {
        }

        public XmlReader Execute()
        {
            return ExecuteSync().MetaResults;
        }
    }
}
