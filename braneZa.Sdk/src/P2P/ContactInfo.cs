/*
 * Describes how to reach and identify a peer: display name, host, direct-connection port and path,
 * security identifier, optional user principal name, and latest patch version. The Peer-based
 * constructor fills these from the local peer and looks up the name and UPN in the directory by
 * SID. If no name is found, it falls back to the identity name. GetEndpointAddress rebuilds a WCF
 * address from these fields. UpdateVersion reads the patch version in a temporary AppDomain and
 * can watch the version assembly file, so that a changed version is rebroadcast.
 */
using System;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.Runtime.Serialization;
using System.DirectoryServices;
using System.IO;

using TorriRa.Common;
using TorriRa.Logging;
using TorriRa.BusinessLayer;

namespace TorriRa.P2P
{
    /// <summary>
    /// Message class used when establishing connection with another Peer.
    /// Contains information to connect and authenticate peers.  This object 
    /// is passed during Initiate when establishing a peer connection.
    /// </summary>
    [DataContract(Namespace = "http://TorriRa.P2P")]
    public class ContactInfo : PeerMessage
    {
        private static readonly ILogger LOGGER = SDK.GetLogger("Communications.ContactInfo");

        /// <summary>
        /// Members marked IsRequired must be present when a message is deserialized, or the
        /// serializer rejects it.
        /// </summary>
        [DataMember(Name = "FriendlyName", IsRequired = true)]
        protected string m_friendlyName;
        [DataMember(Name = "HostName", IsRequired = true)]
        protected string m_hostName;
        [DataMember(Name = "DirectConnectionPort", IsRequired = true)]
        protected short m_nDirectConnectionPort;
        [DataMember(Name = "DirectConnectionPath", IsRequired = true)]
        protected string m_directConnectionUriPath;
        [DataMember(Name = "SecurityIdentifier", IsRequired = true)]
        protected string m_securityIdentifier;
        /// <summary>
        /// Optional on the wire. It stays null when no UPN is found, and GetEndpointAddress then
        /// adds no endpoint identity.
        /// </summary>
        [DataMember(Name = "UserPrincipalName", IsRequired = false)]
        protected string m_upn;
        [DataMember(Name = "Version", IsRequired = true)]
        private System.Version version;

        protected ContactInfo() : base() { }

        internal ContactInfo(Peer peer)
            : base(peer)
        {
            m_friendlyName = peer.Name;
            m_hostName = peer.HostName;
            m_directConnectionUriPath = peer.PeerDirectConnection.PathAndQuery;
            // Ports above 32767 are stored wrapped into the signed field and read back unsigned.
            m_nDirectConnectionPort = unchecked((short)peer.PeerDirectConnection.Port);
            m_securityIdentifier = peer.UserIdentity.Owner.ToString();

            // Passing true makes this instance start watching the version assembly file.
            UpdateVersion(true);
            try
            {
                // Binds to the directory object by SID. Any failure in the lookup is logged at
                // Info level, and construction continues without the cn or UPN.
                using (DirectoryEntry entry = new DirectoryEntry(String.Format("LDAP://<SID={0}>", m_securityIdentifier)))
                {
                    // A non-empty peer.Name takes priority. The directory cn is used only when
                    // that name is null or empty.
                    if (String.IsNullOrEmpty(m_friendlyName))
                    {
                        PropertyValueCollection prop = entry.Properties["cn"];
                        if (prop != null)
                        {
                            m_friendlyName = Convert.ToString(prop.Value);
                        }
                    }

                    PropertyValueCollection upnProp = entry.Properties["userPrincipalName"];
                    if (upnProp != null)
                    {
                        m_upn = Convert.ToString(upnProp.Value);
                    }
                }
            }
            catch (Exception ex)
            {
                Peer.LOGGER.Info("Failed to determine user's CN or UPN", ex);
            }
            // If neither the peer nor the directory supplied a name, the identity name is used.
            if (String.IsNullOrEmpty(m_friendlyName))
            {
                m_friendlyName = peer.UserIdentity.Name.ToString();
            }
            // Truncates to Sdk.Constants.MaxFriendlyNameLength. ApplyLengthRestriction reads
            // value.Length, so the name must not be null at this point.
            ApplyLengthRestriction(ref m_friendlyName);
        }
        /// <summary>
        /// The friendly name that peers will see in the UI
        /// </summary>
        public string FriendlyName
        {
            get
            {
                return m_friendlyName;
            }
            // The setter truncates too, so both ways of setting the name keep the same limit.
            internal set
            {
                ApplyLengthRestriction(ref value);
                this.m_friendlyName = value;
            }
        }

