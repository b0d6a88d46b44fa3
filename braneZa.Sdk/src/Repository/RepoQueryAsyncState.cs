/*
 * Runs a repository object query asynchronously: BeginExecute starts the reader with this state as
 * its AsyncState, EndExecute reads every row into a RepositoryObjects collection, closes the
 * connection and only then hands the collection to the callback.
 */
using System;
using System.Data.SqlClient;
using TorriRa.BusinessLayer.Repository;

namespace TorriRa.Repository
{
    /// <summary>
    /// Asynchronous query for repository objects: the rows are read into a RepositoryObjects
    /// collection and the connection is closed before the callback runs.
    /// </summary>
    internal class RepoQueryAsyncState : QueryAsyncState
    {
        private readonly RepoObjectsCallback _callback;

        internal RepoQueryAsyncState(SqlCommand command, RepoObjectsCallback callback, object userState, QueryType queryType)
            : base(command, userState, queryType)
        {
            _callback = callback;
        }

        protected override void BeginExecute(AsyncCallback callback)
        {
            Command.BeginExecuteReader(callback, this);
        }

        protected override void EndExecute(IAsyncResult ar)
        {
            RepositoryObjects results;
            try
            {
                // The reader is disposed before the connection closes; a read error passes to
                // EndCommand, which reports it through Fail.
                using (SqlDataReader reader = Command.EndExecuteReader(ar))
                {
                    // Every object read is tagged with the local repository's id.
                    results = new RepositoryObjects(RepositoryFactory.GetLocalDBInstance().RepositoryId, reader);
                }
            }
            finally
            {
                // Runs even when reading throws, so the connection is not left open.
                Command.Connection.Close();
            }
            Complete(results);
        }

        protected override void Complete(object results)
        {
            // A null result from Fail reaches the callback as null.
            _callback(this, results as RepositoryObjects);
        }
    }
}
