/*
 * A Query fixed to RepositoryObject results whose Execute runs it synchronously and returns the
 * objects from the resulting event args.
 */
using TorriRa.BusinessLayer.Repository;
using TorriRa.P2P;

namespace TorriRa.Repository
{
    /// <summary>
    /// Query whose results are repository objects.
    /// </summary>
    internal class RepositoryObjectQuery : Query, IRepositoryObjectQuery
    {
        public RepositoryObjectQuery(Peer peer, string queryString)
            : base(peer, queryString, QueryResultType.RepositoryObject)
        {
        }

        public IRepositoryObjectCollection Execute()
        {
            return ExecuteSync().Objs;
        }
    }
}
