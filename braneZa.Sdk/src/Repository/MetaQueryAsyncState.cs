using System;
using System.Data.SqlClient;
using System.Xml;
using TorriRa.BusinessLayer.Repository;

namespace TorriRa.Repository
{
    /// <summary>
    /// Asynchronous meta query: the callback gets the XmlReader over the FOR XML results and owns
    /// it, so the connection stays open until the reader is closed.
    /// </summary>
    internal class MetaQueryAsyncState : QueryAsyncState
    {
        private readonly MetaQueryCallback _callback;

        internal MetaQueryAsyncState(SqlCommand command, MetaQueryCallback callback, object userState, QueryType queryType)
            : base(command, userState, queryType)
        {
            _callback = callback;
        }

        protected override void BeginExecute(AsyncCallback callback)
        {
            Command.BeginExecuteXmlReader(callback, this);
        }

        protected override void EndExecute(IAsyncResult ar)
        {
            XmlReader results = Command.EndExecuteXmlReader(ar);
            Complete(results);
        }

        protected override void Complete(object results)
        {
            _callback(this, results as XmlReader);
        }
    }
}
