using System;
using System.Collections.Generic;
using TorriRa.Common.Licensing;

namespace TorriRa.P2P
{
    /// <summary>
    /// The peers currently online in the mesh, by identifier. A peer is let in only while its
    /// licence has a free seat; the local peer takes a seat of its own licence.
    /// </summary>
    public sealed class OnlinePeers
    {
        private readonly Peer _owner;
        private readonly Dictionary<Guid, OnlinePeer> _peers = new Dictionary<Guid, OnlinePeer>();
        private readonly Dictionary<Guid, ActiveLicense> _licenses = new Dictionary<Guid, ActiveLicense>();
        private readonly Dictionary<Guid, Guid> _peerLicenses = new Dictionary<Guid, Guid>();
        private License _localLicense;

        internal OnlinePeers(Peer owner)
        {
            _owner = owner;
        }

        /// <summary>
        /// The online peer with this identifier, or null.
        /// </summary>
        public OnlinePeer this[Guid peerId]
        {
            get
            {
                lock (_peers)
                {
                    OnlinePeer onlinePeer;
                    _peers.TryGetValue(peerId, out onlinePeer);
                    return onlinePeer;
                }
            }
        }

        /// <summary>
        /// A copy of the contact information of the online peers.
        /// </summary>
        public ContactInfo[] ContactInfoList
        {
            get
            {
                lock (_peers)
                {
                    List<ContactInfo> contacts = new List<ContactInfo>(_peers.Count);
                    foreach (OnlinePeer onlinePeer in _peers.Values)
                    {
                        contacts.Add(onlinePeer.GetContactInfo());
                    }
                    return contacts.ToArray();
                }
            }
        }

        /// <summary>
        /// Adds the peer that sent the logon info. A peer already online gets its contact
        /// information updated. Returns false when its licence does not decode or has no free seat.
        /// </summary>
        internal bool TryAddPeerContact(LogonInfo logonInfo, out OnlinePeer onlinePeer)
        {
            lock (_peers)
            {
                if (_peers.TryGetValue(logonInfo.MessageOwner, out onlinePeer))
                {
                    onlinePeer.UpdateContactInfo(logonInfo.ContactInfo);
                    return true;
                }

                License license;
                try
                {
                    license = License.Decode(Convert.FromBase64String(logonInfo.LicenseKey ?? string.Empty));
                }
                catch (Exception e)
                {
                    Peer.LOGGER.Warn("Peer " + logonInfo.MessageOwner + " sent a license that does not decode", e);
                    return false;
                }

                if (!GetActiveLicense(license).IncrementUsage())
                {
                    return false;
                }

                onlinePeer = new OnlinePeer(_owner, logonInfo, null);
                _peers.Add(logonInfo.MessageOwner, onlinePeer);
                _peerLicenses.Add(logonInfo.MessageOwner, license.UniqueID);
                return true;
            }
        }

        internal void UpdatePeerContact(ContactInfo contactInfo)
        {
            OnlinePeer onlinePeer = this[contactInfo.MessageOwner];
            if (onlinePeer != null)
            {
                onlinePeer.UpdateContactInfo(contactInfo);
            }
        }

        /// <summary>
        /// Closes the connection to the peer and frees its licence seat.
        /// </summary>
        internal void CloseAndRemoveConnection(Guid peerId)
        {
            OnlinePeer onlinePeer;
            lock (_peers)
            {
                if (!_peers.TryGetValue(peerId, out onlinePeer))
                {
                    return;
                }
                _peers.Remove(peerId);
                ReleaseSeat(peerId);
            }
            onlinePeer.Connection.Close();
        }

        /// <summary>
        /// Closes every connection and frees every seat, the local peer's included.
        /// </summary>
        internal void Clear()
        {
            List<OnlinePeer> closing;
            lock (_peers)
            {
                closing = new List<OnlinePeer>(_peers.Values);
                _peers.Clear();
                _peerLicenses.Clear();
                _licenses.Clear();
                _localLicense = null;
            }
            foreach (OnlinePeer onlinePeer in closing)
            {
                onlinePeer.Connection.Close();
            }
        }

        /// <summary>
        /// Makes the local peer hold a seat of its current licence.
        /// </summary>
        internal void UpdateLocalPeerLicense()
        {
            lock (_peers)
            {
                License license = _owner.License;
                if (license == null || (_localLicense != null && _localLicense.UniqueID == license.UniqueID))
                {
                    return;
                }
                if (_localLicense != null)
                {
                    GetActiveLicense(_localLicense).DecrementUsage();
                }
                _localLicense = GetActiveLicense(license).IncrementUsage() ? license : null;
            }
        }

        /// <summary>
        /// Gives back the seat of the licence the local peer held and takes one of its new licence.
        /// </summary>
        internal void UpdateLocalPeerLicense(License oldLicense)
        {
            lock (_peers)
            {
                if (oldLicense != null && _localLicense != null && _localLicense.UniqueID == oldLicense.UniqueID)
                {
                    GetActiveLicense(_localLicense).DecrementUsage();
                    _localLicense = null;
                }
                UpdateLocalPeerLicense();
            }
        }

        private ActiveLicense GetActiveLicense(License license)
        {
            ActiveLicense active;
            if (!_licenses.TryGetValue(license.UniqueID, out active))
            {
                active = new ActiveLicense(license);
                _licenses.Add(license.UniqueID, active);
            }
            return active;
        }

        private void ReleaseSeat(Guid peerId)
        {
            Guid licenseId;
            if (_peerLicenses.TryGetValue(peerId, out licenseId))
            {
                _peerLicenses.Remove(peerId);
                ActiveLicense active;
                if (_licenses.TryGetValue(licenseId, out active))
                {
                    active.DecrementUsage();
                }
            }
        }
    }
}
