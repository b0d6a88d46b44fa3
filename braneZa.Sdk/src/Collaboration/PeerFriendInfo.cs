using System;
using System.ServiceModel;
using TorriRa.P2P;

namespace TorriRa.Collaboration
{
    /// <summary>
    /// A friend in a peer group: the friend's contact information, saved with the group, and
    /// whether the friend is online now.
    /// </summary>
    [Serializable]
    public class PeerFriendInfo
    {
        private readonly ContactInfo _contactInfo;

        private PeerFriendInfo(ContactInfo contactInfo)
        {
            _contactInfo = contactInfo;
        }

        /// <summary>
        /// A new friend entry for the contact.
        /// </summary>
        public static PeerFriendInfo GetInstance(ContactInfo contactInfo)
        {
            if (contactInfo == null)
            {
                throw new ArgumentNullException("contactInfo");
            }
            return new PeerFriendInfo(contactInfo);
        }

        public ContactInfo ContactInfo
        {
            get { return _contactInfo; }
        }

        /// <summary>
        /// The name the friend goes by.
        /// </summary>
        public string CommonName
        {
            get { return _contactInfo.FriendlyName; }
        }

        /// <summary>
        /// True while the local peer is open and the friend is among its online peers.
        /// </summary>
        public bool Online
        {
            get
            {
                Peer peer = Peer.GetInstance();
                return peer.State == CommunicationState.Opened
                    && peer.OnlinePeers != null
                    && peer.OnlinePeers[_contactInfo.MessageOwner] != null;
            }
        }

        public override string ToString()
        {
            return CommonName;
        }
    }
}
