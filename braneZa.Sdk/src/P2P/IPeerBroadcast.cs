using System.ServiceModel;

namespace TorriRa.P2P
{
    /// <summary>
    /// Client channel of the peer mesh.
    /// </summary>
    public interface IPeerBroadcast : IPeerMulticast, IClientChannel
    {
    }
}
