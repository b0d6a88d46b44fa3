/*
 * Keeps one process-wide peer that joins a WCF peer-channel mesh for broadcasts and also hosts a
 * net.tcp service for one-to-one calls with other peers. Open starts the direct-connection host
 * first, then the mesh channel, and then broadcasts a Join that carries this peer's logon info.
 * Close and Fault tear both down and empty the online-peer list. The RaiseEvent_ methods handle
 * incoming joins, replies, updates, text, queries and result packets, and each does nothing unless
 * the state is Opened and the message came from another peer. Outgoing queries must be added with
 * AddPendingQuery before SendQuery, and a reader-writer lock keeps Open, Close and contact-info
 * resends from overlapping.
 */
#region Usings

using System;
using System.Collections.Generic;
using System.Configuration;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.NetworkInformation;
using System.Security.Cryptography;
using System.Security.Principal;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Description;
using System.ServiceModel.Dispatcher;
using System.ServiceModel.PeerResolvers;
using System.Threading;

using TorriRa.Collaboration;
using TorriRa.Common;
using TorriRa.Common.Licensing;
using TorriRa.Communications;
using TorriRa.Logging;
using TorriRa.Repository;
using TorriRa.Sdk.Properties;

using CommunicationException = TorriRa.Communications.CommunicationException;
using Properties = TorriRa.Sdk.Properties;

#endregion

namespace TorriRa.P2P {
    /// <summary>
    /// This class exists as a singleton and represents the Peer participating 
    /// in the p2p mesh.  It will be instantiated on start of the SDK/SDP via the 
    /// BusinessLayer assembly and that layer will be responsible for closing the
    /// communications when the SDK/SDP are terminated.
    /// </summary>
    public sealed class Peer : ICommunicationObject {
        /// <summary>
        /// Sentinel meaning no port has been picked yet; CommunicationPort replaces it with a
        /// random port from the configured range on first read.
        /// </summary>
        private const short UninitializedPortValue = short.MaxValue;
        private const int MaxReceivedMessageSize = 0x40000; //256 kb

        /// <summary>
        /// Also used as the reader quota's array length on the direct binding, so one byte array in
        /// a direct message can't exceed this size.
        /// </summary>
        internal const int MaxMessagePacketPayloadSize = 20 * 1024; // 20kb
        private const string PeerChannelUriScheme = "net.p2p";
        private const string DirectConnectionUriScheme = "net.tcp";
        private const string DirectConnectionHost = "localhost";

        private const string LoggerName = "Communications";

        internal static readonly ILogger LOGGER = BusinessLayer.SDK.GetLogger(LoggerName);

        /// <summary>
        /// Outgoing queries keyed by query identifier: AddPendingQuery fills it, SendQuery arms
        /// entries, and incoming result packets are routed to the entry with the matching request
        /// id.
        /// </summary>
        private readonly PendingQueries _PendingQueries = new PendingQueries();
        /// <summary>
        /// Open and Close take the writer side and ResendContactInfo the reader side, so a contact
        /// update is never broadcast while the channel is being built or torn down.
        /// </summary>
        private readonly ReaderWriterLock _CommunicationLock = new ReaderWriterLock();
        /// <summary>
        /// int.MaxValue milliseconds is about 24.8 days, so acquiring the lock in practice waits as
        /// long as needed instead of timing out.
        /// </summary>
        private readonly TimeSpan _CommunicationLockAcquireTimeout = TimeSpan.FromMilliseconds(int.MaxValue);

        internal static readonly TimeSpan CommunicationCloseDefaultTimeout = TimeSpan.FromSeconds(15);
        internal static readonly TimeSpan CommunicationRemoteCloseTimeout = TimeSpan.FromMilliseconds(3.5 * 1000);

        private string _HostName;
        /// <summary>
        /// Starts as the enum default, Created; written only through SetState under
        /// _CommunicationStateLock, and State reads it under the same lock.
        /// </summary>
        private volatile CommunicationState _CommunicationState;

        private NetPeerTcpBinding _PeerChannelBinding;
        private NetTcpBinding _DirectConnectionBinding;
        private InstanceContext _InstanceContext;
        private PeerBroadcast _PeerBroadcast;
        private ServiceHost m_peerDirectConnectionHost;
        private OnlinePeers _OnlinePeers;
        private LogonInfo _LogonInfo;
        private LogonInfo _LogonInfoForRejections;
        private License _License;
        /// <summary>
        /// Reason from the last raised state change whose args were CloseEventArgs; any other state
        /// change clears it to null, see RaiseEvent.
        /// </summary>
        private CloseReason? _LatestClosureReason = null;
        private readonly object _LatestClosureReasonLock = new object();
        private readonly object _CommunicationStateLock = new object();
        private PeerCommunicationReceiver _PeerCommunicationReceiver;
        private IOnlineStatus _meshIsOnlineStatus = null;
        /// <summary>
        /// Signalled by HandlePeerGoesOnline; OpenPeerChannel waits on it when the mesh is not yet
        /// online. Auto-reset, so one successful wait consumes one signal.
        /// </summary>
        private readonly EventWaitHandle _WaitForPeerOnline = new AutoResetEvent(false);
        private readonly object _joinWasSentLock = new object();
        /// <summary>
        /// True once a Join has gone out while the mesh was online; guarded by _joinWasSentLock so
        /// the opener and the Online handler don't both send one after the mesh is online.
        /// </summary>
        private bool _joinWasSent = false;
        private short _CommunicationPort = UninitializedPortValue;

        /// <summary>
        /// One query handler per content type, filled by RegisterQueryServiceCallback and read by
        /// RaiseEvent_OnReceiveQuery, both under a lock on the dictionary.
        /// </summary>
        private readonly Dictionary<ContentType, QueryReceivedHandler> _TransferTypeReceivedHandlerMap = new Dictionary<ContentType, QueryReceivedHandler>();

        /// <summary>
        /// Runs once through Nested. The static constructor has already set the identifier and user
        /// identity that the logging below reads. ReloadIpAddress runs while the state is still
        /// Created, so it only records the host name and skips its close, reopen and fault
        /// branches.
        /// </summary>
        private Peer() {
            _LogonInfo = new LogonInfo(this);
            // If this leaves _License null, Open refuses to start and SetLicenseKey treats any new
            // key as a mesh change.
            _LogonInfo.TryGetLicenseKey(out _License);

            // log-on information used when the peer is rejecting incoming connections
            _LogonInfoForRejections = new LogonInfo(this, false);

            // Subscribed before the first address lookup, so an address change during construction
            // still causes a reload.
            NetworkChange.NetworkAddressChanged += NetworkChange_NetworkAddressChanged;
            ReloadIpAddress();

            Name = _LogonInfo.ContactInfo.FriendlyName;

            _PeerCommunicationReceiver = new PeerCommunicationReceiver(this);

            if (LOGGER.IsInfoEnabled) {
                LOGGER.Info("Identifier: " + Identifier);
                LOGGER.Info("Name      : " + Name);
                LOGGER.Info("HostName  : " + _HostName);
                LOGGER.Info("SID       : " + _UserIdentity.Owner);
                LOGGER.Info("Version   : " + _LogonInfo.ContactInfo.PatchVersion);
            }
        }

