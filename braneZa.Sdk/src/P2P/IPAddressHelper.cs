using System.Collections.Generic;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;

namespace TorriRa.P2P
{
    /// <summary>
    /// Finds the network interfaces and addresses the peer can listen on.
    /// </summary>
    internal static class IPAddressHelper
    {
        /// <summary>
        /// Interfaces that are up, in order, leaving out loopback and tunnel interfaces.
        /// </summary>
        internal static IEnumerable<NetworkInterface> GetPotentialNetworkInterfaces()
        {
            foreach (NetworkInterface nif in NetworkInterface.GetAllNetworkInterfaces())
            {
                if (nif.OperationalStatus != OperationalStatus.Up)
                {
                    continue;
                }
                if (nif.NetworkInterfaceType == NetworkInterfaceType.Loopback || nif.NetworkInterfaceType == NetworkInterfaceType.Tunnel)
                {
                    continue;
                }
                yield return nif;
            }
        }

        /// <summary>
        /// The IPv6 link-local addresses of those interfaces, which peer name resolution listens on.
        /// </summary>
        internal static IList<IPAddress> GetLocalMachineLinkLocalAddress()
        {
            List<IPAddress> addresses = new List<IPAddress>();
            foreach (NetworkInterface nif in GetPotentialNetworkInterfaces())
            {
                foreach (UnicastIPAddressInformation info in nif.GetIPProperties().UnicastAddresses)
                {
                    if (info.Address.AddressFamily == AddressFamily.InterNetworkV6 && info.Address.IsIPv6LinkLocal)
                    {
                        addresses.Add(info.Address);
                    }
                }
            }
            return addresses;
        }
    }
}
