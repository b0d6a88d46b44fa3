using System;
using System.Net;
using TorriRa.Logging;

namespace TorriRa.Sdk
{
    /// <summary>
    /// Class with communication utilities.
    /// </summary>
    public class CommunicationUtils
    {
        private static ILogger LOGGER = LogManager.Instance.GetLogger(typeof(CommunicationUtils));

        /// <summary>
        /// Verifies whether we can resolve serverName to an ip.
        /// </summary>
        /// <param name="serverName">Server name to resolve to ip</param>
        /// <returns>whether the name can be resolved in an ip through a dns going through throughout the network or whether this host is connected with the network</returns>
        public static Boolean CanResolveName2IP(String serverName)
        {
            // A null or empty name returns false without a lookup or a log entry.
            if (String.IsNullOrEmpty(serverName))
                return false;
            Boolean result = false;
            // Only whether the lookup throws matters, because the returned entry is never
            // inspected. Any exception counts as unresolved and is logged as a warning. The
            // outcome is logged at Info level on every path past the empty check.
            try
            {
                IPHostEntry hostEntry = Dns.GetHostEntry(serverName);
                result = true;
            }
            catch (Exception e)
            {
                LOGGER.Warn("GetHostEntry", e);
            }
            finally
            {
                if (LOGGER.IsInfoEnabled)
                {
                    LOGGER.Info(String.Format("Dnslookup {0}, result: {1}", serverName, result));
                }
            }
            return result;
        }
    }
}
