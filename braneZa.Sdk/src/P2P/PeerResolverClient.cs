/*
 * Registers this node's address for a mesh with a remote resolver service and looks up other
 * nodes' addresses there, opening a fresh channel factory and channel for each call and disposing
 * both when it returns. Register stores the mesh identifier and address, then starts a one-shot
 * timer whose callback refreshes the registration, registers again when the refresh fails, and
 * re-arms itself. Refreshes therefore recur about every two seconds without overlapping. Update
 * and Unregister reuse the stored registration identifier, and Unregister disposes the timer to
 * end the loop.
 */
using System;
using System.Text;
using System.ServiceModel.Channels;
using System.ServiceModel.PeerResolvers;
using System.Threading;
using System.ServiceModel;
using System.Collections.ObjectModel;
using TorriRa.Sdk;

namespace TorriRa.P2P
{
    /// <summary>
    /// Client side connection to the peer name resolution service.
    /// </summary>
    internal class PeerResolverClient : System.ServiceModel.PeerResolver
    {
        private readonly Binding _Binding;
        private readonly Guid _ClientId;
        private Timer _RefreshTimer;
        /// <summary>
        /// This is the due time for each refresh; because _InfiniteWait is used as the period, the
        /// timer fires once per arming.
        /// </summary>
        private static readonly TimeSpan _RefreshInterval = TimeSpan.FromSeconds(2);
        /// <summary>
        /// As a TimeSpan, -1 milliseconds equals Timeout.Infinite, which turns off periodic firing.
        /// </summary>
        private static readonly TimeSpan _InfiniteWait = TimeSpan.FromMilliseconds(-1);
        private string _MeshId;
        private PeerNodeAddress _NodeAddress;
        private RegisterResponseInfo _RegisterResponseInfo;
        /// <summary>
        /// The address is read once per instance from application settings, and every operation
        /// talks to this same address.
        /// </summary>
        private readonly EndpointAddress _ResolverAddress = new EndpointAddress(Sdk.Properties.Settings.Default.PeerResolver);

        public PeerResolverClient(Binding binding, Guid clientId)
        {
            // First save off the identifier for this client.
            this._ClientId = clientId;

            // Save off the binding that will be used for all registration operations.
            this._Binding = binding;

            // The binding is held by reference, so this setting changes the caller's binding
            // object and every factory built from it here.
            _Binding.CloseTimeout = TimeSpan.FromMinutes(1);

            if(Peer.LOGGER.IsInfoEnabled)
                Peer.LOGGER.Info("Testing connectivity with the Peer Resolver: " + _ResolverAddress.Uri.ToString());

            // The communications test below is what works with Port Sharing. The Refresh call was failing, forcing the peer to be relocated.
            Resolve("connectivitytest", 2, TimeSpan.FromSeconds(20));
        }

        /// <summary>
        /// Always reports to the peer channel that referrals may be shared.
        /// </summary>
        public override bool CanShareReferrals
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// Runs as the timer callback on a thread-pool thread and is re-armed only at its very end.
        /// </summary>
        private void DoRefresh(object s)
        {
            RefreshResponseInfo refreshInfo = null;
            try
            {
                using (ChannelFactory<IPeerResolverChannel> myBindingFactory = new ChannelFactory<IPeerResolverChannel>(this._Binding, this._ResolverAddress))
                {
                    using (IPeerResolverChannel twoWayBindingFuncChannel = myBindingFactory.CreateChannel())
                    {
                        // Refresh identifies the registration by the identifier from the most
                        // recent Register, Update or re-registration reply.
                        refreshInfo = twoWayBindingFuncChannel.Refresh(
                            new RefreshInfo(_MeshId, _RegisterResponseInfo.RegistrationId));
                    }
                }
            }
            catch (CommunicationException ex)
            {
                Peer.LOGGER.Error("An error occurred while contacting peer resolver", ex);

                // Fake it.
                refreshInfo = new RefreshResponseInfo();
                // A synthetic reply is built so that both failure paths fall into the same
                // RegistrationNotFound case as a genuine loss.
                refreshInfo.Result = RefreshResult.RegistrationNotFound;
            }
            catch (TimeoutException ex)
            {
                Peer.LOGGER.Error("An error occurred while contacting peer resolver", ex);

                // Fake it.
                refreshInfo = new RefreshResponseInfo();
                refreshInfo.Result = RefreshResult.RegistrationNotFound;
            }

            // A registration the resolver lost, or could not be asked about, is registered again
            // with the last known address.
            switch (refreshInfo.Result)
            {
                case RefreshResult.Success:
                    break;

                case RefreshResult.RegistrationNotFound:
                    try
                    {
                        using (ChannelFactory<IPeerResolverChannel> myBindingFactory = new ChannelFactory<IPeerResolverChannel>(this._Binding, this._ResolverAddress))
                        {
                            using (IPeerResolverChannel twoWayBindingFuncChannel = myBindingFactory.CreateChannel())
                            {
                                // The new reply replaces the stored one, so the next refresh,
                                // Update and Unregister use its identifier; if this call fails,
                                // only a log entry results and the next tick refreshes with the
                                // old identifier.
                                _RegisterResponseInfo = twoWayBindingFuncChannel.Register(
                                    new RegisterInfo(_ClientId, _MeshId, _NodeAddress));
                            }
                        }
                    }
                    catch (CommunicationException ex)
                    {
                        Peer.LOGGER.Error("An error occurred while contacting peer resolver", ex);
                    }
                    catch (TimeoutException ex)
                    {
                        Peer.LOGGER.Error("An error occurred while contacting peer resolver", ex);
                    }
                    break;

                default:
                    break;
            }

            // Re-arming only after all the work is done keeps two refreshes from running at once;
            // for example, a refresh taking 5 seconds puts the next one about 7 seconds after the
            // previous one started.
            _RefreshTimer.Change(_RefreshInterval, _InfiniteWait);
        }

