using System;
using System.Data.SqlClient;
using TorriRa.BusinessLayer.Repository;

namespace TorriRa.Repository
{
    /// <summary>
    /// State of an asynchronous repository query: the command, who asked for it (UserState), the
    /// scope it runs in, and the error it ended with, if any. BeginCommand opens the connection and
    /// starts the command; EndCommand, called from its callback, finishes it and hands the results
    /// to the query's callback.
    /// </summary>
    internal abstract class QueryAsyncState
    {
        private readonly SqlCommand _command;
        private readonly object _userState;
        private readonly QueryType _queryType;
        private RepositoryException _exception;

        protected QueryAsyncState(SqlCommand command, object userState, QueryType queryType)
        {
            _command = command;
            _userState = userState;
            _queryType = queryType;
        }

        internal SqlCommand Command
        {
            get { return _command; }
        }

        public object UserState
        {
            get { return _userState; }
        }

        public QueryType QueryType
        {
            get { return _queryType; }
        }

        public RepositoryException Exception
        {
            get { return _exception; }
        }

        /// <summary>
        /// Starts the command. If it cannot start, the error is reported through the callback at
        /// once.
        /// </summary>
        internal void BeginCommand(AsyncCallback callback)
        {
            try
            {
                _command.Connection.Open();
                BeginExecute(callback);
            }
            catch (SqlException e)
            {
                Fail(e);
            }
            catch (InvalidOperationException e)
            {
                Fail(e);
            }
        }

        internal void EndCommand(IAsyncResult ar)
        {
            try
            {
                EndExecute(ar);
            }
            catch (SqlException e)
            {
                Fail(e);
            }
            catch (InvalidOperationException e)
            {
                Fail(e);
            }
        }

        private void Fail(Exception e)
        {
            _exception = new RepositoryException(e, "Repository.Error.SQLExpress");
            _exception.QueryString = _command.CommandText;
            _command.Connection.Close();
            Complete(null);
        }

        /// <summary>
        /// Starts the command with this state as its AsyncState.
        /// </summary>
        protected abstract void BeginExecute(AsyncCallback callback);

        /// <summary>
        /// Ends the command and hands its results to Complete.
        /// </summary>
        protected abstract void EndExecute(IAsyncResult ar);

        /// <summary>
        /// Calls the query's callback; results are null when Exception is set.
        /// </summary>
        protected abstract void Complete(object results);
    }
}
