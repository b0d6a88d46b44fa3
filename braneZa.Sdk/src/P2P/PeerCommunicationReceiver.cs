using System.ServiceModel;

namespace TorriRa.P2P
{
    /// <summary>
    /// Receives what other peers send, both through the mesh (as the callback of the broadcast
    /// channel) and through direct connections (as the service of the direct connection host), and
    /// hands each message to the peer.
    /// </summary>
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single, ConcurrencyMode = ConcurrencyMode.Multiple)]
    internal sealed class PeerCommunicationReceiver : IPeerMulticast, IPeerUnicast
    {
        private readonly Peer _peer;

        internal PeerCommunicationReceiver(Peer peer)
        {
            _peer = peer;
        }

        #region IPeerMulticast
        public void Join(LogonInfo contactInfo)
        {
            _peer.RaiseEvent_OnPeerJoins(contactInfo);
        }

        public void BroadcastQuery(QueryMessage query)
        {
            _peer.RaiseEvent_OnReceiveQuery(query, true);
        }

        public void Leave(PeerMessage msg)
        {
            _peer.RaiseEvent_OnPeerLeaves(msg);
        }

        public void UpdateContactInfo(ContactInfo contactInfo)
        {
            _peer.RaiseEvent_OnPeerUpdateContactInfo(contactInfo);
        }
        #endregion

        #region IPeerUnicast
        public void SendText(TextMessage msg)
        {
            _peer.RaiseEvent_OnReceiveTextFromPeer(msg);
        }

        public void ReplyToJoin(LogonInfo contactInfo)
        {
            _peer.RaiseEvent_OnReceiveJoinReply(contactInfo);
        }

        public void SendBinaryPacket(BinaryMessagePacket obj)
        {
            _peer.RaiseEvent_OnReceiveBinaryPacket(obj);
        }

        public void SendQuery(QueryMessage query)
        {
            _peer.RaiseEvent_OnReceiveQuery(query, false);
        }
        #endregion
    }
}
