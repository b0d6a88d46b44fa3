/*
 * Keeps one peer admitted to the mesh: the contact information and licence key taken from its
 * logon info, plus a direct connection created for that contact when the object is built.
 */
using System;

namespace TorriRa.P2P
{
    /// <summary>
    /// A peer that has joined the mesh, with the direct connection used to reach it.
    /// </summary>
    public sealed class OnlinePeer
    {
        private ContactInfo _contactInfo;
        private readonly string _licenseKey;
        private readonly PeerDirectConnection _connection;

        internal OnlinePeer(Peer owner, LogonInfo logonInfo, EventHandler faultedHandler)
        {
            _contactInfo = logonInfo.ContactInfo;
            _licenseKey = logonInfo.LicenseKey;
            _connection = new PeerDirectConnection(owner, _contactInfo, faultedHandler);
        }

        internal PeerDirectConnection Connection
        {
            get { return _connection; }
        }

        internal string LicenseKey
        {
            get { return _licenseKey; }
        }

        public ContactInfo GetContactInfo()
        {
            return _contactInfo;
        }

        /// <summary>
        /// Only the stored contact changes; _connection is neither rebuilt nor handed the new
        /// contact.
        /// </summary>
        internal void UpdateContactInfo(ContactInfo contactInfo)
        {
            _contactInfo = contactInfo;
        }
    }
}