        #region Singletonmanagement

        /// <summary>
        /// Holder for lazy creation: the explicit static constructor keeps the runtime from
        /// initializing the instance field early, so the Peer is built on the first GetInstance
        /// call.
        /// </summary>
        private class Nested {
            static Nested() { }

            internal static readonly Peer instance = new Peer();
        }

        /// <summary>
        /// A constructor failure surfaces as TypeInitializationException and is wrapped in a
        /// CommunicationException; the runtime remembers the failed type initializer, so later
        /// calls fail the same way.
        /// </summary>
        internal static Peer GetInstance() {
            try {
                return Nested.instance;
            } catch (TypeInitializationException e) {
                throw new CommunicationException(e, "Communications.Error.Initialization");
            }
        }

        /// <summary>
        /// Reads only the static identifier, so it works without building the singleton.
        /// </summary>
        internal static Guid GetIdentifier() {
            return _Identifier;
        }

        #endregion

        public event EventHandler Closed;
        public event EventHandler Closing;
        public event EventHandler Faulted;

        public event PeerJoinedHandler PeerJoined;

        public event PeerUpdateContactInfoHandler OnPeerUpdateContactInfo;

        public event PeerLeavesHandler OnPeerLeaves;

        public event ReceiveTextFromPeerHandler OnReceiveTextFromPeer;

        public event EventHandler Opened;
        public event EventHandler Opening;

        public Version CommunicationsSchemaVersion { get { return new Version(1, 0); } }
        public CommunicationState State { get { 
            lock (_CommunicationStateLock) {
                return _CommunicationState; 
            }
        } }
        public License CurrentLicense { get { return _License; } }
        internal LogonInfo LogonInfo { get { return _LogonInfo; } }
        public Guid Identifier { get { return GetIdentifier(); } }
        /// <summary>
        /// Backed by user settings, not a field. A null or empty name throws and the current name
        /// (culture-sensitive compare) is a no-op; a new name goes into the contact info, is saved
        /// to settings with save failures only logged, and is rebroadcast if the peer is open.
        /// </summary>
        public string Name {
            get { return Properties.Settings.Default.PeerFriendlyName; }
            set {
                if (string.IsNullOrEmpty(value)) {
                    throw new ArgumentException(CommonResources.GetString("Communications.Error.InvalidPeerNameSpecified"));
                }

                if (value.Equals(Properties.Settings.Default.PeerFriendlyName, StringComparison.CurrentCulture)) {
                    return;
                }

                if (LOGGER.IsInfoEnabled) {
                    LOGGER.InfoFormat("Changing Name from '{0}' to '{1}'",
                        TorriRa.Sdk.Properties.Settings.Default.PeerFriendlyName, value);
                }

                _LogonInfo.ContactInfo.FriendlyName = value;
                TorriRa.Sdk.Properties.Settings.Default.PeerFriendlyName = _LogonInfo.ContactInfo.FriendlyName;
                try { Properties.Settings.Default.Save(); } catch (ConfigurationErrorsException ce) { LOGGER.Warn("Unable to save user.config settings", ce); }

                ResendContactInfo();
            }
        }
        internal WindowsIdentity UserIdentity { get { return _UserIdentity; } }
        public OnlinePeers OnlinePeers { get { return _OnlinePeers; } }
        /// <summary>
        /// Rejects zero or negative values and clamps anything above QueryLifetimeMaximum, so
        /// setting 45 minutes stores 30; the value is saved to user settings at once.
        /// </summary>
        public TimeSpan QueryLifetime {
            get { return Properties.Settings.Default.QueryLifetime; }
            set {
                if (value <= TimeSpan.Zero) {
                    LOGGER.WarnFormat("Cannot set QueryLifetime to {0}", value);
                    throw new ArgumentOutOfRangeException("QueryLifetime");
                }
                if (QueryLifetimeMaximum < value) {
                    if (LOGGER.IsInfoEnabled) {
                        LOGGER.InfoFormat("Cannot set QueryLifetime to {0} -- value is too large", value);
                    }
                    value = QueryLifetimeMaximum;
                }

                LOGGER.InfoFormat("Changing QueryLifetime from {0} to {1}",
                    Properties.Settings.Default.QueryLifetime, value);
                Properties.Settings.Default.QueryLifetime = value;
                Properties.Settings.Default.Save();
            }
        }
        internal ContactInfo ContactInfo { get { return _LogonInfo.ContactInfo; } }
        internal License License { get { return _License; } }
        /// <summary>
        /// Picked once and cached: PeerPortStart plus Random.Next(PeerPortRange), so with a start
        /// of 9000 and a range of 10 it is one of 9000 to 9009. OpenDirectConnectionHost overwrites
        /// _CommunicationPort when it has to retry on another port.
        /// </summary>
        private short CommunicationPort {
            get {
                if (_CommunicationPort == UninitializedPortValue) {
                    _CommunicationPort = TorriRa.Sdk.Properties.Settings.Default.PeerPortStart;
                    _CommunicationPort += (short) new Random().Next(TorriRa.Sdk.Properties.Settings.Default.PeerPortRange);
                }
                return _CommunicationPort;
            }
        }
        #region Internal Members

        internal static TimeSpan QueryLifetimeMaximum { get { return TimeSpan.FromMinutes(30); } }
        private readonly static Guid _Identifier;
        private readonly static WindowsIdentity _UserIdentity;

        /// <summary>
        /// Derives a stable identifier for this user on this machine: the owner SID bytes, then the
        /// machine SID bytes, then eight salt bytes are hashed with MD5, and the 16-byte digest
        /// becomes the Guid. The same user, machine and salt give the same identifier on every run.
        /// </summary>
        static Peer() {
            WindowsIdentity currentIdentity = WindowsIdentity.GetCurrent();

            SecurityIdentifier machineIdentifier = SecurityIdentifierHelper.GetMachineSecurityIdentifier();

            // The eight extra bytes hold the 64-bit salt after both SIDs.
            byte[] caption = new byte[currentIdentity.Owner.BinaryLength + machineIdentifier.BinaryLength + 8];

            int offset = 0;
            currentIdentity.Owner.GetBinaryForm(caption, 0);
            offset += currentIdentity.Owner.BinaryLength;

            machineIdentifier.GetBinaryForm(caption, offset);
            offset += machineIdentifier.BinaryLength;

            long salt = TorriRa.Sdk.Properties.Settings.Default.PeerIdentifierGeneratorSalt;

            // Writes the salt least-significant byte first: a salt of 0x0102 gives 02 01 00 00 00
            // 00 00 00. Masking with 0xFF before the conversion keeps each value within 0..255
            // even for a negative salt, whose right shift keeps the sign bits.
            for (int index = 0; index < 8; index++) {
                caption[index + offset] = Convert.ToByte(salt & 0xFF);
                salt >>= 8;
            }

            // Caption contains:
            //  - A Security identifier that uniquely describes the logged in user
            //  - A Security identifier that uniquely describes the current machine
            //  - A salt which must remain constant

            using(HashAlgorithm hashAlg = new MD5CryptoServiceProvider()) {
                _Identifier = new Guid(hashAlg.ComputeHash(caption));
            }

            _UserIdentity = currentIdentity;
        }

