/*
 * Declares a three-valued ping result and a contract that checks a host, optionally with an
 * instance name.
 */
using System.Net.Sockets;

namespace TorriRa.RDLReportEngine.DataAccess
{
    enum ServerPingResult
    {
        Found,
        NotFound,
        NotSure
    }

    interface IServerPing
    {
        ServerPingResult PingMachine(string hostName);
        ServerPingResult PingMachine(string hostName, string instanceName);
    }
}
