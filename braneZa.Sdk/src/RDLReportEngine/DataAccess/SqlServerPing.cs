/*
 * Checks whether a SQL Server host, and optionally a named instance, answers on UDP port 1434.
 * PingMachine resolves the host to its first IPv4 address, posts a receive, sends a one-byte
 * request and waits up to five seconds. OnReceive runs as the socket callback, parses the reply
 * and records whether the instance matched, then signals _resultsReadyEvent. All per-call state
 * lives in instance fields, so calls on one instance share the buffer, the endpoint and the flags.
 */
using System;
using System.Text;
using System.Net;
using System.Net.Sockets;
using System.Threading;

using TorriRa.Logging;

namespace TorriRa.RDLReportEngine.DataAccess {
    class SqlServerPing : IServerPing {
        private static ILogger LOGGER = LogManager.Instance.GetLogger(typeof(SqlServerPing));

        /// <summary>
        /// Passed by reference to BeginReceiveFrom and EndReceiveFrom, which fill in the sender's
        /// address.
        /// </summary>
        private EndPoint _clientEndPoint = new IPEndPoint(IPAddress.Any, 1434);

        private byte[] recbuf = new byte[64000];

        /// <summary>
        /// Set in OnReceive's finally block, so it is signalled whether parsing succeeds, fails, or
        /// the socket was already disposed.
        /// </summary>
        private ManualResetEvent _resultsReadyEvent = new ManualResetEvent(false);

        private string[] sql_response;

        private string _machinename;
        private string _instancename;
        private bool _instancenamefound;

        private void OnReceive(IAsyncResult ar) {
            try {
                Socket s = (Socket)ar.AsyncState;
                try {
                    int size = s.EndReceiveFrom(ar, ref _clientEndPoint);

                    // result format
                    //
                    // http://msdn.microsoft.com/en-us/library/cc219745(PROT.10).aspx

                    sql_response = Encoding.ASCII.GetString(recbuf, 3, size - 3).Replace(";;", "\n;").Split(";".ToCharArray());

                    // The reply's first three bytes are skipped and the rest is split on
                    // semicolons; field index 3 is read as the instance name, and replies with
                    // fewer than four fields leave the flag unchanged.
                    if (sql_response.Length > 3) {
                        string instanceFromServer = sql_response[3];

                        // With no instance requested, a match means the server reported an empty
                        // instance name; otherwise the names are compared ignoring case.
                        if (_instancename == null) {
                            if (string.IsNullOrEmpty(instanceFromServer)) {
                                _instancenamefound = true;
                            }
                        }
                        else {
                            _instancenamefound = instanceFromServer.Equals(_instancename, StringComparison.OrdinalIgnoreCase);
                        }
                    }
                }
                catch (SocketException se) {
                    LOGGER.Warn(string.Format("Server [{0}] is refusing connections", _machinename), se);
                    _instancenamefound = true;
                }
                catch (ObjectDisposedException) {
                }
            }
            finally {
                _resultsReadyEvent.Set();
            }
        }

        /// <summary>
        /// Splits "host\instance": "srv\SQLEXPRESS" gives host srv and instance SQLEXPRESS, while
        /// "srv" gives a null instance.
        /// </summary>
        public ServerPingResult PingMachine(string hostName) {
            string[] data = hostName.Split('\\');
            string host = data[0];
            string instance = data.Length > 1 ? data[1] : null;

            return PingMachine(host, instance);
        }

        public ServerPingResult PingMachine(string hostName, string instanceName) {
            // "(local)" and "." are rewritten to localhost before DNS resolution.
            if (string.Equals(hostName, "(local)", StringComparison.InvariantCultureIgnoreCase)
                || string.Equals(hostName, ".", StringComparison.InvariantCultureIgnoreCase)) {
                hostName = "localhost";
            }
            _machinename = hostName;
            _instancename = instanceName;

            _instancenamefound = false;

            // Reset before the receive is posted, so a signal left by an earlier call cannot end
            // this call's wait.
            _resultsReadyEvent.Reset();

            bool bResult = false;

            try {
                IPHostEntry hostEntry = Dns.GetHostEntry(_machinename);

                IPAddress ipv4Address = null;
                foreach (IPAddress address in hostEntry.AddressList) {
                    if (address.AddressFamily == AddressFamily.InterNetwork) {
                        ipv4Address = address;
                        break;
                    }
                }
                // A host with only IPv6 addresses gives NotSure rather than NotFound.
                if (ipv4Address == null) {
                    return ServerPingResult.NotSure;
                }

                using (Socket s = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp)) {
                    s.Bind(new IPEndPoint(IPAddress.Any, 0));

                    // Posted before SendTo, so a fast reply is not missed.
                    IAsyncResult ar = s.BeginReceiveFrom(recbuf, 0, recbuf.GetLength(0), SocketFlags.None, ref _clientEndPoint, OnReceive, s);

                    byte[] sendData = {
                                          2
                                      };

                    EndPoint endPoint = new IPEndPoint(ipv4Address, 1434);

                    s.SendTo(sendData, endPoint);

                    // bResult becomes true once the receive completes within five seconds. On a
                    // timeout the using block disposes the socket, and the pending callback then
                    // ends in the ObjectDisposedException that OnReceive swallows.
                    bResult = ar.AsyncWaitHandle.WaitOne(5 * 1000, false);
                    if (bResult) {
                        // Waits for OnReceive to finish parsing before the socket is disposed.
                        _resultsReadyEvent.WaitOne();
                    }
                }
            }
            catch (Exception ex) {
                // DNS or socket failures, including a host that cannot be resolved, give NotFound.
                LOGGER.Info(string.Format("ping failed for [{0}]", _machinename), ex);
                return ServerPingResult.NotFound;
            }

            if (bResult) {
                LOGGER.Info(string.Format("ping successful for [{0}]", _machinename));
                return ServerPingResult.Found;
            }
            LOGGER.Info(string.Format("ping failed for [{0}]", _machinename));
            return ServerPingResult.NotFound;
        }
    }
}