        public override object Register(string meshId, PeerNodeAddress nodeAddress, TimeSpan timeout)
        {
            // These are saved before the resolver is contacted, so later re-registrations from the
            // refresh loop reuse the same mesh and address.
            _MeshId = meshId;
            _NodeAddress = nodeAddress;

            Peer.LOGGER.InfoFormat("Registering on mesh {0} with {1}", meshId, _ResolverAddress);

            using (ChannelFactory<IPeerResolverChannel> myBindingFactory = new ChannelFactory<IPeerResolverChannel>(_Binding, _ResolverAddress))
            {
                using (IPeerResolverChannel twoWayBindingFuncChannel = myBindingFactory.CreateChannel())
                {
                    _RegisterResponseInfo = twoWayBindingFuncChannel.Register(
                        new RegisterInfo(_ClientId, meshId, nodeAddress));
                }
            }

            // The refresh loop starts only once Register has returned; if the call above throws,
            // no timer is created and the exception reaches the caller.
            _RefreshTimer = new Timer(DoRefresh, null, _RefreshInterval, _InfiniteWait);

            return _RegisterResponseInfo;
        }

        public override ReadOnlyCollection<PeerNodeAddress> Resolve(string meshId, int maxAddresses, TimeSpan timeout)
        {
            System.Collections.Generic.IList<PeerNodeAddress> addresses = null;

            using (ChannelFactory<IPeerResolverChannel> myBindingFactory = new ChannelFactory<IPeerResolverChannel>(this._Binding, this._ResolverAddress))
            {
                using (IPeerResolverChannel twoWayBindingFuncChannel = myBindingFactory.CreateChannel())
                {
                    // maxAddresses is passed to the resolver as the upper bound on how many
                    // addresses it returns.
                    addresses = twoWayBindingFuncChannel.Resolve(
                        new ResolveInfo(_ClientId, meshId, maxAddresses)).Addresses;
                }
            }

            // Log out resolved addresses.
            if(Peer.LOGGER.IsDebugEnabled && addresses != null)
            {
                // c counts the entries appended so far, so a separator goes only between entries;
                // two addresses give, for example, "hostA:8080, hostB:8081".
                int c = 0;
                var str = new StringBuilder();
                foreach (PeerNodeAddress address in addresses)
                {
                    if (c > 0)
                        str.Append(", ");

                    str.AppendFormat("{0}:{1}", address.EndpointAddress.Uri.Host, address.EndpointAddress.Uri.Port.ToString());
                    c++;
                }
                Peer.LOGGER.DebugFormat("{0} Resolved {1} to: {2}", _ResolverAddress, meshId, str.ToString());
            }

            // A null address list from the resolver is returned as an empty collection rather than
            // as null.
            return new ReadOnlyCollection<PeerNodeAddress>(addresses == null ? new PeerNodeAddress[0] : addresses);
        }

        public override void Unregister(object registrationId, TimeSpan timeout)
        {
            Peer.LOGGER.InfoFormat("Unregistering from mesh {0} with {1}", this._MeshId, _ResolverAddress);

            using (ChannelFactory<IPeerResolverChannel> myBindingFactory = new ChannelFactory<IPeerResolverChannel>(_Binding, _ResolverAddress))
            {
                using (IPeerResolverChannel twoWayBindingFuncChannel = myBindingFactory.CreateChannel())
                {
                    // The stored mesh and registration identifier are sent, taken from the last
                    // reply that set _RegisterResponseInfo.
                    twoWayBindingFuncChannel.Unregister(
                        new UnregisterInfo(_MeshId, _RegisterResponseInfo.RegistrationId));
                }
            }

            // Disposing the timer ends the refresh loop, and the field is then cleared.
            _RefreshTimer.Dispose();
            _RefreshTimer = null;
        }

        public override void Update(object registrationId, PeerNodeAddress updatedNodeAddress, 
            TimeSpan timeout)
        {
            // The new address is stored before the call, so a later re-registration from the
            // refresh loop uses it even if this call throws.
            _NodeAddress = updatedNodeAddress;

            using (ChannelFactory<IPeerResolverChannel> myBindingFactory = new ChannelFactory<IPeerResolverChannel>(_Binding, _ResolverAddress))
            {
                using (IPeerResolverChannel twoWayBindingFuncChannel = myBindingFactory.CreateChannel())
                {
                    // The resolver answers with the registration it now holds, new if it lost the old.
                    _RegisterResponseInfo = twoWayBindingFuncChannel.Update(
                        new UpdateInfo(_RegisterResponseInfo.RegistrationId,
                            _ClientId, _MeshId, updatedNodeAddress));
                }
            }
        }
    }
}
