/*
 * Sends mesh-wide announcements through a broadcast proxy supplied by the owning peer, logging
 * each one before sending. Join lets any send failure reach its caller. Contact-info updates,
 * leaves and query broadcasts instead catch endpoint, timeout and communication failures, log them
 * and return normally, so their callers never see a failed broadcast. The instance holds no state
 * beyond the owner and the proxy.
 */
using System;
using System.ServiceModel;
using TorriRa.Sdk;

namespace TorriRa.P2P
{
    /// <summary>
    /// Object that handles the broadcasting of messages within the PNRP mesh.
    /// </summary>
    internal sealed class PeerBroadcast 
    {
        private readonly Peer m_peer;
        private readonly IPeerBroadcast _broadcastProxy;

        /// <summary>
        /// A private parameterless constructor keeps instances from being built without an owner
        /// and a proxy.
        /// </summary>
        PeerBroadcast() {}

        internal PeerBroadcast(Peer owner, IPeerBroadcast iface)
        {
            // Both arguments are checked before any field is set, so a constructed instance never
            // holds a null proxy or owner.
            if (iface == null)
                throw new ArgumentNullException("iface");

            if (owner == null)
                throw new ArgumentNullException("owner");

            m_peer = owner;

            _broadcastProxy = iface;
        }

        internal IClientChannel Channel
        {
            get
            {
                // The as-cast yields null, rather than throwing, when the proxy does not implement
                // IClientChannel.
                return this._broadcastProxy as IClientChannel;
            }
        }

        /// <summary>
        /// Broadcasts a peer join.
        /// </summary>
        /// <param name="logonInfo">Logon information.</param>
        internal void Join(LogonInfo logonInfo)
        {
            Peer.LOGGER.InfoFormat("Broadcasting Join as {0}", logonInfo.MessageOwner);

            // There is no catch here, so endpoint, timeout and communication failures propagate to
            // the caller of Join.
            _broadcastProxy.Join(logonInfo);
        }

        /// <summary>
        /// Broadcasts a contact info update.
        /// </summary>
        /// <param name="contactInfo">New contact information.</param>
        internal void UpdateContactInfo(ContactInfo contactInfo)
        {
            Peer.LOGGER.InfoFormat("Broadcasting Contact Info update as {0}", contactInfo.MessageOwner);
            // EndpointNotFoundException derives from System.ServiceModel.CommunicationException,
            // so it has to be caught before that base type; TimeoutException is outside that
            // hierarchy and needs its own catch.
            try
            {
                _broadcastProxy.UpdateContactInfo(contactInfo);
            }
            catch (EndpointNotFoundException ex) { Peer.LOGGER.Error("Failed to send contact info", ex); }
            catch (System.TimeoutException ex1) { Peer.LOGGER.Error("Failed to send contact info", ex1); }
            catch (CommunicationException ex2) { Peer.LOGGER.Error("Failed to send contact info", ex2); }
        }

        /// <summary>
        /// Broadcasts a peer leave.
        /// </summary>
        internal void Leave()
        {
            Peer.LOGGER.InfoFormat("Broadcasting Leave");
            try
            {
                // The leave notice is a bare message stamped with this peer, and it is the only
                // use of the stored owner.
                _broadcastProxy.Leave(new PeerMessage(m_peer));
            }
            catch (EndpointNotFoundException ex) { Peer.LOGGER.Error("Failed to broadcast leave", ex); }
            catch (System.TimeoutException ex1) { Peer.LOGGER.Error("Failed to broadcast leave", ex1); }
            catch (CommunicationException ex2) { Peer.LOGGER.Error("Failed to broadcast leave", ex2); }
        }

        public void BroadcastQuery(QueryMessage queryMessage)
        {
            Peer.LOGGER.InfoFormat("Broadcasting Query {0}", queryMessage.QueryIdentifier);
            try
            {
                _broadcastProxy.BroadcastQuery(queryMessage);
            }
            catch (EndpointNotFoundException ex) { Peer.LOGGER.Error("Failed to broadcast query", ex); }
            catch (System.TimeoutException ex1) { Peer.LOGGER.Error("Failed to broadcast query", ex1); }
            catch (CommunicationException ex2) { Peer.LOGGER.Error("Failed to broadcast query", ex2); }
        }
    }
}
