using System;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.ServiceModel;
using TorriRa.Exceptions;
using TorriRa.Logging;
using TorriRa.Repository;
using TorriRa.Sdk;

namespace TorriRa.P2P
{
    /// <summary>
    /// Represents an outstanding query for other members of the PNRP mesh to process. 
    /// </summary>
    [System.Runtime.Serialization.DataContract(Namespace = "http://TorriRa.P2P")]
    public class QueryMessage : PeerMessage
    {
        /// <summary>
        /// The data member names are the wire contract; renaming them breaks exchange with peers
        /// running the existing contract.
        /// </summary>
        [System.Runtime.Serialization.DataMember(Name = "QueryId", IsRequired = true)]
        private readonly Guid _queryId;             // Query unique identifier.
        [System.Runtime.Serialization.DataMember(Name = "QueryStr", IsRequired = true)]
        private string _query;                      // Query that will be executed by other peers (SQL, SPARQL, etc.).
        [System.Runtime.Serialization.DataMember(Name = "QueryType", IsRequired = true)]
        private ContentType _queryType;             // Type of query being issued.
        [System.Runtime.Serialization.DataMember(Name = "QueryParams", IsRequired = false)]
        private Parameters _queryParams;            // Parameters to accompany query.
        
        /// <summary>
        /// Required default constructor.
        /// </summary>
        /// <remarks>Protected because custom classes should implement their own default 
        /// constructor, as the derived classes will be reconstructed via a deserializer.</remarks>
        protected QueryMessage() {}

        /// <summary>
        /// Constructor that creates a new outstanding query message.
        /// </summary>
        /// <param name="query">The query that will be executed by other peers.</param>
        /// <param name="queryParams">Parameters that will be used to assist the execution of the query (for SQL-based queries, 
        /// each of these parameters will be name-paired with the corresponding tokens in the query text).</param>
        public QueryMessage(Peer peer, ContentType queryType, string query, IParameters queryParams)
            : base(peer)
        {
            // A fresh identifier per query; it is the key under which the peer tracks this query
            // and under which cancellations are reported.
            _queryId = Guid.NewGuid();
            _query = query;
            _queryType = queryType;
            // Only a concrete Parameters instance is kept; any other IParameters implementation
            // becomes null here, so a query with custom parameters is sent without them.
            _queryParams = queryParams as Parameters;

            // The query is registered with the peer before it is ever sent, so its lifetime timer
            // starts at construction, not at send time.
            Peer.LOGGER.InfoFormat("Unsent query {0} was created", this.QueryIdentifier);

            // Wire up the outstanding query.
            peer.AddPendingQuery(this);
        }

        /// <summary>
        /// Stable for the life of the object and after deserialization, since the field is readonly
        /// and set only here.
        /// </summary>
        public Guid QueryIdentifier
        {
            get { return _queryId; }
        }

        public string Query
        {
            get { return _query; }
        }

        public ContentType QueryType
        {
            get { return _queryType; }
        }

        public IParameters QueryParameters
        {
            get { return _queryParams; }
        }

        /// <summary>
        /// Returns the raw query text, which may be null if the message was built without one.
        /// </summary>
        public override string ToString()
        {
            return Query;
        }
    }

    /// <summary>
    /// Represents an outstanding query.
    /// </summary>
    internal sealed class PendingQuery
    {
        private readonly Peer _peer;                            // Pending query peer.
        private readonly PendingQueries _pendingQueries;        // Original pending queries list
        private readonly QueryMessage _queryMessage;            // Original query message.
        private readonly System.Timers.Timer _timer;            // Timeout timer.

        // State of the outbound query.
        private System.Collections.Generic.Dictionary<Guid, IncomingTransferStream> _pendingTransfers;     // Pending transfers that will receive requested content.
        private bool _IsSent;                                   // Whether the query was sent yet.
        private TransferReceivedHandler _TransferReceivedCallback;
        private QueryCancelledHandler _QueryCancelledCallback;

        /// <summary>
        /// Hidden so that every instance has a peer, a container and a message; copying is not
        /// supported.
        /// </summary>
        private PendingQuery() {}
        private PendingQuery(PendingQuery query) {}

        /// <summary>
        /// Constructor for a pending query.
        /// </summary>
        /// <param name="peer"></param>
        /// <param name="pendingQueries"></param>
        /// <param name="queryMessage"></param>
        internal PendingQuery(Peer peer, PendingQueries pendingQueries, QueryMessage queryMessage)
        {
            // Peer and container are not checked, but a null peer fails at the timer interval
            // below.
            if (queryMessage == null)
                throw new ArgumentNullException();

            _peer = peer;
            _pendingQueries = pendingQueries;
            _queryMessage = queryMessage;
            _timer = new System.Timers.Timer();
            // The expiry fires once; after it the query is cancelled and removed, so there is
            // nothing to repeat.
            _timer.AutoReset = false; // Do this only once.
            // A zero or negative QueryLifetime makes the Timer setter throw, so the peer must
            // supply a positive lifetime.
            _timer.Interval = _peer.QueryLifetime.TotalMilliseconds;
            _timer.Elapsed += new System.Timers.ElapsedEventHandler(_timer_Elapsed);
            _timer.Start();
        }

