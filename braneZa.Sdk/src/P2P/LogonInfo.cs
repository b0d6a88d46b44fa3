using System;
using System.Runtime.Serialization;
using TorriRa.Common.Licensing;

namespace TorriRa.P2P
{
    /// <summary>
    /// What a peer announces when it joins the mesh or answers a join: its contact information and
    /// its licence key (Base64). A peer that refuses a join answers with a LogonInfo that has no
    /// contact information.
    /// </summary>
    [DataContract(Namespace = "http://TorriRa.P2P")]
    public class LogonInfo : PeerMessage
    {
        [DataMember(Name = "ContactInfo", IsRequired = false)]
        private ContactInfo _contactInfo;
        [DataMember(Name = "LicenseKey", IsRequired = false)]
        private string _licenseKey;

        protected LogonInfo() : base() { }

        internal LogonInfo(Peer peer)
            : this(peer, true)
        {
        }

        /// <summary>
        /// Without contact information the logon info only serves to refuse a join.
        /// </summary>
        internal LogonInfo(Peer peer, bool withContactInfo)
            : base(peer)
        {
            if (withContactInfo)
            {
                _contactInfo = new ContactInfo(peer);
            }
        }

        public ContactInfo ContactInfo
        {
            get { return _contactInfo; }
        }

        public string LicenseKey
        {
            get { return _licenseKey; }
        }

        /// <summary>
        /// Loads the stored licence key and decodes it. Returns false, with a null licence, when
        /// there is no key or it does not decode.
        /// </summary>
        internal bool TryGetLicenseKey(out License license)
        {
            license = null;
            try
            {
                byte[] key = Peer.GetLicenseKey();
                license = License.Decode(key);
                SetLicenseKey(key);
                return true;
            }
            catch (Exception e)
            {
                Peer.LOGGER.Warn("No valid license key is available", e);
                return false;
            }
        }

        internal void SetLicenseKey(byte[] licenseKey)
        {
            _licenseKey = licenseKey == null ? null : Convert.ToBase64String(licenseKey);
        }
    }
}
