/*
 * Query results that are enumerable and change-notifying, guarded by an exposed ReaderWriterLock,
 * indexed by Guid, countable and cancellable, with a QueryExpired event.
 */
using System;
using System.Threading;
using System.Collections.Specialized;
using System.Collections.Generic;

namespace TorriRa.BusinessLayer.Repository
{
    public interface IQueryResults : IEnumerable<IQueryResult>, INotifyCollectionChanged
    {
        ReaderWriterLock CollectionLock { get; }
        IQueryResult this[Guid key] { get; }
        int Count { get; }
        void Cancel();
        event QueryExpiredEventHandler QueryExpired;
    }
}
