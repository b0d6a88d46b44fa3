/*
 * Logs each asynchronous WCF exception it receives. If the peer is still opening, it closes the
 * peer on a thread-pool thread.
 */
using System;
using System.Threading;
using System.ServiceModel;
using System.ServiceModel.Dispatcher;
using TorriRa.Logging;
using TorriRa.BusinessLayer;

namespace TorriRa.P2P
{
    class AsyncExceptionHandler : ExceptionHandler
    {
        private static ILogger LOGGER = SDK.GetLogger("P2P.AsyncExceptionHandler");
        Peer _peer;
        internal AsyncExceptionHandler(Peer peer)
        {
            _peer = peer;
        }
        public override bool HandleException(Exception exception)
        {
            LOGGER.Error("An asynchronous WCF exception was detected", exception);
            // Returning false while the peer is opening tells WCF the exception was not handled.
            // In every other state, returning true marks it handled.
            if (_peer.State == CommunicationState.Opening)
            {
                // Close runs on a pool thread instead of inside this exception callback.
                System.Threading.ThreadPool.QueueUserWorkItem((a) => 
                    {
                        _peer.Close();
                    });
                return false;
            }
            return true;
        }
    }
    
}
