/*
 * Builds a file-type query for a peer and returns the executed result's stream.
 */
using TorriRa.P2P;
using System.IO;

namespace TorriRa.Repository
{
    internal class FileQuery : Query, IQuery
    {
        public FileQuery(Peer peer, string queryString)
            : base(peer, queryString, QueryResultType.File)
        {
        }

        public Stream Execute()
        {
            // Only the stream is handed back; other parts of the result are discarded.
            return ExecuteSync().FileStream;
        }
    }
}