        private short PeerChannelPort {
            get {
                // Unlike pnrp, 0 represents a system-determine port 
                return 0;
            }
        }

        /// <summary>
        /// Mesh address: net.p2p scheme, a fixed host name, and a path of the schema version plus
        /// the license's mesh suffix, for example 1.0/default when the suffix is null. Licenses
        /// with different suffixes land in different meshes, which is why SetLicenseKey restarts
        /// communications when the suffix changes.
        /// </summary>
        private Uri PeerChannelUri {
            get {
                var builder = new UriBuilder( PeerChannelUriScheme,  //scheme
                    "lanvania"); // host
                builder.Path = CommunicationsSchemaVersion.ToString(2) + "/" + (_License.MeshIdSuffix ?? "default");
                return builder.Uri; 
            }
        }
        /// <summary>
        /// Built once and shared by the direct-connection host and the one-off rejection channels;
        /// uses message security with Windows credentials, the received-message limit and the
        /// packet-size array quota.
        /// </summary>
        internal NetTcpBinding PeerDirectConnectionBinding {
            get {
                if (_DirectConnectionBinding == null) {
                    _DirectConnectionBinding = new NetTcpBinding();
                    _DirectConnectionBinding.MaxReceivedMessageSize = MaxReceivedMessageSize;
                    _DirectConnectionBinding.SendTimeout = Sdk.Properties.Settings.Default.CommunicationSendTimeout;
                _DirectConnectionBinding.ReaderQuotas.MaxArrayLength = MaxMessagePacketPayloadSize;
                _DirectConnectionBinding.Security.Mode = SecurityMode.Message;
                _DirectConnectionBinding.Security.Message.ClientCredentialType = MessageCredentialType.Windows;
            }
            return _DirectConnectionBinding;
            }
        }

        /// <summary>
        /// Before the host exists this is a candidate address, net.tcp to localhost on
        /// CommunicationPort with the configured path; once the host exists it is the host's first
        /// base address, so it reflects the port that actually opened.
        /// </summary>
        internal Uri PeerDirectConnection {
            get {
                if (m_peerDirectConnectionHost == null) {
                    return new UriBuilder(DirectConnectionUriScheme, //protocol
                        DirectConnectionHost, // host
                        CommunicationPort, // port
                        Sdk.Properties.Settings.Default.PeerDirectConnectionPath // path
                        ).Uri;
                } else {
                    return m_peerDirectConnectionHost.BaseAddresses[0];
                }
            }
        }
        /// <summary>
        /// Created lazily around the receiver; CleanupOnlinePeers drops it so the next Open builds
        /// a fresh context.
        /// </summary>
        internal InstanceContext Context {
            get {
                if (_InstanceContext == null) {
                    _InstanceContext = new InstanceContext(_PeerCommunicationReceiver);
                }
                return _InstanceContext;
            }
        }

        internal string HostName { get { return _HostName; } }

        internal PeerBroadcast PeerBroadcast { get { return _PeerBroadcast; } }

        #endregion

        #region External Members (Static)

        /// <summary>
        /// Returns the key stored in the local repository, decoded from Base64; if none is stored,
        /// returns the bytes of the license embedded as a manifest resource.
        /// </summary>
        public static byte[] GetLicenseKey() {
            string licenseKeyBase64 = PeerFriends.DeserializeFromRepo<string>(
                RepositoryFactory.GetLocalDBInstance(),
                "LicenseKey",
                "LicenseKey");

            if (!string.IsNullOrEmpty(licenseKeyBase64)) {
                return Convert.FromBase64String(licenseKeyBase64);
            } else {
                using(Stream stream = typeof(TorriRa.Common.Licensing.License).Assembly.GetManifestResourceStream("TorriRa.Sdk.Common.Licensing.Trial.lanvania.license")) {
                    byte[] key = new byte[stream.Length];
                    stream.Read(key, 0, key.Length);
                    return key;
                }
            }
        }

        /// <summary>
        /// Ignores a key whose license has the same UniqueID as the current one. Otherwise stores
        /// the key as Base64, applies it to both logon infos and replaces the current license.
        /// While open, a matching mesh suffix only needs the online-peer license update and a fresh
        /// Join; a different suffix, or no previous license, means the mesh address changed, so
        /// communications close and reopen with failures logged. When not open, the new license
        /// takes effect on the next Open.
        /// </summary>
        public static void SetLicenseKey(byte[] licenseKey) {
            License newLicense = License.Decode(licenseKey);
            License oldLicense = GetInstance()._License;

            if (oldLicense != null && newLicense.UniqueID == oldLicense.UniqueID) {
                if (LOGGER.IsDebugEnabled) {
                    LOGGER.Debug("SetLicenseKey: The same license key is being reapplied -- ignoring");
                }

                return;
            }

            PeerFriends.SerializeAndAddToRepo(Convert.ToBase64String(licenseKey),
                RepositoryFactory.GetLocalDBInstance(),
                "LicenseKey",
                "LicenseKey");

            GetInstance()._LogonInfo.SetLicenseKey(licenseKey);
            GetInstance()._LogonInfoForRejections.SetLicenseKey(licenseKey);
            GetInstance()._License = newLicense;

            if (GetInstance().State == CommunicationState.Opened) {
                if (oldLicense != null && string.Equals(oldLicense.MeshIdSuffix, newLicense.MeshIdSuffix, StringComparison.Ordinal)) {
                    GetInstance()._OnlinePeers.UpdateLocalPeerLicense(oldLicense);
                } else { // If the old license is null or if the mesh id suffixes are different, then this peer needs
                    // to reinit communications (since we are now listening in a different mesh)
                    if (LOGGER.IsInfoEnabled) {
                        LOGGER.Info("SetLicenseKey: the mesh has changed -- communications must be restarted");
                    }
                    try {
                        GetInstance().Close(CommunicationCloseDefaultTimeout, CloseEventArgs.UserRequestEventArgs);
                        GetInstance().Open();
                    } catch (Exception e) {
                        LOGGER.Error("SetLicenseKey: Error restarting communications", e);
                    }
                    return;
                }

                // New information added, resend JOIN
                GetInstance().PeerBroadcast.Join(GetInstance()._LogonInfo);
                return;
            }

        }

        #endregion

        #region External Members (Methods)

        /// <summary>
        /// Reflects the most recent raised state change: after a close it holds that close's
        /// reason, and after Opening or Opened, whose args are plain EventArgs, it is null.
        /// </summary>
        public CloseReason? GetReasonForCurrentClosure() {

            lock (_LatestClosureReasonLock) {
                return _LatestClosureReason;
            }
            
        }