        public string SecurityIdentifier
        {
            get
            {
                return m_securityIdentifier;
            }
        }


        internal string HostName
        {
            get
            {
                return this.m_hostName;
            }
            set
            {
                this.m_hostName = value;
            }
        }
        internal string DirectConnectionPath
        {
            get
            {
                return this.m_directConnectionUriPath;
            }
        }
        internal short DirectConnectionPort
        {
            get
            {
                return m_nDirectConnectionPort;
            }
        }
        internal string UserPrincipalName
        {
            get
            {
                return m_upn;
            }
        }
        public System.Version PatchVersion
        {
            get
            {
                return version;
            }
        }

        internal EndpointAddress GetEndpointAddress()
        {
            // The scheme comes from the local peer's binding, not from this contact. The (ushort)
            // cast reverses the wrap applied in the constructor: a stored -1 comes back as port
            // 65535.
            UriBuilder builder = new UriBuilder(Peer.GetInstance().PeerDirectConnectionBinding.Scheme,
                this.HostName,
                (int)(ushort)this.DirectConnectionPort,
                this.DirectConnectionPath);

            // When a UPN is known, it is attached as the expected identity of the remote endpoint.
            if (m_upn == null)
            {
                return new EndpointAddress(builder.Uri);
            }
            else
            {
                return new EndpointAddress(builder.Uri, EndpointIdentity.CreateUpnIdentity(m_upn));
            }
            }

        public override string ToString()
        {
            return FriendlyName;
        }
        internal void UpdateVersion(bool signUpForFileChangeEvent)
        {
            // Load these types in an App domain so we can unload them
            AppDomain domain = AppDomain.CreateDomain("LANVANIA VersionInfo Domain", null, AppDomain.CurrentDomain.SetupInformation);
            try
            {
                // The proxy is created inside the temporary domain from the assembly's file path,
                // and its calls cross the domain boundary.
                VersionInformation proxy = (VersionInformation)domain.CreateInstanceFromAndUnwrap(
                    typeof(VersionInformation).Assembly.Location,
                    typeof(VersionInformation).FullName);

                version = proxy.GetLatestPatchVersion();

                // The constructor passes true and fsNotify_Changed passes false. A reload
                // triggered by the watcher therefore does not create another watcher.
                if (signUpForFileChangeEvent == true)
                {
                    string vPath = proxy.GetVersionAssemblyPath();
                    FileSystemWatcher fsNotify = new FileSystemWatcher(Path.GetDirectoryName(vPath), Path.GetFileName(vPath));
                    fsNotify.Changed += new FileSystemEventHandler(fsNotify_Changed);
                    fsNotify.Created += new FileSystemEventHandler(fsNotify_Changed);
                    fsNotify.IncludeSubdirectories = false;
                    fsNotify.NotifyFilter = NotifyFilters.LastWrite | NotifyFilters.CreationTime;
                    fsNotify.EnableRaisingEvents = true;
                }
            }
            finally
            {
                // Runs in finally, so the temporary domain is unloaded even when reading the
                // version throws.
                AppDomain.Unload(domain);
            }
        }
        /// <summary>
        /// Reloads the version when the watched file is created or changed. It rebroadcasts this
        /// contact only if the version differs from before. A broadcast failure is logged, not
        /// thrown, because this runs on a watcher event thread.
        /// </summary>
        void fsNotify_Changed(object sender, FileSystemEventArgs e)
        {
            switch (e.ChangeType)
            {
                case WatcherChangeTypes.Created:
                case WatcherChangeTypes.Changed:
                    System.Version previousVersion = version;
                    UpdateVersion(false);
                    // When the previous version was null, this check is skipped and the contact is
                    // broadcast.
                    if (previousVersion != null && previousVersion.Equals(version))
                    {
                        return;
                    }
                    // If the peer has no PeerBroadcast, the new version is stored but not sent.
                    PeerBroadcast broadcast = Peer.GetInstance().PeerBroadcast;
                    if (broadcast != null)
                    {
                        try
                        {
                            broadcast.UpdateContactInfo(this);
                        }
                        catch (Exception ex)
                        {
                            LOGGER.Error("Failed to broadcast version update", ex);
                        }
                    }
                    break;
            }


        }
        /// <summary>
        /// A name longer than the limit keeps only its first characters up to the limit; shorter
        /// names are left unchanged. With a limit of 5, "abcdefgh" becomes "abcde".
        /// </summary>
        private static void ApplyLengthRestriction(ref string value)
        {
            if (value.Length > Sdk.Constants.MaxFriendlyNameLength)
            {
                value = value.Substring(0, Sdk.Constants.MaxFriendlyNameLength);
            }
        }
    }
}
