using System.ServiceModel;
using System.ServiceModel.PeerResolvers;

namespace TorriRa.P2P
{
    /// <summary>
    /// Client channel of the custom peer resolver service.
    /// </summary>
    public interface IPeerResolverChannel : IPeerResolverContract, IClientChannel
    {
    }
}