        #region EventHandling
        /// <summary>
        /// Handles another peer's Join. If the sender can be added to the online peers, this peer
        /// replies directly with its own logon info and raises PeerJoined, with a failed reply only
        /// logged. If it can't be added but uses the same license key, a rejection built from
        /// _LogonInfoForRejections goes over a temporary direct channel that is closed right after.
        /// </summary>
        internal void RaiseEvent_OnPeerJoins(LogonInfo logonInfo) {
            if (State != CommunicationState.Opened) { return; }
            if (logonInfo.MessageOwner == Identifier) {
                // ignore my own joins
                return;
            }

            OnlinePeer onlinePeer;

            if (OnlinePeers.TryAddPeerContact(logonInfo, out onlinePeer)) {
                try {
                    onlinePeer.Connection.ReplyToJoin(_LogonInfo);
                }
                catch (Exception e) {
                    LOGGER.Warn("ReplyToJoin failed", e);
                }

                // Copying the delegate first means a handler removed on another thread between the
                // null check and the call can't cause a null invocation.
                var localPeerJoinedHandler = PeerJoined;
                if (localPeerJoinedHandler != null) {
                    localPeerJoinedHandler(logonInfo);
                }
            } else {
                // A sender that couldn't be added and uses a different license key gets no reply
                // at all.
                if (string.Equals(_LogonInfo.LicenseKey, logonInfo.LicenseKey, StringComparison.InvariantCulture)) {
                    if (LOGGER.IsInfoEnabled) {
                        LOGGER.Info("Sending rejection to: " + logonInfo.MessageOwner.ToString());
                    }
                    EndpointAddress endpoint = logonInfo.ContactInfo.GetEndpointAddress();

                    // A short-lived factory is used because the rejected sender was not added to
                    // the online peers, so there is no connection from that list to reply on.
                    ChannelFactory<IPeerDirectConnection> channelFactory = new ChannelFactory<IPeerDirectConnection>(PeerDirectConnectionBinding, endpoint);
                    using (channelFactory) {
                        // establish a tcp connection to the replier's service (which exists because 
                        // the other person called open before they invoked join)
                        IPeerDirectConnection connection = channelFactory.CreateChannel();
                        try {
                            connection.ReplyToJoin(_LogonInfoForRejections);
                        }
                        catch (Exception e) {
                            LOGGER.Warn("ReplyToJoin (Rejection) failed", e);
                        }
                        try {
                            ((ICommunicationObject)connection).Close();
                        }
                        catch (Exception e) {
                            LOGGER.Warn("ReplyToJoin (Rejection) channel closure failed", e);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Handles a direct reply to this peer's Join. A reply without contact info is the
        /// rejection form and closes this peer with the license-restriction reason; any other reply
        /// adds the sender and raises PeerJoined only when the add succeeds.
        /// </summary>
        internal void RaiseEvent_OnReceiveJoinReply(LogonInfo logonInfo) {
            if (State != CommunicationState.Opened) { return; }
            if (logonInfo.MessageOwner == Identifier) {
                // ignore my own joins
                return;
            }

            if (logonInfo.ContactInfo == null) {
                // this member rejected the license -- close the communications
                if (LOGGER.IsWarnEnabled) {
                    LOGGER.Warn("Received rejection from remote peer: " + logonInfo.MessageOwner.ToString() + ", closing...");
                }
                Close(CommunicationCloseDefaultTimeout, CloseEventArgs.LicenseRestrictionEventArgs);
            } else {
                OnlinePeer unused;

                if (OnlinePeers.TryAddPeerContact(logonInfo, out unused)) {
                    var localPeerJoinedHandler = PeerJoined;

                    if (localPeerJoinedHandler != null) {
                        localPeerJoinedHandler(logonInfo);
                    }
                }
            }
        }

        /// <summary>
        /// Applies the new contact info to the online-peer list before raising the event, so
        /// handlers already see the updated entry.
        /// </summary>
        internal void RaiseEvent_OnPeerUpdateContactInfo(ContactInfo contactInfo) {
            if (State != CommunicationState.Opened) { return; }
            if (contactInfo.MessageOwner == Identifier) {
                // ignore my own updates
                return;
            }

            OnlinePeers.UpdatePeerContact(contactInfo);
            PeerUpdateContactInfoHandler localOnPeerUpdateContactInfo = OnPeerUpdateContactInfo;
            if (localOnPeerUpdateContactInfo != null) {
                localOnPeerUpdateContactInfo(contactInfo);
            }
        }

        internal void RaiseEvent_OnReceiveTextFromPeer(TextMessage msg) {
            if (State != CommunicationState.Opened) { return; }
            if (msg.MessageOwner == Identifier) {
                // ignore my own msgs
                return;
            }

            ReceiveTextFromPeerHandler localOnReceiveTextFromPeer = OnReceiveTextFromPeer;
            if (localOnReceiveTextFromPeer != null) {
                localOnReceiveTextFromPeer(msg.MessageOwner, msg.Text);
            }
        }

        /// <summary>
        /// Routes a result packet to the pending query with the matching request id, looked up
        /// under the collection lock; packets whose request id has no pending query are logged with
        /// their size and dropped.
        /// </summary>
        internal void RaiseEvent_OnReceiveBinaryPacket(BinaryMessagePacket packet) {
            if (State != CommunicationState.Opened) { return; }
            if (packet.MessageOwner == Identifier) {
                // ignore my own msgs
                return;
            }

            PendingQuery query;
            lock (_PendingQueries) {
                _PendingQueries.TryGetValue(packet.RequestId, out query);
            }
            if (query == null) {
                // This packet is associated with a query that was cancelled or no one asked for
                LOGGER.WarnFormat("{1} bytes from unwanted query {0} were received", packet.RequestId, packet.Contents.Length);
                return;
            }

            query.AddPacket(packet);
        }

        /// <summary>
        /// Closes and removes the sender's connection before raising OnPeerLeaves.
        /// </summary>
        internal void RaiseEvent_OnPeerLeaves(PeerMessage msg) {
            if (State != CommunicationState.Opened) { return; }
            if (msg.MessageOwner == Identifier) {
                // ignore my own msgs
                return;
            }

            OnlinePeers.CloseAndRemoveConnection(msg.MessageOwner);

            PeerLeavesHandler eventHandler = OnPeerLeaves;
            if (eventHandler != null) {
                eventHandler(msg.MessageOwner);
            }
        }
        /// <summary>
        /// Dispatches a query from a peer in the online list to the handler registered for its
        /// content type. A broadcast query is passed on as Federated and a direct one as Target;
        /// queries from peers not in the list are dropped silently, and those of an unregistered
        /// type are dropped with a warning.
        /// </summary>
        internal void RaiseEvent_OnReceiveQuery(QueryMessage query, bool isBroadcastQuery) {
            if (State != CommunicationState.Opened) { return; }
            if (query.MessageOwner.Equals(Identifier)) {
                // ignore my own msgs
                return;
            }

            if (OnlinePeers[query.MessageOwner] == null) {
                // ignore msgs for peers that are offline
                return;
            }

            QueryReceivedHandler onReceiveQuery;
            lock (_TransferTypeReceivedHandlerMap) {
                _TransferTypeReceivedHandlerMap.TryGetValue(query.QueryType, out onReceiveQuery);
            }
            if (onReceiveQuery == null) {
                LOGGER.WarnFormat("Received Query '{0}' of type {1} that no registered callback can handle.", query, query.QueryType.ToString());
                return;
            }
            onReceiveQuery(query.MessageOwner, query.QueryIdentifier,
                isBroadcastQuery ? BusinessLayer.Repository.QueryType.Federated : BusinessLayer.Repository.QueryType.Target,
                query.QueryType, query.Query, query.QueryParameters);
        }
        #endregion

        /// <summary>
        /// Cancels under the collection lock; an id with no pending query is ignored.
        /// </summary>
        public void CancelPendingQuery(Guid queryId) {
            PendingQuery pendingQuery;
            lock (_PendingQueries) {
                // If cancellation fails, just let the query happen.
                if (_PendingQueries.TryGetValue(queryId, out pendingQuery)) {
                    pendingQuery.Cancel();
                }
            }
        }

        /// <summary>
        /// Only one handler per content type: a second registration for the same type throws, as
        /// does a null handler.
        /// </summary>
        public void RegisterQueryServiceCallback(ContentType queryRequestType, QueryReceivedHandler QueryReceivedCallback) {
            if (QueryReceivedCallback == null) { throw new ArgumentNullException(); }

            lock (_TransferTypeReceivedHandlerMap) {
                if (_TransferTypeReceivedHandlerMap.ContainsKey(queryRequestType)) {
                    throw new CommunicationException("Communications.Error.CannotRegisterQueryCallback", queryRequestType.ToString());
                } else {
                    _TransferTypeReceivedHandlerMap.Add(queryRequestType, QueryReceivedCallback);
                }
            }
        }

        /// <summary>
        /// Every SendQuery overload first arms the pending entry that AddPendingQuery must already
        /// have created, then sends; without that entry PrepareSendQueryHelper throws and nothing
        /// is sent.
        /// </summary>
        public void SendQuery(QueryMessage queryMessage, Guid target, TransferReceivedHandler TransferReceivedCallback, QueryCancelledHandler QueryCancelledCallback) {

            PrepareSendQueryHelper(queryMessage, TransferReceivedCallback, QueryCancelledCallback);
            SendQueryHelper(queryMessage, target);
        }

        public void SendQuery(QueryMessage queryMessage, ContactInfo targetPeer, TransferReceivedHandler TransferReceivedCallback, QueryCancelledHandler QueryCancelledCallback) {
            PrepareSendQueryHelper(queryMessage, TransferReceivedCallback, QueryCancelledCallback);
            SendQueryHelper(queryMessage, targetPeer.MessageOwner);
        }

        /// <summary>
        /// Sends over the target's direct connection; an unknown target throws instead of leaving a
        /// query that would never complete.
        /// </summary>
        private void SendQueryHelper(QueryMessage queryMessage, Guid target) {
            OnlinePeer connection = OnlinePeers[target];
            if (connection == null) {
                if (LOGGER.IsWarnEnabled) {
                    LOGGER.WarnFormat("Unable to send query.  Unable to find online peer {0}.", target);
                }

                // The target was not found in the online peers list.
                // The query will never be processed unless we assume the query takes infinately long to complete
                throw new CommunicationException("Communications.Error.FailedToSendQuery.UnknownTarget", queryMessage);
            }
            connection.Connection.SendQuery(queryMessage);
        }

        /// <summary>
        /// Targets are sent in order and the first unknown one throws, so earlier targets have
        /// already received the query.
        /// </summary>
        public void SendQuery(QueryMessage queryMessage, IEnumerable<Guid> targets, TransferReceivedHandler TransferReceivedCallback, QueryCancelledHandler QueryCancelledCallback) {
            PrepareSendQueryHelper(queryMessage, TransferReceivedCallback, QueryCancelledCallback);

            foreach (Guid target in targets) {
                SendQueryHelper(queryMessage, target);
            }
        }

        public void SendQuery(QueryMessage queryMessage, IEnumerable<ContactInfo> targets, TransferReceivedHandler TransferReceivedCallback, QueryCancelledHandler QueryCancelledCallback) {
            PrepareSendQueryHelper(queryMessage, TransferReceivedCallback, QueryCancelledCallback);

            foreach (ContactInfo target in targets) {
                SendQueryHelper(queryMessage, target.MessageOwner);
            }
        }

        /// <summary>
        /// Sends once over the mesh rather than once per peer; receivers handle it as a federated
        /// query.
        /// </summary>
        public void SendQuery(QueryMessage queryMessage, TransferReceivedHandler TransferReceivedCallback, QueryCancelledHandler QueryCancelledCallback) {
            PrepareSendQueryHelper(queryMessage, TransferReceivedCallback, QueryCancelledCallback);
            _PeerBroadcast.BroadcastQuery(queryMessage);
        }

        /// <summary>
        /// Hands the callbacks to the pending entry before anything is sent, so an early reply
        /// already finds its handlers.
        /// </summary>
        private void PrepareSendQueryHelper(QueryMessage queryMessage, TransferReceivedHandler TransferReceivedCallback, QueryCancelledHandler QueryCancelledCallback) {
            PendingQuery pendingQuery;
            if (!_PendingQueries.TryGetValue(queryMessage.QueryIdentifier, out pendingQuery)) {
                LOGGER.ErrorFormat("Failed to send Query {0} -- query was not present in PendingQuery collection", queryMessage.QueryIdentifier.ToString());
                throw new CommunicationException("Communications.Error.FailedToSendQuery.UnknownQuery", queryMessage.QueryIdentifier.ToString());
            }
            pendingQuery.PrepareToSend(TransferReceivedCallback, QueryCancelledCallback);
        }

        /// <summary>
        /// Streams the result over the target's direct connection, tagged with the query id that
        /// the receiving side matches packets against.
        /// </summary>
        public void SendQueryResult(Guid queryId, ContentType transferType, Stream queryResult, Guid targetPeerId) {
            OnlinePeers[targetPeerId].Connection.SendBinaryStream(queryId, transferType, queryResult);
        }

        public void SendQueryResult(Guid queryId, ContentType transferType, Stream queryResult, ContactInfo targetPeer) {
            SendQueryResult(queryId, transferType, queryResult, targetPeer.MessageOwner);
        }

        /// <summary>
        /// Text always goes over the target's direct connection, not the mesh.
        /// </summary>
        public void SendTextMessage(string message, Guid target) {
            OnlinePeers[target].Connection.SendText(message);
        }

        public void SendTextMessage(string message, ContactInfo targetPeer) {
            SendTextMessage(message, targetPeer.MessageOwner);
        }

        public void SendTextMessage(string message, IEnumerable<Guid> targets) {
            foreach (Guid target in targets) {
                SendTextMessage(message, target);
            }
        }

        public void SendTextMessage(string message, IEnumerable<ContactInfo> targets) {
            foreach (ContactInfo target in targets) {
                SendTextMessage(message, target.MessageOwner);
            }
        }

        #endregion

        /// <summary>
        /// Registers the query with this peer and the shared collection; SendQuery later fails for
        /// any query not added here.
        /// </summary>
        internal void AddPendingQuery(QueryMessage query) {

            lock (_PendingQueries) {
                _PendingQueries.Add(query.QueryIdentifier, new PendingQuery(this, _PendingQueries, query));
            }
        }

        #region ICommunicationObject methods
        public void Abort() { Close(); }
        public IAsyncResult BeginClose(TimeSpan timeout, AsyncCallback callback, object state) { throw new NotSupportedException(); }
        public IAsyncResult BeginClose(AsyncCallback callback, object state) { throw new NotSupportedException(); }
        public IAsyncResult BeginOpen(TimeSpan timeout, AsyncCallback callback, object state) { throw new NotSupportedException(); }
        public IAsyncResult BeginOpen(AsyncCallback callback, object state) { throw new NotSupportedException(); }
        /// <summary>
        /// A close without a reason is recorded as a user request.
        /// </summary>
        public void Close(TimeSpan timeout) { Close(timeout, CloseEventArgs.UserRequestEventArgs); }

        /// <summary>
        /// A peer already Closed returns at once. Closing is set first, so every RaiseEvent_
        /// handler ignores incoming messages from then on, and pending queries are cancelled before
        /// waiting for the writer lock. Leave is broadcast only while the mesh channel is still
        /// open, and timeouts from closing the channel or the host are logged and swallowed.
        /// </summary>
        void Close(TimeSpan timeout, EventArgs closeArgs) {
            if (State == CommunicationState.Closed) {
                return;
            }

            LOGGER.Debug("Closing Peer Connections...");
            SetState(CommunicationState.Closing, closeArgs);

            _PendingQueries.CancelAll();

            _CommunicationLock.AcquireWriterLock(_CommunicationLockAcquireTimeout);
            try {
                #region Close PeerBroadcast (only IPeerBroadcast object)
                try {
                    if (_PeerBroadcast != null) {
                        if (_PeerBroadcast.Channel.State == CommunicationState.Opened) {
                            _PeerBroadcast.Leave();
                        }
                        _PeerBroadcast.Channel.Close(timeout);
                        _PeerBroadcast.Channel.Dispose();
                        _PeerBroadcast = null;
                    }
                }
                catch (TimeoutException te) {
                    LOGGER.Warn("Peer.Close PeerChannel", te);
                    // Ignore timeout exception -- just return.
                }
                #endregion
                #region Close Peer-to-Peer Direct Connection Service
                // close the direct-connection listener
                try {
                    if (m_peerDirectConnectionHost != null) {
                        m_peerDirectConnectionHost.Close(timeout);
                        m_peerDirectConnectionHost = null;
                    }

                    CleanupOnlinePeers();
                }
                catch (TimeoutException te) {
                    LOGGER.Warn("Peer.Close DirectConnectionHost", te);
                    // Ignore timeout exception -- just return.
                }
                #endregion
            } finally {
                _CommunicationLock.ReleaseWriterLock();
            }
            SetState(CommunicationState.Closed, closeArgs);
            LOGGER.Debug("Done closing Peer Connections");
            
        }

        /// <summary>
        /// Empties the online-peer list, refreshes the local license entry, detaches the online and
        /// offline handlers and drops the instance context, so the next Open starts from fresh
        /// objects.
        /// </summary>
        private void CleanupOnlinePeers() {
            if (_OnlinePeers != null) {
                foreach (ContactInfo contact in _OnlinePeers.ContactInfoList) {
                    RaiseEvent_OnPeerLeaves(contact);
                }
                _OnlinePeers.Clear();
                _OnlinePeers.UpdateLocalPeerLicense();
            }

            if (_meshIsOnlineStatus != null) {
                _meshIsOnlineStatus.Online -= HandlePeerGoesOnline;
                _meshIsOnlineStatus.Offline -= HandlePeerGoesOffline;
                _meshIsOnlineStatus = null;
            }

            _InstanceContext = null;
        }

        /// <summary>
        /// Uses the 15-second default close timeout.
        /// </summary>
        public void Close() {
            Close(CommunicationCloseDefaultTimeout);
        }
        public void EndClose(IAsyncResult result) { throw new NotSupportedException(); }
        public void EndOpen(IAsyncResult result) { throw new NotSupportedException(); }
        public void Open(TimeSpan timeout) { throw new NotSupportedException(); }
        /// <summary>
        /// Checks the license before any state change, so a missing license or one with fewer than
        /// one seat throws with the state unchanged. Inside the writer lock it rechecks Opened so a
        /// concurrent Open that got there first wins. The direct host opens before the mesh channel
        /// because peers answer a Join by connecting to it. Any failure is logged, sets Closed with
        /// the fault reason and is not rethrown.
        /// </summary>
        public void Open() {
            if (State == CommunicationState.Opened) {
                return;
            }

            if (_License == null || _License.NumberOfSeats < 1) {
                LOGGER.Error("Invalid license key -- Peer cannot open");
                throw new CommunicationException("Communications.Error.InvalidLicense");
            }

            SetState(CommunicationState.Opening, EventArgs.Empty);

            _CommunicationLock.AcquireWriterLock(_CommunicationLockAcquireTimeout);
            try {
                if (State == CommunicationState.Opened) {
                    return;
                }
                // Installed once and kept across later opens.
                if (ExceptionHandler.AsynchronousThreadExceptionHandler == null) {
                    ExceptionHandler.AsynchronousThreadExceptionHandler = new AsyncExceptionHandler(this);
                }

                OpenDirectConnectionHost();
                OpenPeerChannel();

                // opening completed successfully
                CommunicationState cs = _PeerBroadcast.Channel.State;
                CommunicationState dsh = m_peerDirectConnectionHost.State;
                // Takes the less advanced of the two states in the enum order Created, Opening,
                // Opened, Closing, Closed, Faulted: a channel still Opening with an Opened host
                // gives Opening.
                SetState(cs < dsh ? cs : dsh, EventArgs.Empty);
            } catch (Exception ex) {
                SetState(CommunicationState.Closed, CloseEventArgs.FaultEventArgs);
                LOGGER.Error("Peer Initialization", ex);
                CleanupOnlinePeers();
            } finally {
                _CommunicationLock.ReleaseWriterLock();
            }
        }
        /// <summary>
        /// Repeating the current state raises nothing. Otherwise the new state is stored under the
        /// state lock and the matching event is raised outside it; a state with no event, such as
        /// Created, is only stored.
        /// </summary>
        private void SetState(CommunicationState state, EventArgs args) {
            if (State == state) {
                // no-state-change
                return;
            }
            lock (_CommunicationStateLock) {
                _CommunicationState = state;
            }

            switch (state) {
                case CommunicationState.Closed:
                    RaiseEvent(ref Closed, args); break;
                case CommunicationState.Closing:
                    RaiseEvent(ref Closing, args); break;
                case CommunicationState.Faulted:
                    RaiseEvent(ref Faulted, args); break;
                case CommunicationState.Opened:
                    RaiseEvent(ref Opened, args); break;
                case CommunicationState.Opening:
                    RaiseEvent(ref Opening, args); break;
            }
        }

        /// <summary>
        /// Records the closure reason on every raised event: CloseEventArgs supply their Reason and
        /// any other args store null. Handlers run on the calling thread.
        /// </summary>
        private void RaiseEvent(ref EventHandler eh, EventArgs args) {
            var communicationsArgs = args as CloseEventArgs;
            var reason = communicationsArgs == null ? null : (CloseReason?)communicationsArgs.Reason;
            lock (_LatestClosureReasonLock) {
                _LatestClosureReason = reason;
            }

            if (eh != null) {
                eh(this, args);
            }
        }

        /// <summary> Initialize and open the communications port </summary>
        private void OpenPeerChannel() {
            // Skipped when a broadcast channel already exists; the binding is built once and
            // reused across reopens.
            if (_PeerBroadcast == null) {
                if (_PeerChannelBinding == null) {
                    _PeerChannelBinding = CreatePeerChannelBinding(Sdk.Properties.Settings.Default.CommunicationSendTimeout,
                        PeerChannelPort, PeerResolverMode.Auto); // channel binding
                }

                DuplexChannelFactory<IPeerBroadcast> peerChannelFactory = new DuplexChannelFactory<IPeerBroadcast>(
                    Context, //receiver
                    _PeerChannelBinding, //binding
                    new EndpointAddress(PeerChannelUri)); // in-endpoint

                if (LOGGER.IsInfoEnabled) {
                    LOGGER.InfoFormat("Connecting to the Peer Channel at {0}", peerChannelFactory.Endpoint.Address.Uri);
                }

                _PeerBroadcast = new PeerBroadcast(this, peerChannelFactory.CreateChannel());
                _PeerBroadcast.Channel.Faulted += HandlePeerChannelFaulted;

                // The wait handle is reset and the online handlers attached before the channel
                // opens, so an Online event raised during Open is not missed.
                _WaitForPeerOnline.Reset();
                _meshIsOnlineStatus = _PeerBroadcast.Channel.GetProperty<IOnlineStatus>();
                _meshIsOnlineStatus.Online += HandlePeerGoesOnline;
                _meshIsOnlineStatus.Offline += HandlePeerGoesOffline;

                // The flag is cleared after the channel opens, and the Join sent here marks it
                // only when the mesh is online, so if the wait times out a later Online event
                // sends the Join again. HandlePeerGoesOnline signals the wait handle before taking
                // this lock, so the wait can end while that handler is blocked here; it then finds
                // the flag set and sends no second Join.
                lock (_joinWasSentLock) {
                    _PeerBroadcast.Channel.Open(Sdk.Properties.Settings.Default.CommunicationSendTimeout);
                    _joinWasSent = false;
                    bool isOnline = _meshIsOnlineStatus.IsOnline || 
                        _WaitForPeerOnline.WaitOne(Sdk.Properties.Settings.Default.CommunicationWaitForOnlineTimeout, false); // waits for peer to become online 
                    if (!isOnline && LOGGER.IsWarnEnabled) {
                        LOGGER.Warn("Peer is still offline after " + Sdk.Properties.Settings.Default.CommunicationWaitForOnlineTimeout.ToString()
                            + " -- Mesh Join will likely be lost");
                    }
                    if (!_joinWasSent) {
                        _PeerBroadcast.Join(_LogonInfo);
                        _joinWasSent = isOnline;
                    }
                }
            }
        }

        /// <summary>
        /// Creates the online-peer list on first use and refreshes its local license entry, then
        /// hosts the receiver on net.tcp. When the port is denied or already in use, it aborts that
        /// host and steps to the next port in the range, wrapping around; other failures, or a
        /// failure once PeerPortRange retries are used, are rethrown.
        /// </summary>
        private void OpenDirectConnectionHost() {
            if (_OnlinePeers == null) {
                _OnlinePeers = new OnlinePeers(this);
            }
            _OnlinePeers.UpdateLocalPeerLicense();

            if (m_peerDirectConnectionHost == null) {
                bool retry;
                short numTries = 0;
                // Offset of the first port within the range; retries walk the range from here.
                short defaultPortSeed = (short)(CommunicationPort - Properties.Settings.Default.PeerPortStart );
                do {
                    retry = false;

                    Uri baseAddress = PeerDirectConnection;

                    LOGGER.InfoFormat("Initializing Direct Connection Receiver Service at {0}", baseAddress);

                    //The service instance is the same as the listener implementation
                    m_peerDirectConnectionHost = new ServiceHost(_PeerCommunicationReceiver, baseAddress);

                    //initialize the service
                    m_peerDirectConnectionHost.Faulted += HandleDirectConnectionHostFaulted;

                    //Add a service endpoint that exposes the service contract (IPeerUnicast) using the appropriate binding (NetTcp) and address. 
                    ServiceEndpoint endpoint = m_peerDirectConnectionHost.AddServiceEndpoint(typeof(IPeerUnicast), PeerDirectConnectionBinding, "");
                    // The endpoint address is taken from the contact info rather than from the
                    // localhost base address.
                    endpoint.Address = ContactInfo.GetEndpointAddress();

                    // Open the Service to listen to incoming client calls
                    try {
                        m_peerDirectConnectionHost.Open();

                    }
                    catch (Exception e) {
                        if (m_peerDirectConnectionHost != null) {
                            m_peerDirectConnectionHost.Faulted -= HandleDirectConnectionHostFaulted;
                        }
                        if (e is AddressAccessDeniedException || e is AddressAlreadyInUseException) {
                            if (numTries == Properties.Settings.Default.PeerPortRange) {
                                // we have exhausted our range
                                throw;
                            } else {
                                m_peerDirectConnectionHost.Abort();
                                m_peerDirectConnectionHost = null;
                                retry = true;
                                numTries++;
                                _CommunicationPort = TorriRa.Sdk.Properties.Settings.Default.PeerPortStart;
                                // With start 9000, range 10 and a first port of 9007, retries try
                                // 9008, 9009, 9000 and onward; when the tenth retry, back on 9007,
                                // fails, the exception is rethrown.
                                _CommunicationPort += (short)((defaultPortSeed + numTries) % Math.Max((int)Properties.Settings.Default.PeerPortRange, 1));
                            }
                        } else {
                            throw;
                        }
                    }
                } while (retry);
            }
        }

        /// <summary>
        /// Wakes OpenPeerChannel and, while opening or open, sends the Join if none has been marked
        /// sent; a failed Join is only logged and leaves the flag false for the next Online event.
        /// </summary>
        private void HandlePeerGoesOnline(object sender, EventArgs e) {
            if (LOGGER.IsDebugEnabled) {
                LOGGER.Debug("The Peer is online (the mesh is populated)");
            }
            _WaitForPeerOnline.Set();
            lock (_joinWasSentLock) {
                var state = State;
                if (!_joinWasSent && (state == CommunicationState.Opened || state == CommunicationState.Opening)) {
                    try {
                        PeerBroadcast.Join(_LogonInfo);
                        _joinWasSent = true;
                    }
                    catch (Exception ex) {
                        LOGGER.Warn("Failed to send join when PeerChannel became online", ex);
                    }
                }
            }
        }

        /// <summary>
        /// Only logs; the state is unchanged and the join flag keeps its value.
        /// </summary>
        private void HandlePeerGoesOffline(object sender, EventArgs e) {
            if (LOGGER.IsDebugEnabled) {
                LOGGER.Debug("The Peer is now offline (the mesh is not populated)");
            }
        }

        void NetworkChange_NetworkAddressChanged(object sender, EventArgs e) {
            if (LOGGER.IsWarnEnabled) {
                LOGGER.Warn("Detected an IP address change");
            }
            ReloadIpAddress();
        }

        /// <summary>
        /// Takes the first non-transient, non-loopback unicast address of the first candidate
        /// interface that has one. No address while open faults the peer, and the same address does
        /// nothing. A new address updates the contact info and, while open, closes with the
        /// address-change reason and reopens, logging any failure of either step.
        /// </summary>
        private void ReloadIpAddress() { 
            IPAddress foundAddress = null;
            
            foreach (NetworkInterface nif in IPAddressHelper.GetPotentialNetworkInterfaces()) {
                // exclude loopback
                foreach (var foundAddressInfo in nif.GetIPProperties().UnicastAddresses) {
                    if (foundAddressInfo.IsTransient) {
                        continue;
                    }
                    var foundIp = foundAddressInfo.Address;
                    if (!IPAddress.IsLoopback(foundIp)) {
                        foundAddress = foundIp;
                        break;
                    }
                }
                if (foundAddress != null) {
                    break;
                }
            }

            if (foundAddress == null) {
                if (State == CommunicationState.Opened) {
                    LOGGER.Warn("Network Communications have been lost [could not find an IP address to bind to]");
                    Fault();
                }
                return;
            }

            string newHostName = foundAddress.ToString();
            if (string.Equals(_HostName, newHostName, StringComparison.InvariantCultureIgnoreCase)) {
                return; // The address is the same, do nothing
            }
            _HostName = newHostName;
            _LogonInfo.ContactInfo.HostName = _HostName;

            // Found a new address to listen on -- close the current connection (if it exist)
            // and reopen listening on the appropriate address
            if (State == CommunicationState.Opened) {
                try {
                    Close(CommunicationCloseDefaultTimeout, CloseEventArgs.AddressChangeEventArgs);
                } catch (Exception ex) {
                    LOGGER.Warn("Failed to close peer after Network Address change", ex);
                }

                try {
                    Open();
                } catch (Exception ex) {
                    LOGGER.Warn("Failed to open peer after Network Address change", ex);
                }
            }
        }

        /// <summary>
        /// Takes the reader lock, so it waits out an Open or Close in progress, and broadcasts only
        /// when the peer is open and has a channel.
        /// </summary>
        private void ResendContactInfo() {
            _CommunicationLock.AcquireReaderLock(_CommunicationLockAcquireTimeout);
            try {
                if (State == CommunicationState.Opened && _PeerBroadcast != null) {
                    _PeerBroadcast.UpdateContactInfo(_LogonInfo.ContactInfo);
                }
            } finally {
                _CommunicationLock.ReleaseReaderLock();
            }
        }

        #region Helper methods

        /// <summary>
        /// Builds the mesh binding with security off. Auto resolves to PNRP when the platform
        /// offers it and to a custom resolver otherwise. PNRP listens on the first link-local
        /// address and throws when there is none; the custom resolver is a client over a
        /// NetTcpBinding with security off, created with a new Guid on each call.
        /// </summary>
        private static NetPeerTcpBinding CreatePeerChannelBinding(TimeSpan sendTimeout, short port, PeerResolverMode mode) {
            NetPeerTcpBinding binding = new NetPeerTcpBinding();
            binding.Port = port;
            binding.Security.Mode = SecurityMode.None;
            binding.MaxReceivedMessageSize = MaxReceivedMessageSize;
            binding.SendTimeout = sendTimeout;

            if (mode == PeerResolverMode.Auto) {
                if (NetPeerTcpBinding.IsPnrpAvailable) {
                    mode = PeerResolverMode.Pnrp;
                }
                else {
                    mode = PeerResolverMode.Custom;
                }
            }

            // The assignment stores the chosen mode on the binding and also selects the case.
            switch (binding.Resolver.Mode = mode) {
                case PeerResolverMode.Pnrp:
                    IList<IPAddress> addresses = IPAddressHelper.GetLocalMachineLinkLocalAddress();
                    if (addresses == null || addresses.Count <= 0) {
                        throw new CommunicationException("Communications.Error.NoAppropriateNicFound");
                    }
                    binding.ListenIPAddress = addresses[0];
                    break;
                case PeerResolverMode.Custom:

                    NetTcpBinding resolverBinding = new NetTcpBinding();
                    resolverBinding.Security.Mode = SecurityMode.None;

                    PeerResolver peerResolver = new PeerResolverClient(resolverBinding, Guid.NewGuid());
                    binding.Resolver.Custom.Binding = resolverBinding;
                    binding.Resolver.Custom.Resolver = peerResolver;
                    break;
            }

            if (LOGGER.IsInfoEnabled) {
                LOGGER.InfoFormat("Peer Channel Binding Mode: {0}", binding.Resolver.Mode);
                LOGGER.InfoFormat("Peer Channel Binding Port: {0}", binding.Port);
                if (binding.Resolver.Mode == PeerResolverMode.Pnrp) {
                    LOGGER.InfoFormat("Peer Channel Binding ListenIPAddress: {0}", binding.ListenIPAddress);
                }
            }

            return binding;
        }

        /// <summary>
        /// Both fault handlers end in Fault, whichever object faulted.
        /// </summary>
        private void HandlePeerChannelFaulted(object sender, EventArgs e) {
            LOGGER.Warn("Peer Channel Communications have faulted");
            Fault();
        }

        private void HandleDirectConnectionHostFaulted(object sender, EventArgs e) {
            LOGGER.Warn("Direct Communications have faulted");
            Fault();
        }

        /// <summary>
        /// Fault handlers are unhooked before each abort, and both objects are dropped so the next
        /// Open rebuilds them. The state then becomes Faulted with the fault reason, which also
        /// makes the RaiseEvent_ handlers ignore input, and the online-peer list is cleaned up.
        /// </summary>
        private void Fault() {
            if (_PeerBroadcast != null) {
                _PeerBroadcast.Channel.Faulted -= HandlePeerChannelFaulted;
                _PeerBroadcast.Channel.Abort();
                _PeerBroadcast = null;
            }

            if (m_peerDirectConnectionHost != null) {
                m_peerDirectConnectionHost.Faulted -= HandleDirectConnectionHostFaulted;
                m_peerDirectConnectionHost.Abort();
                m_peerDirectConnectionHost = null;
            }

            SetState(CommunicationState.Faulted, CloseEventArgs.FaultEventArgs);
            CleanupOnlinePeers();
        }
        #endregion
        #endregion
    }
}
