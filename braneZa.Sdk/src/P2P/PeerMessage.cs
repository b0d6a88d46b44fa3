/*
 * Base for messages between peers. Each message is stamped with the sending peer's Identifier,
 * which is serialized as PeerIdentifier and read back through MessageOwner.
 */
using System;
using System.Runtime.Serialization;

using TorriRa.Logging;
using TorriRa.BusinessLayer;

namespace TorriRa.P2P
{
    [DataContract(Namespace = "http://TorriRa.P2P")]
    public class PeerMessage
    {
        [DataMember(Name = "PeerIdentifier")]
        protected readonly Guid owner;
        /// <summary>
        /// Leaves owner at Guid.Empty. Derived deserialization constructors chain to this one.
        /// </summary>
        protected PeerMessage()
        {
        }
        public PeerMessage(Peer peer)
        {
            if (peer == null)
            {
                throw new ArgumentNullException("peer");
            }
            owner = peer.Identifier;
        }

        public Guid MessageOwner
        {
            get
            {
                return owner;
            }
        }
    }
}
