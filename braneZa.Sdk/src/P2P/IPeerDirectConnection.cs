using System.ServiceModel;

namespace TorriRa.P2P
{
    /// <summary>
    /// Client channel of a direct connection to one peer.
    /// </summary>
    public interface IPeerDirectConnection : IPeerUnicast, IClientChannel
    {
    }
}
