/*
 * Collects the results of one query as they arrive from its targets, keyed by each object's
 * Original Guid, and reports newly added results through CollectionChanged. The constructor
 * subscribes to the query's result and expiry events and starts execution; in synchronous mode it
 * blocks until every expected target has reported or the query expires. Later batches for a known
 * Guid update the existing QueryResult instead of adding an entry.
 */
namespace TorriRa.SemanticEngine
{
    using System;
    using System.Collections.Generic;
    using System.Collections.Specialized;
    using System.Threading;
    using System.Runtime.CompilerServices;
    using TorriRa.BusinessLayer.Repository;
    using TorriRa.Repository;

    public class QueryResults : IQueryResults, IEnumerable<IQueryResult>, System.Collections.IEnumerable, INotifyCollectionChanged
    {
        /// <summary>
        /// Guards resultSet during AppendResults; Keys, Count, the indexer and the enumerators do
        /// not take it themselves, so readers can take a reader lock through CollectionLock.
        /// </summary>
        ReaderWriterLock _collectionLock = new ReaderWriterLock();

        Dictionary<Guid, IQueryResult> resultSet = new Dictionary<Guid,IQueryResult>();

        /// <summary>
        /// Number of result batches still expected; each QueryResultsHandler call counts it down by
        /// one.
        /// </summary>
        int _nTargets;

        IQuery _query;

        bool _cancelled;

        internal QueryResults(IQuery query, bool async, int nTargets, NotifyCollectionChangedEventHandler handler)
        {
            _query = query;

            _nTargets = nTargets;
            if (handler != null)
                CollectionChanged += handler;

            query.QueryResults += new QueryEventHandler(QueryResultsHandler);
            query.QueryExpires += new QueryEventHandler(QueryExpiresHandler);

            // BeginExecute is called while holding the monitor, so a handler's PulseAll cannot run
            // before Monitor.Wait releases it and the wake-up is not lost. With nTargets 0 nothing
            // is awaited; with nTargets 3 the constructor returns after the third result batch or
            // on expiry.
            lock (this)
            {
                bool waitForResults = _nTargets > 0;
                query.BeginExecute();
                if (!async)
                {
                    if (waitForResults)
                        Monitor.Wait(this);
                }
            }
        }

        public ICollection<Guid> Keys { get { return resultSet.Keys; } }
        public ReaderWriterLock CollectionLock { get { return _collectionLock; } }
        public int Count { get { return resultSet.Values.Count; } }

        public IQueryResult this[Guid key]
        {
            get
            {
                return resultSet[key];
            }
        }

        /// <summary>
        /// Stops the query and makes later AppendResults calls do nothing; results already
        /// collected remain.
        /// </summary>
        public void Cancel()
        {
            if (_query != null)
            {
                _query.EndExecute();
                _cancelled = true;
            }
        }

        System.Collections.Generic.IEnumerator<IQueryResult> System.Collections.Generic.IEnumerable<IQueryResult>.GetEnumerator()
        {
            return resultSet.Values.GetEnumerator();
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return resultSet.Values.GetEnumerator();
        }


        private QueryExpiredEventHandler queryExpired;
        public event QueryExpiredEventHandler QueryExpired
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                queryExpired = (QueryExpiredEventHandler)Delegate.Combine(queryExpired, value);
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                queryExpired = (QueryExpiredEventHandler)Delegate.Remove(queryExpired, value);
            }
        }

        private NotifyCollectionChangedEventHandler collectionChanged;
        public event NotifyCollectionChangedEventHandler CollectionChanged
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                collectionChanged = (NotifyCollectionChangedEventHandler)Delegate.Combine(collectionChanged, value);
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                collectionChanged = (NotifyCollectionChangedEventHandler)Delegate.Remove(collectionChanged, value);
            }
        }

        internal void AppendResults(IRepositoryObjectCollection objs)
        {
            if (!_cancelled)
            {
                List<IQueryResult> newResults = new List<IQueryResult>();
                CollectionLock.AcquireWriterLock(Timeout.Infinite);
                try
                {
                foreach (IRepositoryObject obj in objs)
                {
                    if (!resultSet.ContainsKey(obj.Original))
                    {
                        // create and add new result
                        QueryResult result = new QueryResult(obj);
                        resultSet[obj.Original] = result;
                        newResults.Add(result);
                    }
                    else
                    {
                        // find old result, select most recent semantic element, and add into queryresult
                        ((QueryResult)resultSet[obj.Original]).Append(obj);
                    }
                }
                }
                finally
                {
                    CollectionLock.ReleaseWriterLock();
                }

                // Only results created in this batch are reported, and the event fires even when
                // the batch added none; updates to existing entries are signalled by each
                // QueryResult's own PropertyChanged instead.
                if (collectionChanged != null)
                    collectionChanged(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, newResults));
            }
        }

        internal void Expire()
        {
            if (queryExpired != null)
                queryExpired(this);
        }

        private void QueryResultsHandler(object sender, QueryEventArgs e)
        {
            AppendResults(e.Objs);

            if (--_nTargets == 0)
            {
                // wake up control thread on SyncQuery
                lock (this)
                {
                    Monitor.PulseAll(this);
                }
            }
        }

        /// <summary>
        /// Expiry raises QueryExpired and also wakes a synchronous constructor that is still
        /// waiting for outstanding targets.
        /// </summary>
        private void QueryExpiresHandler(object sender, QueryEventArgs e)
        {
            Expire();
            
            lock (this)
            {
                Monitor.PulseAll(this);
            }
        }
    }
}