        /// <summary>
        /// Cancels a query.
        /// </summary>
        internal void Cancel()
        {
            Peer.LOGGER.InfoFormat("Query {0} was cancelled", _queryMessage.QueryIdentifier);
            this.CancelCore();
        }

        /// <summary>
        /// Cancels the query.
        /// </summary>
        private void CancelCore()
        {
            // Stopping first keeps the expiry handler from cancelling a second time while this
            // cancellation runs; an elapse already in flight can still run.
            _timer.Stop();
            // The container is shared with other threads adding and removing queries, so removal
            // is taken under its lock.
            lock (_pendingQueries)
            {
                _pendingQueries.Remove(_queryMessage.QueryIdentifier);
            }

            // Transfers exist only after PrepareToSend, so an unsent query has nothing to dispose.
            if (_pendingTransfers != null)
            {
                lock (_pendingTransfers)
                {
                    foreach (IncomingTransferStream stream in _pendingTransfers.Values)
                    {
                        stream.Dispose();
                    }
                    _pendingTransfers.Clear();
                }
            }

            // Alert subscribers that the query has been cancelled.
            if (_QueryCancelledCallback != null)
            {
                // Subscribers are notified after all partial streams are disposed, so they never
                // see half-received content.
                _QueryCancelledCallback(_queryMessage.QueryIdentifier);
            }
        }

        /// <summary>
        /// Adds a packet.
        /// </summary>
        /// <param name="packet"></param>
        internal void AddPacket(BinaryMessagePacket packet)
        {
            // This is called by an arbitrary thread, so we must sync up.
            IncomingTransferStream stream = null;
            // AddPacket needs PrepareToSend to have run; before that the dictionary is null and
            // locking on it throws.
            lock (_pendingTransfers)
            {
                if (!_pendingTransfers.TryGetValue(packet.TransferId, out stream))
                {
                    stream = new IncomingTransferStream(packet);
                    _pendingTransfers.Add(packet.TransferId, stream);
                }
            }

            bool completed;
            // Writing happens outside the lock so one slow stream does not block packets of other
            // transfers.
            stream.Write(packet, out completed);
            if (completed)
            {
                // This is called by an arbitrary thread, so we must sync up.
                lock (_pendingTransfers)
                {
                    // The finished transfer is removed before the callback, so a late duplicate
                    // packet with the same id starts a new stream instead of writing to the
                    // delivered one.
                    _pendingTransfers.Remove(packet.TransferId);
                }

                stream.Flush();
                // Rewound so the receiver reads the content from its start.
                stream.Position = 0;
                if (_TransferReceivedCallback != null)
                    _TransferReceivedCallback(packet.MessageOwner, packet.RequestId, packet.TransferId, packet.PacketContentType, stream);
            }
        }

        /// <summary>
        /// Prepares a pending query to send.
        /// </summary>
        /// <param name="TransferReceivedCallback"></param>
        /// <param name="QueryCancelledCallback"></param>
        internal void PrepareToSend(TransferReceivedHandler TransferReceivedCallback, QueryCancelledHandler QueryCancelledCallback)
        {
            // A query may be prepared only once; a second call would replace the callbacks and
            // drop any transfers in progress.
            if (_IsSent)
                throw new Communications.CommunicationException("Communications.Error.PrepareToSendQueryTwice",
                    _queryMessage.QueryIdentifier);

            _IsSent = true;
            _TransferReceivedCallback = TransferReceivedCallback;
            _QueryCancelledCallback = QueryCancelledCallback;
            _pendingTransfers = new System.Collections.Generic.Dictionary<Guid, IncomingTransferStream>();

            // Kick off another, unofficial timeout.
            _timer.Stop();
            // Restarting gives the query a full lifetime measured from the moment of sending
            // rather than from creation.
            _timer.Start();
        }

        #region Event Handlers
        /// <summary>
        /// Raised when this query has expired.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void _timer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            // Runs on a thread-pool thread, in parallel with AddPacket calls.
            LOGGER.InfoFormat("Query {0} has expired", _queryMessage.QueryIdentifier.ToString());
            this.CancelCore();
        }
        #endregion

        private static readonly ILogger LOGGER = BusinessLayer.SDK.GetLogger(typeof(PendingQuery));
    }

    /// <summary>
    /// Pending queries container.
    /// </summary>
    internal sealed class PendingQueries : System.Collections.Generic.Dictionary<Guid, PendingQuery>
    {
        /// <summary>
        /// Cancels all pending queries.
        /// </summary>
        public void CancelAll()
        {
            // Cancel removes each query from this dictionary, so the values are copied first to
            // avoid changing the collection while enumerating it.
            System.Collections.Generic.List<PendingQuery> queries;
            // Cancel locks this same object again; the lock is re-entrant, so taking it here does
            // not deadlock.
            lock (this)
            {
                queries = new System.Collections.Generic.List<PendingQuery>(this.Values);
                foreach (PendingQuery query in queries)
                {
                    query.Cancel();
                }
                queries.Clear();
                queries = null;
                // Clears anything left in case a query's key no longer matched its entry.
                this.Clear();
            }
        }
    }
}
