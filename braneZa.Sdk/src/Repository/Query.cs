/*
 * Runs one repository query against the local database, chosen peers (Target) or the local
 * database plus the peer network (Federated), either asynchronously through the QueryResults,
 * QueryExpires and QueryError events or synchronously by waiting on those same events. A caller
 * sets the scope with SetLocalQuery, SetTargetedQuery or SetFederatedQuery, fills
 * ParameterCollection and RetrieveSignedObjectsOnly, then calls BeginExecute or ExecuteSync once;
 * CheckForErrors rejects a second run. The synchronous paths subscribe the Query_* handlers, which
 * collect event args in StreamResults and pulse its monitor so the waiting thread can combine or
 * return them. Remote answers come in through _peer_TransferReceived, which hands the stream to
 * NotifyResults or NotifyError. _contentType is shared state: it starts as the requested kind and
 * is switched to ContentType.Error when an error arrives, which changes how the waiting thread
 * returns.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using TorriRa.P2P;
using System.ServiceModel;
using System.Xml;
using System.IO;
using System.Data.SqlClient;
using System.Threading;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using log4net;
using TorriRa.Logging;

namespace TorriRa.Repository
{
    internal class Query : IQuery
    {
        public event QueryEventHandler QueryResults;
        public event QueryEventHandler QueryExpires;
        public event QueryEventHandler QueryError;

        private static ILogger LOGGER = BusinessLayer.SDK.GetLogger(typeof(Query));
        /// <summary>
        /// The constructor maps these to a ContentType; Error has no mapping of its own and falls
        /// to the default branch, giving RepoDBQuery.
        /// </summary>
        public enum QueryResultType
        {
            RepositoryObject,
            Meta,
            File,
            Error
        }

        /// <summary>
        /// Set by ExecuteSync and BeginExecute right after CheckForErrors passes, so a second
        /// execution of the same instance throws ArgumentException.
        /// </summary>
        private bool _hasBeenExecuted = false;
        private Peer _peer = null;
        /// <summary>
        /// Starts as Local in the constructor and changes only through the SetLocalQuery,
        /// SetTargetedQuery and SetFederatedQuery methods.
        /// </summary>
        private BusinessLayer.Repository.QueryType _queryType;
        /// <summary>
        /// Chosen from the result type in the constructor, but Query_QueryResults and
        /// Query_QueryError overwrite it with ContentType.Error; the synchronous paths read it
        /// after waking to decide whether to throw, and NotifyResults ignores later results once it
        /// is Error.
        /// </summary>
        private ContentType _contentType;
        private Guid _queryId;
        private Parameters _parameters;
        private string _queryString;
        private bool _signedObjectsOnly = false;

        /// <summary>
        /// The same dictionary is handed to every RepositoryObjects built from remote results of
        /// this query; the 100 is only an initial capacity.
        /// </summary>
        private Dictionary<System.Guid, object> _receivedObjectIds = null;

        public Query(Peer peer, string queryString, QueryResultType queryResult)
        {
            _peer = peer;
            _queryString = queryString;
            _receivedObjectIds = new Dictionary<Guid, object>(100);
            _queryType = BusinessLayer.Repository.QueryType.Local;
            _queryId = Guid.NewGuid();

            switch (queryResult)
            {
                case QueryResultType.RepositoryObject:
                    _contentType = ContentType.RepoDBQuery;
                    break;
                case QueryResultType.Meta:
                    _contentType = ContentType.RepoMetaQuery;
                    break;
                case QueryResultType.File:
                    _contentType = ContentType.RepoFileQuery;
                    break;
                default:
                    _contentType = ContentType.RepoDBQuery;
                    break;
            }
        }

        /// <summary>
        /// Counts answers in Target mode (Query_QueryResults counts only then, Query_QueryError
        /// counts always); compared with _targets.Count to wake the waiting thread, and zero after
        /// waking makes SendTargetQuery return null.
        /// </summary>
        private int _reposReturned = 0;
        private LinkedList<QueryEventArgs> _syncEvents;
        /// <summary>
        /// Created on first read; the list is also the monitor the synchronous paths wait on.
        /// Query_QueryExpires and Query_QueryError pulse _syncEvents directly, which is the same
        /// object only because they read this property first.
        /// </summary>
        protected LinkedList<QueryEventArgs> StreamResults
        {
            get
            {
                if (_syncEvents == null)
                {
                    _syncEvents = new LinkedList<QueryEventArgs>();
                }
                return _syncEvents;
            }
        }

        /// <summary>
        /// Builds a new SqlCommand on each call, with no connection set, from the possibly
        /// restricted query text and a SqlParameter per entry in ParameterCollection; reading that
        /// property creates an empty list when none was added.
        /// </summary>
        private SqlCommand BuildQueryCommand()
        {
            SqlCommand sqlCmd = new SqlCommand(GetRestrictedQueryString());
            foreach (Parameter p in ParameterCollection)
            {
                sqlCmd.Parameters.Add(new  SqlParameter(p.ParameterName, p.Value));
            }
            return sqlCmd;
        }

        /// <summary>
        /// Used only by the synchronous paths; these handlers turn the events into list entries and
        /// monitor pulses for the thread blocked in Monitor.Wait.
        /// </summary>
        private void AddHandlersForSyncCall()
        {
            this.QueryExpires += new QueryEventHandler(Query_QueryExpires);
            this.QueryResults += new QueryEventHandler(Query_QueryResults);
            this.QueryError += new QueryEventHandler(Query_QueryError);
        }

        private ICollection<Guid> _targets = null;
        /// <summary>
        /// Validates the scope and content type before execution: local file queries, federated
        /// file or meta queries, and targeted file queries without exactly one target other than
        /// this repository all throw ArgumentException; targeted DB and meta queries are not
        /// checked here.
        /// </summary>
        private void CheckForErrors()
        {
            if (_hasBeenExecuted)
                throw new ArgumentException("Query already has been executed");
            if (_queryType == BusinessLayer.Repository.QueryType.Local)
            {
                if (_contentType == ContentType.RepoFileQuery)
                {
                    throw new ArgumentException("Cannot retrieve a file from the local repo");
                }
            }
            else if (_queryType == BusinessLayer.Repository.QueryType.Target)
            {
                if (_contentType == ContentType.RepoFileQuery)
                {
                    if (_targets == null)
                        throw new ArgumentException("No targets specified");
                    if (_targets.Count == 0)
                        throw new ArgumentException("No targets specified");
                    if (_targets.Count > 1)
                        throw new ArgumentException("Only 1 target is supported for file transfer");
                    if (_targets.Contains(RepositoryFactory.GetInstance().RepositoryId))
                        throw new ArgumentException("Cannot specify the current repo as a target");
                }
            }
            else if (_queryType == BusinessLayer.Repository.QueryType.Federated)
            {
                if(_contentType == ContentType.RepoFileQuery)
                    throw new ArgumentException("Federatred queries are not supported for file transfers");
                if (_contentType == ContentType.RepoMetaQuery)
                    throw new ArgumentException("Federated queries are not supported for Meta queries");
            }
        }

        /// <summary>
        /// Uses the first result's collection as the accumulator and appends the objects of every
        /// later result to it, so that collection is changed in place; for results holding 2, 0 and
        /// 3 objects the first collection ends with 5. With no results an empty RepositoryObjects
        /// for the current repository is returned.
        /// </summary>
        private QueryEventArgs CombineRepositoryObjectCollections(LinkedList<QueryEventArgs> streamResults)
        {
            if(streamResults.Count == 0)
                 return new QueryEventArgs(RepositoryFactory.GetInstance().RepositoryId, _queryId, new RepositoryObjects(RepositoryFactory.GetInstance().RepositoryId));

            BusinessLayer.Repository.IRepositoryObjectCollection consolidatedRepoObjs = streamResults.First.Value.Objs;
            LinkedList<QueryEventArgs>.Enumerator lnkListEnumerator = streamResults.GetEnumerator();
            // Steps past the first entry, since its collection is the accumulator itself.
            lnkListEnumerator.MoveNext();
            while (lnkListEnumerator.MoveNext())
            {
                BusinessLayer.Repository.IRepositoryObjectCollection currentRepoObjs = lnkListEnumerator.Current.Objs;
                foreach (BusinessLayer.Repository.IRepositoryObject currentRepoObj in currentRepoObjs)
                {
                    consolidatedRepoObjs.Add(currentRepoObj);
                }
            }
            return new QueryEventArgs(RepositoryFactory.GetInstance().RepositoryId, _queryId, consolidatedRepoObjs);
        }


        /// <summary>
        /// Dispatches on _queryType to the blocking send methods; any exception is logged as a
        /// warning and rethrown unchanged, and null comes back only if the type matches none of the
        /// three branches.
        /// </summary>
        internal QueryEventArgs ExecuteSync()
        {
            CheckForErrors();
            _hasBeenExecuted = true;

            if (LOGGER.IsInfoEnabled)
                LOGGER.Info("ExecuteSync:  _queryType = " + _queryType.ToString() + ", _contentType = " + _contentType.ToString() + ", queryId = " + _queryId.ToString() + ", queryString = " + QueryString);

            try
            {
                if (_queryType == BusinessLayer.Repository.QueryType.Local)
                {
                    return SendLocalQuery();
                }
                else if (_queryType == BusinessLayer.Repository.QueryType.Target)
                {
                    return SendTargetQuery();
                }
                else if (_queryType == BusinessLayer.Repository.QueryType.Federated)
                {
                    return SendFederatedQuery();
                }
            }
            catch (Exception ex)
            {
                LOGGER.Warn("ExecuteSync: Exception occured while sending query", ex);
                throw;
            }
            return null;
        }

        /// <summary>
        /// Returns the MessageOwner of the first online peer whose FriendlyName matches repoName,
        /// ignoring case with the invariant culture; when no online peer matches, ArgumentException
        /// is thrown.
        /// </summary>
        private Guid GetPeerGuidFromName(string repoName)
        {
            Peer peer = Peer.GetInstance();
            ContactInfo contactInfo = null;
            ContactInfo[] connectedPeers = peer.OnlinePeers.ContactInfoList;
            for (int i = 0; i < connectedPeers.Length; i++)
            {
                if (connectedPeers[i].FriendlyName.Equals(repoName, StringComparison.InvariantCultureIgnoreCase))
                {
                    contactInfo = connectedPeers[i];
                    return contactInfo.MessageOwner;
                }
            }
            throw new ArgumentException("Couldn't find repo");
        }

        /// <summary>
        /// Splits _targets into the local repository and the rest: for targets {local, A, B} it
        /// returns true with newTargets {A, B}; for {A} it returns false with {A}.
        /// </summary>
        private bool GetRemoteRepos(out ICollection<Guid> newTargets)
        {
            bool retVal = false;
            Guid localRepoId = RepositoryFactory.GetInstance().RepositoryId;
            List<Guid> lstGuids = new List<Guid>(10);

            foreach (Guid targetId in _targets)
            {
                if (targetId == localRepoId)
                {
                    retVal = true;
                }
                else
                {
                    lstGuids.Add(targetId);
                }
            }
            newTargets = lstGuids;
            return retVal;
        }

        #region SendAsyncQuery Functions
        /// <summary>
        /// Each raise helper does nothing when no handler is subscribed; the overloads differ only
        /// in which payload the QueryEventArgs carries.
        /// </summary>
        private void RaiseEvent_OnQueryExpires()
        {
            if (QueryExpires != null)
                QueryExpires(this, new QueryEventArgs(Guid.Empty, _queryId));
        }
        private void RaiseEvent_OnQueryResults(System.Guid sourcePeer, BusinessLayer.Repository.IRepositoryObjectCollection objs)
        {
            if (QueryResults != null)
                QueryResults(this, new QueryEventArgs(sourcePeer, _queryId, objs));
        }
        private void RaiseEvent_OnQueryResults(System.Guid sourcePeer, System.Xml.XmlReader reader)
        {
            if (QueryResults != null)
                QueryResults(this, new QueryEventArgs(sourcePeer, _queryId, reader));
        }
        private void RaiseEvent_OnQueryResults(System.Guid sourcePeer, System.IO.Stream fileStream)
        {
            if (QueryResults != null)
                QueryResults(this, new QueryEventArgs(sourcePeer, _queryId, fileStream));
        }
        private void RaiseEvent_OnQueryError(System.Guid sourcePeer, RepositoryException e)
        {
            if (QueryError != null)
                QueryError(this, new QueryEventArgs(sourcePeer, _queryId, e));
        }

        /// <summary>
        /// The local database is always queried; when the peer connection is not Opened the local
        /// callback is told to raise QueryExpires after its results, because no remote answer will
        /// follow. Otherwise the query is sent to the peer network with no target list.
        /// </summary>
        private void SendFederatedAsyncQuery()
        {
            bool peerOffline = false;
            if (_peer.State != System.ServiceModel.CommunicationState.Opened)
                peerOffline = true;

            SendLocalAsyncQuery(peerOffline);

            if (!peerOffline)
            {
                QueryMessage p2pQueryRequest = new QueryMessage(_peer, _contentType, GetRestrictedQueryString(), _parameters);
                _peer.SendQuery(p2pQueryRequest, new TransferReceivedHandler(_peer_TransferReceived), new QueryCancelledHandler(_peer_QueryCancelled));
            }
        }

        /// <summary>
        /// The lock is held while sending so the Query_* handlers, which also lock the list, cannot
        /// pulse before Monitor.Wait releases it. After waking, DB results are combined, an error
        /// is rethrown from the front of the list, and other content types return null.
        /// </summary>
        private QueryEventArgs SendFederatedQuery()
        {
            AddHandlersForSyncCall();
            LinkedList<QueryEventArgs> streamResults = StreamResults;
            lock (streamResults)
            {
                //SendFederatedAsyncQuery will raise exception if error occured
                SendFederatedAsyncQuery();

                // Woken by any PulseAll: expiry, an error, or all targets answered; unless targets
                // were set earlier, results alone never wake this wait.
                Monitor.Wait(streamResults);
            }

            if (_contentType == ContentType.RepoDBQuery)
            {
                return CombineRepositoryObjectCollections(streamResults);
            }
            else if (_contentType == ContentType.Error)
            {
                RepositoryException repoEx = streamResults.First.Value.Exception;
                throw repoEx;
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Starts an asynchronous query on the local database for DB or meta content, passing the
        /// flag along; the callbacks raise QueryExpires when the state's UserState is boolean true.
        /// For file content nothing is sent.
        /// </summary>
        private void SendLocalAsyncQuery(bool fireQueryExpiredEvent)
        {
            Repository repo = RepositoryFactory.GetLocalDBInstance();
            if (_contentType == ContentType.RepoDBQuery)
            {
                repo.QueryToDBAsync(BusinessLayer.Repository.QueryType.Local, BuildQueryCommand(), new RepoObjectsCallback(LocalRepoObjectsQueryCallBack), fireQueryExpiredEvent);
            }
            else if (_contentType == ContentType.RepoMetaQuery)
            {
                repo.MetaQueryToDBAsync(BusinessLayer.Repository.QueryType.Local, BuildQueryCommand(), new MetaQueryCallback(LocalMetaQueryCallback), fireQueryExpiredEvent);
            }
        }
        /// <summary>
        /// Raises either QueryError or QueryResults under the local repository id, then
        /// QueryExpires when the flag passed in was true, so a local-only query ends its event
        /// sequence with expiry.
        /// </summary>
        private void LocalRepoObjectsQueryCallBack(RepoQueryAsyncState queryState, RepositoryObjects results)
        {
            Repository repo = RepositoryFactory.GetLocalDBInstance();
            if (queryState.Exception != null)
            {
                RaiseEvent_OnQueryError(repo.RepositoryId, queryState.Exception);
            }
            else
            {
                RaiseEvent_OnQueryResults(repo.RepositoryId, results);
            }
            if (queryState.UserState != null && queryState.UserState is bool && (bool)queryState.UserState == true)
                RaiseEvent_OnQueryExpires();
        }
        /// <summary>
        /// Same order as the object callback; the XmlReader is passed on as received.
        /// </summary>
        private void LocalMetaQueryCallback(MetaQueryAsyncState queryState, System.Xml.XmlReader results)
        {
            Repository repo = RepositoryFactory.GetLocalDBInstance();
            if (queryState.Exception != null)
            {
                RaiseEvent_OnQueryError(repo.RepositoryId, queryState.Exception);
            }
            else
            {
                RaiseEvent_OnQueryResults(repo.RepositoryId, results);

            }
            if (queryState.UserState != null && queryState.UserState is bool && (bool)queryState.UserState == true)
                RaiseEvent_OnQueryExpires();
        }

        /// <summary>
        /// Blocking local query; file content never reaches here because CheckForErrors rejects
        /// local file queries, so the payload-free result covers only other content types.
        /// </summary>
        private QueryEventArgs SendLocalQuery()
        {
            Repository repo = RepositoryFactory.GetLocalDBInstance();
            if (_contentType == ContentType.RepoDBQuery)
            {
                BusinessLayer.Repository.IRepositoryObjectCollection results = repo.QueryToDB(BusinessLayer.Repository.QueryType.Local, BuildQueryCommand());
                return new QueryEventArgs(repo.RepositoryId, _queryId, results);
            }
            else if (_contentType == ContentType.RepoMetaQuery)
            {
                XmlReader results = repo.MetaQueryToDB(BusinessLayer.Repository.QueryType.Local, BuildQueryCommand());
                return new QueryEventArgs(repo.RepositoryId, _queryId, results);
            }
            return new QueryEventArgs(repo.RepositoryId, _queryId);
        }
        #endregion

        #region GetAsyncQuery Functions
        /// <summary>
        /// For targets {local} with the peer open, no remote targets remain, so the local query
        /// runs with expiry and nothing goes to the peer; for {A} with the peer closed, only the
        /// queued expiry runs, which still wakes a synchronous waiter.
        /// </summary>
        private void SendTargetAsyncQuery()
        {
            ICollection<Guid> remoteTargets;
            bool sendToLocal = GetRemoteRepos(out remoteTargets);

            //Peer not connected or there are no remote targets
            bool fireQueryExpiredEvent = false;
            if(_peer.State != System.ServiceModel.CommunicationState.Opened || remoteTargets.Count == 0)
                fireQueryExpiredEvent = true;

            if(sendToLocal)
                SendLocalAsyncQuery(fireQueryExpiredEvent);

            // Remote targets get the query only when the peer is open and at least one non-local
            // target exists.
            if(!fireQueryExpiredEvent)
                _peer.SendQuery(new QueryMessage(_peer, _contentType, GetRestrictedQueryString(), _parameters), remoteTargets, new TransferReceivedHandler(_peer_TransferReceived), new QueryCancelledHandler(_peer_QueryCancelled));

            if (sendToLocal == false && fireQueryExpiredEvent == true)
            {
                //Have to raise this event on a separate thread so that 
                //getResults does not receive this event while waiting on StreamResults monitor
                ThreadPool.QueueUserWorkItem(new WaitCallback(QueryExpiresThread));
            }

        }
        private void QueryExpiresThread(object state)
        {
            RaiseEvent_OnQueryExpires();
        }

        /// <summary>
        /// Callback from the peer layer for each transfer; a null stream is logged and dropped, and
        /// the incoming queryId is only logged, not compared with _queryId.
        /// </summary>
        void _peer_TransferReceived(Guid messageOwner, Guid queryId, Guid transferId, ContentType contentType, Stream transferContents)
        {
            if(LOGGER.IsInfoEnabled)
                LOGGER.Info("_peer_TransferReceived: Received message from " + messageOwner.ToString() + ", queryId = " + queryId.ToString());

            if (transferContents == null)
            {
                if (LOGGER.IsWarnEnabled)
                    LOGGER.Warn("_peer_TransferReceived: transferContents is null");
                return;
            }

            if (contentType == ContentType.Error)
            {
                NotifyError(messageOwner, transferContents);
            }
            else
            {
                NotifyResults(messageOwner, transferContents);
            }
            return;
        }

        /// <summary>
        /// A cancelled peer query is reported as expiry, which also wakes a synchronous waiter.
        /// </summary>
        void _peer_QueryCancelled(Guid queryId)
        {
            if(LOGGER.IsInfoEnabled)
                LOGGER.Info("_peer_QueryCancelled: queryId = " + queryId.ToString());
            
            RaiseEvent_OnQueryExpires();
        }

        /// <summary>
        /// Same locking as SendFederatedQuery; after waking, zero answers return null without
        /// cancelling the peer query, otherwise EndExecute cancels it before the result is chosen
        /// by content type.
        /// </summary>
        private QueryEventArgs SendTargetQuery()
        {
            AddHandlersForSyncCall();
            LinkedList<QueryEventArgs> streamResults = StreamResults;
            lock (streamResults)
            {
                SendTargetAsyncQuery();
                Monitor.Wait(streamResults);
            }

            if (_reposReturned == 0)
                return null;

            //Shutdown the sync query
            EndExecute();

            if (_contentType == ContentType.RepoDBQuery)
            {
                return CombineRepositoryObjectCollections(streamResults);
            }
            else if (_contentType == ContentType.RepoMetaQuery)
            {
                // Meta and file results are not merged; only the first answer in the list is
                // returned.
                return streamResults.First.Value;
            }
            else if (_contentType == ContentType.RepoFileQuery)
            {
                return streamResults.First.Value;
            }
            else if (_contentType == ContentType.Error)
            {
                // Query_QueryError inserts errors at the front of the list, so this is the first
                // error that arrived.
                RepositoryException repoEx = streamResults.First.Value.Exception;
                throw repoEx;
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Adds nothing to the list; it only wakes the waiting thread, which then returns whatever
        /// had been collected.
        /// </summary>
        void Query_QueryExpires(object sender, QueryEventArgs e)
        {
            LinkedList<QueryEventArgs> streamResults = StreamResults;
            lock (streamResults)
            {
                Monitor.PulseAll(_syncEvents);
            }
        }

        /// <summary>
        /// For targets {A, B}, the first result makes _reposReturned 1 and no pulse happens; the
        /// second makes it 2 and wakes the waiter. A local id in _targets is counted as well, since
        /// the local callback raises QueryResults too.
        /// </summary>
        void Query_QueryResults(object sender, QueryEventArgs e)
        {
            LinkedList<QueryEventArgs> streamResults = StreamResults;
            lock (streamResults)
            {
                streamResults.AddLast(e);
                if(_queryType == BusinessLayer.Repository.QueryType.Target)
                    _reposReturned++;

                //Server returned an exception while pushing out query results
                //Need to cancel any pending queries so we don't block forever
                if (e.Exception != null)
                {

                    _peer.CancelPendingQuery(e.QueryId);
                    _contentType = ContentType.Error;
                    Monitor.PulseAll(streamResults);

                }

                if (_targets != null && _targets.Count == _reposReturned)
                {
                    Monitor.PulseAll(streamResults);
                }

            }
        }
        /// <summary>
        /// Puts the error at the front so the waiting thread can throw it from First, counts it as
        /// an answer in any mode, and wakes the waiter at once.
        /// </summary>
        void Query_QueryError(object sender, QueryEventArgs e)
        {
            LinkedList<QueryEventArgs> streamResults = StreamResults;
            lock (streamResults)
            {
                streamResults.AddFirst(e);
                _reposReturned++;
                _contentType = ContentType.Error;
                Monitor.PulseAll(_syncEvents);
            }
        }
        #endregion

        #region interface methods
        /// <summary>
        /// Asynchronous entry point: a local query always ends with QueryExpires. Only
        /// RepositoryException is caught, logged and turned into a QueryError event under the local
        /// repository id; other exceptions propagate to the caller.
        /// </summary>
        public void BeginExecute()
        {
            CheckForErrors();
            _hasBeenExecuted = true;

            if (LOGGER.IsInfoEnabled)
                LOGGER.Info("BeginExecute:  _queryType = " + _queryType.ToString() + ", _contentType = " + _contentType.ToString() + ", queryId = " + _queryId + ", queryString = " + QueryString);
            try
            {
                if (_queryType == BusinessLayer.Repository.QueryType.Local)
                {
                    SendLocalAsyncQuery(true);
                }
                else if (_queryType == BusinessLayer.Repository.QueryType.Target)
                {
                    SendTargetAsyncQuery();
                }
                else if (_queryType == BusinessLayer.Repository.QueryType.Federated)
                {
                    SendFederatedAsyncQuery();
                }
            }
            catch (RepositoryException repoEx)
            {
                if(LOGGER.IsFatalEnabled)
                    LOGGER.Fatal("BeginExecute: Exception occured while sending query", repoEx);
                //Attach the exception to the event
                this.RaiseEvent_OnQueryError(RepositoryFactory.GetLocalDBInstance().RepositoryId, repoEx);
            }

        }

        /// <summary>
        /// Asks the peer to cancel any pending query with this id; local queries are not affected.
        /// </summary>
        public void EndExecute()
        {
            _peer.CancelPendingQuery(this.QueryId);
        }

        /// <summary>
        /// Created on first read so BuildQueryCommand and callers always get a list; peer messages
        /// are built from _parameters and get null when this was never read.
        /// </summary>
        public IParameters ParameterCollection
        {
            get
            {
                if (this._parameters == null)
                    _parameters = new Parameters();
                return _parameters;
            }
        }

        public Guid QueryId
        {
            get
            {
                return _queryId;
            }
        }
        public BusinessLayer.Repository.QueryType QueryType
        {
            get
            {
                return _queryType;
            }
        }
        public string QueryString
        {
            get
            {
                return _queryString;
            }
        }

        /// <summary>
        /// With RetrieveSignedObjectsOnly set, an XQuery exist test requiring a DS element under
        /// the InternalProps root is handed with the query text to Repository.InjectSQLIntoWhere;
        /// the result is used both for local SqlCommands and for messages to peers.
        /// </summary>
        private string GetRestrictedQueryString()
        {
            if (_signedObjectsOnly)
            {
                string restriction = @"(InternalProps.exist('/InternalProps/DS') = 1)";
                return Repository.InjectSQLIntoWhere(this.QueryString, restriction);
            }
            return this.QueryString;
        }

        public bool RetrieveSignedObjectsOnly
        {
            get
            {
                return _signedObjectsOnly;
            }
            set
            {
                _signedObjectsOnly = value;
            }
        }

        public void SetFederatedQuery()
        {
            _queryType = BusinessLayer.Repository.QueryType.Federated;
        }

        public void SetLocalQuery()
        {
            _queryType = BusinessLayer.Repository.QueryType.Local;
        }

        /// <summary>
        /// A null name falls back to Local; otherwise the name is resolved among online peers, and
        /// the Guid overload may still turn the query back to Local when that peer is this
        /// repository.
        /// </summary>
        public void SetTargetedQuery(string displayName)
        {
            if (displayName == null)
            {
                SetLocalQuery();
                return;
            }

            _queryType = BusinessLayer.Repository.QueryType.Target;

            Guid guid = GetPeerGuidFromName(displayName);
            SetTargetedQuery(guid);
        }

        /// <summary>
        /// Stores the given collection itself, so later changes by the caller affect
        /// CheckForErrors, GetRemoteRepos and the answer count in Query_QueryResults.
        /// </summary>
        public void SetTargetedQuery(ICollection<Guid> targets)
        {
            if (targets == null)
            {
                SetLocalQuery();
                return;
            }
            _queryType = BusinessLayer.Repository.QueryType.Target;
            _targets = targets;
        }
        /// <summary>
        /// An empty Guid or this repository's own id makes the query Local instead of targeted; any
        /// other id becomes a one-element target list.
        /// </summary>
        public void SetTargetedQuery(Guid target)
        {
            if (target == Guid.Empty || target == RepositoryFactory.GetInstance().RepositoryId)
            {
                _queryType = BusinessLayer.Repository.QueryType.Local;
                return;
            }
            LinkedList<Guid> targets = new LinkedList<Guid>();
            targets.AddLast(target);
            SetTargetedQuery(targets);
        }
        #endregion



        /// <summary>
        /// Restricts what the BinaryFormatter in NotifyError may create: only exception types,
        /// enums, Guid, ArrayList, SqlErrorCollection, SqlError and the internal list dictionary
        /// are resolved; any other type, or a name that does not resolve, throws
        /// SerializationException and fails the deserialization.
        /// </summary>
        private sealed class RepositoryExceptionBinder : SerializationBinder
        {
            public override Type BindToType(string assemblyName, string typeName)
            {
                Type type = Type.GetType(typeName + ", " + assemblyName, false);
                // An exception's Data dictionary and a SqlException's errors travel with it.
                if (type != null && (typeof(Exception).IsAssignableFrom(type) || type.IsEnum || type == typeof(Guid)
                    || type == typeof(ArrayList) || type == typeof(SqlErrorCollection) || type == typeof(SqlError)
                    || type.FullName.StartsWith("System.Collections.ListDictionaryInternal", StringComparison.Ordinal)))
                    return type;
                throw new SerializationException("Type not permitted in error content: " + typeName);
            }
        }

        /// <summary>
        /// Decodes a remote answer according to the current _contentType; once it has been switched
        /// to Error no branch matches and the stream is ignored.
        /// </summary>
        internal void NotifyResults(Guid messageOwner, Stream queryResult)
        {
            if (_contentType == ContentType.RepoDBQuery)
            {
                RepositoryObjects results = new RepositoryObjects(messageOwner, queryResult, _receivedObjectIds);
                RaiseEvent_OnQueryResults(messageOwner, results);
            }
            else if (_contentType == ContentType.RepoMetaQuery)
            {
                XmlReaderSettings settings = new XmlReaderSettings();
                // Fragment conformance lets the reader accept meta results with several top-level
                // elements.
                settings.ConformanceLevel = ConformanceLevel.Fragment;

                RaiseEvent_OnQueryResults(messageOwner, XmlReader.Create(queryResult, settings));
            }
            else if (_contentType == ContentType.RepoFileQuery)
            {
                RaiseEvent_OnQueryResults(messageOwner, queryResult);
            }
        }
        /// <summary>
        /// Rebuilds the remote RepositoryException from the binary stream and raises QueryError,
        /// which also wakes a synchronous waiter; a disallowed type or an exception that is not a
        /// RepositoryException makes this throw, and the failure is logged and rethrown to the peer
        /// callback.
        /// </summary>
        internal void NotifyError(Guid messageOwner, Stream transferContents)
        {
            //Received an exception from the remote repository
            //Need to convert it back to an exception
            try
            {


                BinaryFormatter bf = new BinaryFormatter();
                bf.Binder = new RepositoryExceptionBinder();
                RepositoryException repoEx = (RepositoryException)bf.Deserialize(transferContents);

                if(LOGGER.IsWarnEnabled)
                    LOGGER.Warn("NotifyError: Received exception from " + messageOwner.ToString() + " query string is " + repoEx.QueryString, repoEx);

                //Need to raise them again for the sync query case to wake up the thread that is waiting on the stream results
                RaiseEvent_OnQueryError(messageOwner, repoEx);
            }
            catch (Exception ex)
            {
                LOGGER.Error("NotifyError: Couldn't log exception from " + messageOwner.ToString(), ex);
                throw;
            }
        }

    }
}
