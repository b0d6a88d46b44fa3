/*
 * Runs the local repository on SQL Server and answers repository queries sent by other peers.
 * Create builds it once: it can hook the peer layer so incoming DB, file and meta queries reach
 * _peer_OnReceiveQuery, then creates or attaches a per-user database with an Objects table and XML
 * indexes, and sets the connection strings every later call depends on. Local code writes objects
 * through Commit and reads them through QueryToDB or MetaQueryToDB, or through their async forms,
 * which hand a QueryAsyncState to the shared QueryCallback. Remote queries are narrowed by a
 * view-permission filter injected into their WHERE clause and run asynchronously, and their
 * results or a serialized error go back through the peer. Destroy drops the database so that
 * Create can build it again.
 */
using System;
using System.Text;
using System.Xml;
using System.Data.SqlClient;
using TorriRa.P2P;
using TorriRa.BusinessLayer;
using System.IO;
using System.Security.Principal;
using System.Runtime.Serialization.Formatters.Binary;
using System.Text.RegularExpressions;
using TorriRa.BusinessLayer.Repository;
using TorriRa.Logging;

namespace TorriRa.Repository
{
    /// <summary>
    /// Implements IRepository over one SQL Server database per Windows user and repository id.
    /// Create must run before any database call, because it assigns DatabaseName and both
    /// per-database connection strings, which stay null until then.
    /// </summary>
    internal class Repository : IRepository
    {
        /// <summary>
        /// Shared by all instances. Each message is built only after the matching Is...Enabled
        /// check, so a disabled level costs no string concatenation.
        /// </summary>
        private static ILogger LOGGER = SDK.GetLogger(typeof(Repository));

        /// <summary>
        /// Embedded resource containing the metadata Schema.
        /// </summary>
        private const string MetadataSchema = "TorriRa.Sdk.SemanticEngine.SemanticEngine.metadata.xsd";

        /// <summary>
        /// Server-level connection string from settings, with no database named. Destroy and
        /// InitializeDBAndTables connect with it, and both per-database strings are built by
        /// appending to it.
        /// </summary>
        private String ConnectionString = TorriRa.Sdk.Properties.Settings.Default.ConnectionString;
        /// <summary>
        /// Spliced into SQL text unquoted in InitializeDBAndTables, and behind the bracketed
        /// database prefix in Destroy.
        /// </summary>
        private String TableName = "Objects";
        /// <summary>
        /// Server string plus an Initial Catalog naming this repository's database. Commit and
        /// Internal queries use it.
        /// </summary>
        private String ConnectionToDBString;
        /// <summary>
        /// ConnectionToDBString without ';Integrated Security=True' and with the remote SQL login
        /// appended. GetConnectionString returns it for every query type except Internal, so those
        /// queries run under that login, which AddUserPermissionToDB grants SELECT.
        /// </summary>
        private String ConnectionToDBProtectedString;
        /// <summary>
        /// Built in InitializeDBAndTables from the Windows account name and RepositoryId. Destroy
        /// and GetCreateDate read it.
        /// </summary>
        private String DatabaseName;
        /// <summary>
        /// Assigned in InitializeDBAndTables just before CREATE TABLE runs. The value is a fixed
        /// constant there and is not read from the table.
        /// </summary>
        public int TableColumnCount;
        /// <summary>
        /// Cached by InitializeDBAndTables from GetCreateDate and returned by
        /// GetDatabaseCreationDate. It holds DateTime's default until Create has run.
        /// </summary>
        private DateTime _DbCreationDate;

        /// <summary>
        /// Assigned only in InitializeComLayer, so it stays null when Create runs with
        /// initializeComLayer false. Query, MetaQuery, GetRemoteFile and every reply to a remote
        /// query use it.
        /// </summary>
        private Peer _peer;
        /// <summary>
        /// Guards Create and Destroy. Both test it once without the lock and again under
        /// lock(this), so concurrent callers create or drop the database only once.
        /// </summary>
        private bool _repositoryCreated = false;

        /// <summary>
        /// Carries a received query's sender, id and text through an async database call as its
        /// userState, so the completion callback knows whom to answer and under which query id.
        /// </summary>
        class MessageParams
        {
            private Guid     _messageOwner;
            private Guid     _queryId;
            private String   _query;

            internal MessageParams(Guid messageOwner, Guid queryId, String query)
            {
                _messageOwner = messageOwner;
                _queryId = queryId;
                _query = query;
            }

            internal Guid MessageOwner
            {
                [System.Diagnostics.DebuggerStepThrough]
                get { return _messageOwner; }
                [System.Diagnostics.DebuggerStepThrough]
                set { _messageOwner = value; }
            }

            internal String Query
            {
                [System.Diagnostics.DebuggerStepThrough]
                get { return _query; }
                [System.Diagnostics.DebuggerStepThrough]
                set { _query = value; }
            }

            internal Guid QueryId
            {
                [System.Diagnostics.DebuggerStepThrough]
                get { return _queryId; }
                [System.Diagnostics.DebuggerStepThrough]
                set { _queryId = value; }
            }
        }

        /// <summary>
        /// Does nothing. The repository has no database and no peer until Create is called.
        /// </summary>
        internal Repository()
        {
        }

        /// <summary>
        /// Comes from the static Peer.GetIdentifier, not from _peer. The same id names the
        /// database, tags new RepositoryObjects and lets _peer_OnReceiveQuery drop queries this
        /// repository sent to itself.
        /// </summary>
        public Guid RepositoryId
        {
            get
            {
                return Peer.GetIdentifier();
            }
        }

        /// <summary>
        /// Per-user folder under LocalApplicationData that holds repository files. It always ends
        /// with a backslash, and OnReceiveFileQuery refuses any requested path that resolves
        /// outside it.
        /// </summary>
        public static String RepositoryFileLocation
        {
            get
            {
                return Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + @"\RepoFiles\";
            }
        } 

        #region Repository interface

        /// <summary>
        /// Writes one object in three phases around a single command: BeforeUpdate prepares the
        /// object, Updating fills the SqlCommand, and Updated runs only after ExecuteNonQuery
        /// succeeds. Both inner failure points call UndoBeforeUpdate first. An IOException from
        /// BeforeUpdate and a DuplicateObjectException leave unchanged, because the outer catch
        /// takes only SqlException. Any other SqlException, including one from opening the
        /// connection, is logged and rethrown as RepositoryException by HandleLocalError.
        /// </summary>
        internal void Commit(RepositoryObject obj)
        {
            try
            {
                using (SqlConnection connection = new SqlConnection(ConnectionToDBString))
                {
                    connection.Open();

                    using (SqlCommand sql = connection.CreateCommand())
                    {
                        try
                        {
                            obj.BeforeUpdate();
                        }
                        catch (System.IO.IOException)
                        {
                            if (LOGGER.IsInfoEnabled)
                            {
                                LOGGER.Info("Commit: Unable to delete object " + obj.Guid);
                            }

                            obj.UndoBeforeUpdate();
                            throw;
                        }

                        if (LOGGER.IsInfoEnabled)
                        {
                            LOGGER.Info("Commit: Start commit of object " + obj.Guid);
                        }

                        // The object itself writes the statement and its parameters into sql; this
                        // method never sets CommandText.
                        obj.Updating(sql);

                        try
                        {
                            sql.ExecuteNonQuery();
                        }
                        catch (SqlException e)
                        {
                            obj.UndoBeforeUpdate();
                            // Only this pairing of severity class and error code becomes
                            // DuplicateObjectException. That exception is not a SqlException, so
                            // it passes the outer catch untouched.
                            if (e.Class == 14 && e.ErrorCode == -2146232060)
                            {
                                throw new DuplicateObjectException(e, "Repository.Error.Saving");
                            }
                            // Any other SqlException is rethrown here, then caught by the outer
                            // handler, logged and wrapped.
                            throw;
                        }

                        // Runs only after ExecuteNonQuery succeeded, and gets the same command the
                        // object filled in Updating.
                        obj.Updated(sql);

                        if (LOGGER.IsInfoEnabled)
                        {
                            LOGGER.Info("Commit: Finish commit of object " + obj.Guid);
                        }
                    }
                }
            }
            catch (SqlException e)
            {
                if (LOGGER.IsErrorEnabled)
                {
                    LOGGER.Error("Commit: SqlException thrown Unable to commit object " + obj.Guid, e);
                }
                HandleLocalError(e);
            }
        }

        /// <summary>
        /// Logs each SqlError the exception carries, with its number, and then always throws, so no
        /// caller returns normally from it. The RepositoryException is built from e with the
        /// resource key used for all local database failures.
        /// </summary>
        private void HandleLocalError(SqlException e)
        {
            if (e.Errors.Count > 0)
            {
                foreach (SqlError err in e.Errors)
                {
                    if (LOGGER.IsErrorEnabled)
                    {
                        LOGGER.ErrorFormat("HandleLocalError: Error Number = {0}, Message = {1}", err.Number, err.ToString());
                    }
                }
            }

            // For this version, I'm just throwing the exception up because we really want people using SQLExpress.  
            // In the future, this will most likely be changed to send messages back to the user
            throw new RepositoryException(e, "Repository.Error.SQLExpress");
        }

        /// <summary>
        /// Empty collection bound to this repository's id, made by the same helper the remote
        /// handlers use.
        /// </summary>
        public IRepositoryObjectCollection CreateNewRepositoryObjects()
        {
            return CreateNewRepositoryObjectsHelper(RepositoryId);
        }

        /// <summary>
        /// Only the first caller runs InitializeComLayer and InitializeDBAndTables, because of the
        /// double-checked _repositoryCreated flag. The flag is set only after both succeed, so an
        /// exception leaves it false and a later call starts over.
        /// </summary>
        public void Create(bool initializeComLayer)
        {
            if (!_repositoryCreated)
            {
                lock (this)
                {
                    if (!_repositoryCreated)
                    {
                        if (LOGGER.IsInfoEnabled)
                        {
                            LOGGER.Info("Create: Starting creation.");
                        }

                        if (initializeComLayer)
                        {
                            InitializeComLayer();
                        }

                        InitializeDBAndTables();
                        _repositoryCreated = true;

                        if (LOGGER.IsInfoEnabled)
                        {
                            LOGGER.Info("Create: Finished creation.");
                        }
                    }
                }

                // The peer is opened after the lock is released and only when the com layer was
                // requested. By then InitializeComLayer has already registered the query handlers.
                if (initializeComLayer)
                {
                    _peer.Open();
                }
            }
        }

        /// <summary>
        /// Drops the repository database over a server-level connection, not one whose Initial
        /// Catalog is this database. Each of the three statements has its own try block that
        /// ignores exceptions, so a failed delete or table drop still lets DROP DATABASE run.
        /// _repositoryCreated is reset even if all three fail, which allows Create to build the
        /// database again.
        /// </summary>
        public void Destroy()
        {
            if (_repositoryCreated)
            {
                lock (this)
                {
                    if (_repositoryCreated)
                    {
                        // Releases this process's pooled connections, including any still pointing
                        // at the repository database, because SQL Server refuses to drop a
                        // database that has open sessions.
                        SqlConnection.ClearAllPools();
                        using (SqlConnection con = new SqlConnection(ConnectionString))
                        {
                            con.Open();
                            String Sql = null;
                            // Bracket-quotes the name and doubles any ']' inside it, the same
                            // quoting InitializeDBAndTables uses; for example a]b becomes [a]]b].
                            String safeDB = "[" + DatabaseName.Replace("]", "]]") + "]";

                            // clean up the Objects table first - it seems that sometimes
                            // there are lingering lock on the table that need to be cleared.

                            // NOTE: modified to disregard exceptions - should always delete the DB anyway!

                            try
                            {
                                Sql = "DELETE from " + safeDB + ".dbo." + TableName;

                                // Drop the database objects
                                ExecuteSQLStmt(con, Sql);
                            }
                            catch (Exception)
                            {
                            }

                            try
                            {
                                Sql = "DROP TABLE " + safeDB + ".dbo." + TableName;

                                // Drop the database objects
                                ExecuteSQLStmt(con, Sql);
                            }
                            catch (Exception)
                            {
                            }

                            try
                            {
                                Sql = "DROP DATABASE " + safeDB;

                                // Drop the database
                                ExecuteSQLStmt(con, Sql);
                            }
                            catch (Exception)
                            {
                            }

                            _repositoryCreated = false;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns the value cached by InitializeDBAndTables; it is not read again from the server.
        /// </summary>
        internal DateTime GetDatabaseCreationDate()
        {
            return _DbCreationDate;
        }        

        /// <summary>
        /// Only builds the query object over _peer; nothing runs until the caller executes it.
        /// </summary>
        public IMetaQuery MetaQuery(String queryString)
        {
            // for now I am assuming that Federated is not required
            return new MetaQuery(_peer, queryString);
        }

        /// <summary>
        /// Asynchronous form of MetaQueryToDB. The command gets a new connection on the string
        /// chosen by queryType. BeginCommand opens that connection and starts the command, and
        /// QueryCallback finishes it on the completion thread, where the state hands the XML reader
        /// or the error to callback together with userState.
        /// </summary>
        internal void MetaQueryToDBAsync(QueryType queryType, SqlCommand queryCommand, MetaQueryCallback callback, Object userState)
        {
            // Note that we dont allow nested queries for now.  When we implement federated
            // queries, this code should be changed to support nested queries - the simplest
            // thing to do would be to use a local host, NOT a remote client (Peer.InstanceId)
            // to send the query - we then disallow queries from remote clients

            string connectionString = GetConnectionString(queryType) + ";Asynchronous Processing=true";
            // The string carries 'Asynchronous Processing=true', which System.Data.SqlClient
            // requires for its Begin/End execute methods. The connection is not opened here;
            // BeginCommand opens it.
            queryCommand.Connection = new SqlConnection(connectionString);


            // If the command cannot start, BeginCommand closes the connection and reports through
            // callback before this method returns.
            MetaQueryAsyncState state = new MetaQueryAsyncState(queryCommand, callback, userState, queryType);
            state.BeginCommand(new AsyncCallback(this.QueryCallback));
        }

        /// <summary>
        /// Internal queries use the server string with this repository's catalog. Every other query
        /// type uses the protected string, which runs under the remote SQL login that has SELECT
        /// permission.
        /// </summary>
        private String GetConnectionString(QueryType queryType)
        {
            if (queryType == QueryType.Internal)
            {
                return ConnectionToDBString;
            }
            else
            {
                return ConnectionToDBProtectedString;
            }
        }

        /// <summary>
        /// Synchronous meta query. It opens a new connection and returns the reader from
        /// ExecuteXmlReader. The connection is not disposed here, because the reader needs it while
        /// it is read, and the caller disposes the reader as IMetaQuery.Execute states. A
        /// SqlException is logged and rethrown as RepositoryException.
        /// </summary>
        internal System.Xml.XmlReader MetaQueryToDB(QueryType queryType, SqlCommand queryCommand)
        {
            try
            {
                queryCommand.Connection = new SqlConnection(GetConnectionString(queryType));
                queryCommand.Connection.Open();

                if (LOGGER.IsInfoEnabled)
                {
                    LOGGER.Info("MetaQueryToDB: Starting query.");
                }

                if (LOGGER.IsDebugEnabled)
                {
                    LOGGER.Debug("MetaQueryToDB: query is " + queryCommand.ToString());
                }

                XmlReader results = queryCommand.ExecuteXmlReader();

                if (LOGGER.IsInfoEnabled)
                {
                    LOGGER.Info("MetaQueryToDB: Finished query.");
                }

                return results;
            }
            catch (SqlException e)
            {
                if (LOGGER.IsErrorEnabled)
                {
                    LOGGER.Error("MetaQueryToDB: SqlException thrown, Unable to execute query " + queryCommand.CommandText, e);
                }
                HandleLocalError(e);
            }

            return null;
        }

        /// <summary>
        /// Shared completion callback for both async query kinds. The state was passed as
        /// AsyncState when the command started, so casting it back and calling EndCommand routes
        /// the result to the right MetaQueryAsyncState or RepoQueryAsyncState.
        /// </summary>
        private void QueryCallback(IAsyncResult ar)
        {
            QueryAsyncState state = (QueryAsyncState)ar.AsyncState;

            state.EndCommand(ar);
        }

        /// <summary>
        /// Same pattern as MetaQueryToDBAsync, but with a RepoQueryAsyncState that delivers a
        /// RepositoryObjects collection to callback.
        /// </summary>
        internal void QueryToDBAsync(QueryType queryType, SqlCommand queryCommand, RepoObjectsCallback callback, Object userState)
        {
            string connectionString = GetConnectionString(queryType) + ";Asynchronous Processing=true";
            queryCommand.Connection = new SqlConnection(connectionString);

            RepoQueryAsyncState state = new RepoQueryAsyncState(queryCommand, callback, userState, queryType);
            state.BeginCommand(new AsyncCallback(this.QueryCallback));
        }

        /// <summary>
        /// Synchronous object query. The reader and the connection are both disposed before the
        /// method returns, so the returned collection is built from the reader while it is still
        /// open. A SqlException is logged and rethrown as RepositoryException.
        /// </summary>
        internal IRepositoryObjectCollection QueryToDB(QueryType queryType, SqlCommand queryCommand)
        {
            try
            {
                using (SqlConnection connection = new SqlConnection(GetConnectionString(queryType)))
                {
                    queryCommand.Connection = connection;
                    queryCommand.Connection.Open();

                    if (LOGGER.IsInfoEnabled)
                    {
                        LOGGER.Info("QueryToDB: Starting query.");
                    }

                    if (LOGGER.IsDebugEnabled)
                    {
                        LOGGER.Debug("QueryToDB: query is " + queryCommand.ToString());
                    }

                    // close the command when we are done executing
                    using (SqlDataReader results = queryCommand.ExecuteReader())
                    {
                        if (LOGGER.IsInfoEnabled)
                        {
                            LOGGER.Info("QueryToDB: Finished query.");
                            LOGGER.Info("QueryToDB: Creating RepositoryObjects");
                        }

                        // add the repo objects returned from this query to
                        // an existing repo objects collection
                        RepositoryObjects repoObjects = new RepositoryObjects(RepositoryId, results);

                        if (LOGGER.IsInfoEnabled)
                        {
                            LOGGER.Info("QueryToDB: Finished RepositoryObjects");
                        }

                        if (LOGGER.IsDebugEnabled)
                        {
                            LOGGER.Debug("QueryToDB: RepositoryObjects created is " + repoObjects.Count);
                        }

                        return repoObjects;
                    }
                }
            }
            catch (SqlException e)
            {
                if (LOGGER.IsErrorEnabled)
                {
                    LOGGER.Error("QueryDB: SqlException thrown, Unable to execute query " + queryCommand.CommandText, e);
                }
                HandleLocalError(e);
            }

            return null;
        }

        /// <summary>
        /// Builds the query over _peer without running it; the scope is chosen later through
        /// IQuery's Set*Query methods.
        /// </summary>
        public IRepositoryObjectQuery Query(string queryString)
        {
            // for now I am assuming that Federated is not required
            return new RepositoryObjectQuery(_peer, queryString);
        }

        #endregion Repository interface

        #region Query Response methods

        /// <summary>
        /// Handler that InitializeComLayer registers for all three repository content types. It
        /// drops queries whose owner is this repository, packs sender, id and text into
        /// MessageParams and dispatches on queryDesiredType; any other content type is ignored.
        /// Only exceptions thrown before an async call starts reach the catch, for example a
        /// missing file. Errors from the async database calls are reported from their callbacks
        /// instead.
        /// </summary>
        private void _peer_OnReceiveQuery(Guid messageOwner, Guid queryId, QueryType queryType, ContentType queryDesiredType, String query, IParameters queryParameters)
        {
            // If we receive a message from ourselves, we're going to ignore it.
            if (messageOwner == RepositoryId)
            {
                if (LOGGER.IsInfoEnabled)
                {
                    LOGGER.Info("_peer_OnReceiveQuery: Received message from ourself, queryId = " + queryId + ", query = " + query);
                }
                return;
            }

            if (LOGGER.IsInfoEnabled)
            {
                LOGGER.Info("_peer_OnReceiveQuery: Received message from " + messageOwner + ", queryId = " + queryId + ", query = " + query);
            }

            var messageParams = new MessageParams(messageOwner, queryId, query);

            try
            {
                if (queryDesiredType == ContentType.RepoMetaQuery)
                {
                    OnReceiveMetaQuery(messageParams, queryParameters);
                }
                else if (queryDesiredType == ContentType.RepoFileQuery)
                {
                    OnReceiveFileQuery(messageParams);
                }
                else if (queryDesiredType == ContentType.RepoDBQuery)
                {
                    OnReceiveDBQuery(messageParams, queryParameters, queryType);
                }
            }
            catch (Exception ex)
            {
                // The error is answered to the sender under the same queryId, unless the query was
                // federated.
                HandleRemoteError(queryType, queryId, messageOwner, query, ex);
            }
        }

        /// <summary>
        /// Logs the failure and, for any query type but Federated, replies to messageOwner with the
        /// error under queryId. The reply exception is built with the RemoteQueryError resource key
        /// and this peer's name, and the query text is attached. It is sent as a binary-serialized
        /// ContentType.Error stream. Failures while replying are logged and swallowed, so nothing
        /// escapes back into the peer handler or async callback that called it.
        /// </summary>
        internal void HandleRemoteError(QueryType queryType, Guid queryId, Guid messageOwner, String query, Exception e)
        {
            if (LOGGER.IsWarnEnabled)
            {
                LOGGER.Warn(string.Format("HandleRemoteError:  queryId = {0}, messageOwner = {1}, query = {2}", queryId, messageOwner, query), e);
            }

            // Federated queries get no error reply; only the log entry above records the failure.
            if (queryType == QueryType.Federated)
            {
                return;
            }

            try
            {
                // do not create new exceptions - pass along the ones we already have,
                // but modify the nested exception to have a more user friendly
                // message

                RepositoryException repoException = e as RepositoryException;

                if (repoException == null)
                {
                    repoException = new RepositoryException(e, "Repository.Error.RemoteQueryError", _peer.Name, e);
                }
                else
                {
                    // For a RepositoryException, the reply wraps its InnerException, so the
                    // underlying error is sent rather than a RepositoryException nested inside
                    // another.
                    repoException = new RepositoryException(e.InnerException, "Repository.Error.RemoteQueryError", _peer.Name, e.InnerException);
                }


                // add the query string to the exception
                repoException.QueryString = query;

                // exceptions should be serializable
                BinaryFormatter bFormatter = new BinaryFormatter();
                using (MemoryStream stream = new MemoryStream())
                {
                    bFormatter.Serialize(stream, repoException);

                    // the position of the stream has been moved because of the 
                    // serialization, need to move it back to the start
                    stream.Position = 0;

                    // Note: cannot pass exception - COM interop can't handle it
                    // This should send the exception back to the machine that
                    // sent the request - just a fancy way of making the class pass through as
                    // a remote object (look at the serialized exception object for hints)
                    _peer.SendQueryResult(queryId, ContentType.Error, stream, messageOwner);
                }
            }
            catch (Exception ex)
            {
                if (LOGGER.IsWarnEnabled)
                {
                    LOGGER.Warn("HandleRemoteError: Exception caught while handling the exception.", ex);
                }
            }
        }

        /// <summary>
        /// Inserts SQL into the where - if no where has been found, a WHERE is injected.  It can also handle FOR XML Auto
        /// </summary>
        internal static string InjectSQLIntoWhere(string query, string whereClause)
        {
            // IndexOfTopLevel ignores WHERE inside subqueries, literals, bracketed names and
            // comments, so only the outer query's clause counts.
            int queryIndex = IndexOfTopLevel(query, "where", 0);

            // Without a WHERE, the new clause goes before ORDER BY if there is one, otherwise
            // before FOR XML AUTO, otherwise at the end.
            if (queryIndex == -1)
            {
                int orderByIndex = IndexOfTopLevel(query, "order by", 0);

                if (orderByIndex == -1)
                {
                    int forXmlIndex = IndexOfTopLevel(query, "for xml auto", 0);

                    // Note: never seen this, not sure if its supported
                    if (forXmlIndex == -1)
                    {
                        // For example, 'SELECT * FROM Objects' with whereClause 'X=1' becomes
                        // 'SELECT * FROM Objects WHERE X=1'.
                        query += " WHERE " + whereClause;
                    }
                    else
                    {
                        // FOR XML AUTO has to be the last one in the query! otherwise sql server will
                        // complain!
                        query = query.Insert(forXmlIndex, "WHERE " + whereClause + " ");
                    }
                }
                else
                {
                    // Inserted at the first letter of ORDER, followed by a space: 'SELECT * FROM
                    // Objects ORDER BY Name' becomes 'SELECT * FROM Objects WHERE X=1 ORDER BY
                    // Name'.
                    query = query.Insert(orderByIndex, "WHERE " + whereClause + " ");
                }
            }
            else
            {
                // The query's own conditions, up to a GROUP BY, ORDER BY or FOR XML AUTO of the
                // same level, are put in parentheses so an OR among them cannot skip whereClause.
                int conditionsStart = queryIndex + "where".Length;
                // The conditions run to the end of the query when no closing keyword follows the
                // WHERE.
                int conditionsEnd = query.Length;
                // Each keyword is searched for from just after WHERE, and the nearest one found
                // ends the conditions.
                foreach (string keyword in new string[] { "group by", "order by", "for xml auto" })
                {
                    int keywordIndex = IndexOfTopLevel(query, keyword, conditionsStart);
                    if (keywordIndex != -1 && keywordIndex < conditionsEnd)
                    {
                        conditionsEnd = keywordIndex;
                    }
                }
                // The later position is edited first so that conditionsStart stays valid. For
                // example, 'SELECT * FROM Objects WHERE A=1 OR B=2 ORDER BY Name' becomes 'SELECT
                // * FROM Objects WHERE X=1 AND ( A=1 OR B=2 ) ORDER BY Name'.
                query = query.Insert(conditionsEnd, ") ").Insert(conditionsStart, " " + whereClause + " AND (");
            }
            return query;
        }

        /// <summary>
        /// Index of keyword (its words split by any white space) as a whole word in the outermost
        /// query: outside parentheses, string literals, quoted or bracketed names and comments.
        /// Returns -1 if there is none.
        /// </summary>
        private static int IndexOfTopLevel(string query, string keyword, int startIndex)
        {
            // The keyword becomes a case-insensitive pattern anchored by \G at the tested
            // position. Each space widens to any run of white space, and lookarounds reject a
            // neighbouring word character, @, # or $, so 'where' does not match inside 'somewhere'
            // or '@where'. The keyword is used as a pattern, so it must contain no regex
            // metacharacters.
            Regex keywordRegex = new Regex(@"\G(?<![\w@#$])" + keyword.Replace(" ", @"\s+") + @"(?![\w@#$])", RegexOptions.IgnoreCase);
            // Parenthesis depth; a keyword counts only while the depth is zero.
            int depth = 0;
            for (int i = startIndex; i < query.Length; i++)
            {
                char c = query[i];
                char next = i + 1 < query.Length ? query[i + 1] : '\0';
                // Skips a string literal, quoted name or bracketed name in one step by moving i to
                // its closing character; the loop's i++ then continues after it.
                if (c == '\'' || c == '"' || c == '[')
                {
                    // a doubled closing character stays inside the literal or name
                    char close = c == '[' ? ']' : c;
                    i = query.IndexOf(close, i + 1);
                    // A doubled closing character ('' in a literal, ]] in a bracket) belongs to
                    // the text, so the search resumes two characters on. In 'it''s', for example,
                    // the quote pair is stepped over and the quote after s closes the literal.
                    while (i != -1 && i + 1 < query.Length && query[i + 1] == close)
                    {
                        i = query.IndexOf(close, i + 2);
                    }
                    if (i == -1)
                    {
                        // An unterminated literal or name takes up the rest of the query, so no
                        // keyword can follow it.
                        return -1;
                    }
                }
                else if (c == '-' && next == '-')
                {
                    // A line comment runs to the newline. i lands on the newline and the next
                    // iteration starts after it; with no newline, the rest of the query is
                    // comment.
                    i = query.IndexOf('\n', i);
                    if (i == -1)
                    {
                        return -1;
                    }
                }
                else if (c == '/' && next == '*')
                {
                    // block comments nest
                    int comments = 0;
                    for (; i + 1 < query.Length; i++)
                    {
                        if (query[i] == '/' && query[i + 1] == '*')
                        {
                            comments++;
                            i++;
                        }
                        else if (query[i] == '*' && query[i + 1] == '/')
                        {
                            i++;
                            if (--comments == 0)
                            {
                                break;
                            }
                        }
                    }
                    // The comment is still open at the end of the query, so the rest is comment.
                    if (comments != 0)
                    {
                        return -1;
                    }
                }
                else if (c == '(')
                {
                    depth++;
                }
                else if (c == ')')
                {
                    depth--;
                }
                else if (depth == 0 && keywordRegex.IsMatch(query, i))
                {
                    // Returns the index of the keyword's first character, which callers use as an
                    // insertion point.
                    return i;
                }
            }
            return -1;
        }

        /// <summary>
        /// Builds the visibility condition for peerId and injects it with InjectSQLIntoWhere. A row
        /// passes only if its InternalProps list as a principal either a fixed SID or the remote
        /// peer's SecurityIdentifier, list the View right id, and mark the row Published. Returns
        /// false with a null query when the peer's contact information cannot be read; both callers
        /// then drop the query without a reply.
        /// </summary>
        private bool BuildViewQueryFilter(Guid peerId, string query, out string modifiedQueryString)
        {
            const string searchFormat = "(InternalProps.exist('/InternalProps/Security/Principals/Principal/Sid[.=\"{0}\"]') = 1 OR InternalProps.exist('/InternalProps/Security/Principals/Principal/Sid[.=\"{1}\"]') = 1) AND InternalProps.exist('/InternalProps/Security/Principals/Principal/Rights/RightId[.=\"{2}\"]') = 1 AND InternalProps.exist('/InternalProps/Published[.=\"True\"]') = 1";

            var sb = new StringBuilder();

            try
            {
                // Any exception from looking up the peer or its contact info counts as the peer
                // being unavailable.
                sb.AppendFormat(searchFormat, "S-1-1-0", _peer.OnlinePeers[peerId].GetContactInfo().SecurityIdentifier, (int)RightId.View);
            }
            catch (Exception)
            {
                // probably offline
                modifiedQueryString = null;
                return false;
            }

            // The filter is ANDed ahead of the query's own conditions, which are put in
            // parentheses, so an OR in a remote query cannot widen it to rows the peer may not
            // view.
            modifiedQueryString = InjectSQLIntoWhere(query, sb.ToString());

            return true;
        }

        #region file related search

        /// <summary>
        /// Asks one remote repository for a file by running a FileQuery targeted at it, and returns
        /// the stream from Execute. The remote side answers through OnReceiveFileQuery.
        /// </summary>
        internal Stream GetRemoteFile(Guid repository, String fileURL)
        {
            FileQuery query = new FileQuery(_peer, fileURL);

            // set the guid of the remote repository we want to talk to
            query.SetTargetedQuery(repository);

            return query.Execute();
        }
        #endregion file related search

        #region Remote query handlers

        /// <summary>
        /// Empty collection tagged with repo; CreateNewRepositoryObjects passes this repository's
        /// id.
        /// </summary>
        internal RepositoryObjects CreateNewRepositoryObjectsHelper(Guid repo)
        {
            return new RepositoryObjects(repo);
        }

        /// <summary>
        /// Applies the view filter, copies each query parameter into a SqlParameter by name and
        /// value, and starts the meta query asynchronously with MessageParams as userState. Passing
        /// QueryType.Federated selects the protected connection string. It also means
        /// HandleRemoteError sends no error reply when a meta query fails.
        /// </summary>
        private void OnReceiveMetaQuery(MessageParams message, IParameters queryParameters)
        {
            string modifiedSQL;

            if (!BuildViewQueryFilter(message.MessageOwner, message.Query, out modifiedSQL))
            {
                if (LOGGER.IsInfoEnabled)
                {
                    LOGGER.Info("OnReceiveMetaQuery: peer " + message.MessageOwner + " is not online");
                }
                return;
            }

            SqlCommand sqlCommand = new SqlCommand(modifiedSQL);
            if (queryParameters != null)
            {
                foreach (Parameter p in queryParameters)
                {
                    sqlCommand.Parameters.Add(new SqlParameter(p.ParameterName, p.Value));
                }
            }
            
            MetaQueryToDBAsync(QueryType.Federated, sqlCommand, new MetaQueryCallback(OnReceiveMetaQueryCallback), message);
        }

        /// <summary>
        /// Runs on the completion thread. On success the XML reader is wrapped in an XmlStream and
        /// sent to the sender under its queryId, and the using disposes the reader once
        /// SendQueryResult returns. On failure the error goes to HandleRemoteError.
        /// </summary>
        private void OnReceiveMetaQueryCallback(MetaQueryAsyncState state, XmlReader results)
        {
            // userState is the MessageParams passed by OnReceiveMetaQuery, so this cast recovers
            // it.
            MessageParams message = state.UserState as MessageParams;

            if (state.Exception != null)
            {
                HandleRemoteError(state.QueryType, message.QueryId, message.MessageOwner, message.Query, state.Exception);
            }
            else
            {
                using (results)
                {
                    Stream stream = new XmlStream(results);
                    _peer.SendQueryResult(message.QueryId, ContentType.RepoMetaQuery, stream, message.MessageOwner);
                }
            }
        }

        /// <summary>
        /// Sends a file from the repository folder; message.Query holds its path relative to
        /// RepositoryFileLocation. Errors such as a missing file or a path outside the folder are
        /// thrown, and _peer_OnReceiveQuery reports them to the sender.
        /// </summary>
        private void OnReceiveFileQuery(MessageParams message)
        {
            // add a trailing '\' when creating a FileStream path so we don't error
            string url = RepositoryFileLocation;
            if (url[url.Length-1].CompareTo('\\') != 0)
            {
                url += '\\';
            }
            string basePath = Path.GetFullPath(url);
            // GetFullPath resolves '..' segments, so a request such as '..\other.txt' becomes a
            // path outside basePath and is refused below.
            url = Path.GetFullPath(url + message.Query);

            // basePath keeps its trailing backslash, so a sibling folder whose name only starts
            // with RepoFiles fails this prefix test. The comparison ignores case, as Windows paths
            // do.
            if (!url.StartsWith(basePath, StringComparison.OrdinalIgnoreCase))
            {
                throw new UnauthorizedAccessException("The requested file is outside the repository folder.");
            }

            // Opened read-only and closed once SendQueryResult returns.
            using (Stream stream = new FileStream(url, FileMode.Open, FileAccess.Read))
            {
                _peer.SendQueryResult(message.QueryId, ContentType.RepoFileQuery, stream, message.MessageOwner);
            }
        }

        /// <summary>
        /// Same flow as OnReceiveMetaQuery for object queries, except that the received queryType
        /// is passed on. It therefore decides both the connection string and whether failures are
        /// answered.
        /// </summary>
        private void OnReceiveDBQuery(MessageParams message, IParameters queryParameters, QueryType queryType)
        {
            string modifiedSQL;

            if (!BuildViewQueryFilter(message.MessageOwner, message.Query, out modifiedSQL))
            {
                if (LOGGER.IsInfoEnabled)
                {
                    LOGGER.Info("OnReceiveDBQuery: peer " + message.MessageOwner + " is not online");
                }
                return;
            }

            // try query locally always, see if we get results - right now, queries that the client
            // sends to the host repository will combine the results - this can cause some
            // unexpected behavior, filtering all results on the client side silently would 
            // be one way of getting around this until maybe we hook up a UI process.
            SqlCommand sqlCommand = new SqlCommand(modifiedSQL);

            if (queryParameters != null)
            {
                foreach (Parameter p in queryParameters)
                {
                    sqlCommand.Parameters.Add(new SqlParameter(p.ParameterName, p.Value));
                }
            }

            // The reply is sent from OnReceiveDBQueryCallback, on the completion thread.
            QueryToDBAsync(queryType, sqlCommand, new RepoObjectsCallback(OnReceiveDBQueryCallback), message);
        }

        /// <summary>
        /// NOTE: callback executed by another thread!
        /// </summary>
        private void OnReceiveDBQueryCallback(RepoQueryAsyncState state, RepositoryObjects results)
        {
            // userState is the MessageParams from OnReceiveDBQuery. The as cast gives null for
            // anything else, and then no reply can be addressed, so the problem is only logged.
            MessageParams message = state.UserState as MessageParams;
            if (message == null)
            {
                LOGGER.Error("OnReceiveDBQueryCallback: Cannot reply to message because MessageParams is null");
                return;
            }

            // if a federated query didnt return any results, ignore
            if (state.QueryType == QueryType.Federated)
            {
                // This check comes before the Exception check. A failed federated query has null
                // results and stops here too, so neither results nor an error are sent for it.
                if (results == null || results.Count == 0)
                {
                    return;
                }
            }

            if (state.Exception != null)
            {
                HandleRemoteError(state.QueryType, message.QueryId, message.MessageOwner, message.Query, state.Exception);
            }
            else
            {
                // The results are serialized to a stream and sent under the sender's queryId; the
                // stream is disposed after SendQueryResult returns.
                using (Stream stream = results.Serialize())
                {
                    _peer.SendQueryResult(message.QueryId, ContentType.RepoDBQuery, stream, message.MessageOwner);
                }
            }
        }
        #endregion Remote query handlers

        #endregion Query Response methods

        #region Repository creation

        /// <summary>
        /// Takes the peer instance and registers _peer_OnReceiveQuery for DB, file and meta
        /// queries. Any failure is logged as fatal and rethrown, which aborts Create before the
        /// database is touched and leaves _repositoryCreated false.
        /// </summary>
        private void InitializeComLayer()
        {
            try
            {
                _peer = Peer.GetInstance();

                _peer.RegisterQueryServiceCallback(ContentType.RepoDBQuery, new QueryReceivedHandler(_peer_OnReceiveQuery));
                _peer.RegisterQueryServiceCallback(ContentType.RepoFileQuery, new QueryReceivedHandler(_peer_OnReceiveQuery));
                _peer.RegisterQueryServiceCallback(ContentType.RepoMetaQuery, new QueryReceivedHandler(_peer_OnReceiveQuery));
            }
            catch (Exception ex)
            {
                LOGGER.Fatal("InitializeComLayer: Error while initializing peer", ex);
                throw;
            }
        }

        /// <summary>
        /// Creates or attaches this user's repository database, its table and its indexes, in an
        /// order each step relies on. The connection strings are set first, and the database must
        /// exist before USE. USE must come before the table and index statements so they land in
        /// it, and the creation date is read last. The create statements check for existing
        /// objects, so a rerun against an existing database creates nothing twice. A SqlException
        /// is logged as fatal and rethrown as RepositoryException.
        /// </summary>
        private void InitializeDBAndTables()
        {
            try
            {
                // Create or connect to the database
                using (SqlConnection sqlConnect = new SqlConnection(ConnectionString))
                {
                    sqlConnect.Open();

                    // remove any slashes in the DB filename
                    DatabaseName = "Repo_" + WindowsIdentity.GetCurrent().Name + "_" + RepositoryId;
                    DatabaseName = DatabaseName.Replace("\\", "_");

                    // safeDB is the bracket-quoted identifier used in statements; safeDBLiteral
                    // doubles single quotes for use inside string literals that are compared
                    // against names.
                    String safeDB = "[" + DatabaseName.Replace("]", "]]") + "]";
                    String safeDBLiteral = DatabaseName.Replace("'", "''");


                    ConnectionToDBString = ConnectionString + ";Initial Catalog=" + DatabaseName;
                    // make sure the interactive mode is not set
                    ConnectionToDBProtectedString = ConnectionToDBString;
                    // Removing integrated security and appending the remote login's user id and
                    // password makes non-Internal queries run under that SQL login rather than the
                    // current Windows account.
                    ConnectionToDBProtectedString = ConnectionToDBProtectedString.Replace(";Integrated Security=True", "");
                    ConnectionToDBProtectedString += (";User Id=" + TorriRa.Sdk.SQLServerUtils.RemoteUserName + ";Password=" + TorriRa.Sdk.SQLServerUtils.RemotePassword);
                    
                    try
                    {
                        // Failures while preparing the remote login and the built-in users are
                        // ignored, so database creation goes on without them.
                        TorriRa.Sdk.SQLServerUtils.CreateRemoteLoginUser();
                        TorriRa.Sdk.SQLServerUtils.SetupPermissionsForBuiltInUsers();
                    }
                    catch (Exception)
                    {
                    }

                    // Creates the database only if no database of that name is listed yet.
                    String Sql = "IF NOT EXISTS (SELECT 1 FROM SYS.DATABASES WHERE name = '" + safeDBLiteral + "') CREATE DATABASE " + safeDB;

                    if (LOGGER.IsInfoEnabled)
                    {
                        LOGGER.InfoFormat("InitializationDBAndTables: Sending Query {0}", Sql);
                    }

                    try
                    {
                        // If the database is not available, Create it...
                        ExecuteSQLStmt(sqlConnect, Sql);
                    }
                    catch (SqlException e)
                    {
                        // the database might exist, so we try to attach to it:
                        if (e.Number == 1802)
                        {
                            // get the filename from the error message
                            Group filenameGroup = Regex.Match(e.Message, "'(?<filename>.*)'").Groups["filename"];

                            // if we got a match AND the file is not there, rethrow
                            if (filenameGroup.Success)
                            {
                                // if the file does not exist, something odd is happening, rethrow
                                if (!System.IO.File.Exists(filenameGroup.Value))
                                {
                                    // If the file named in the error does not exist, the attach
                                    // below cannot use it, so the original error is rethrown. The
                                    // next throw does the same when the message names no file.
                                    throw;
                                }
                            }
                            else
                            {
                                throw;
                            }

                            // The quoted file name from the error message, with its single quotes
                            // doubled, becomes the primary file that CREATE DATABASE ... FOR
                            // ATTACH attaches under the same database name.
                            String filename = filenameGroup.Value;

                            // create the filename and attach
                            Sql = "IF NOT EXISTS (SELECT 1 FROM SYS.DATABASES WHERE name = '" + safeDBLiteral + "') CREATE DATABASE " + safeDB +
                                    " ON PRIMARY (Name = '" + safeDBLiteral +
                                    "',filename = '" + filename.Replace("'", "''") +
                                    "') FOR ATTACH";

                            if (LOGGER.IsInfoEnabled)
                            {
                                LOGGER.InfoFormat("InitializationDBAndTables: Sending Query {0}", Sql);
                            }

                            ExecuteSQLStmt(sqlConnect, Sql);
                        }
                        else
                        {
                            // we are not dealing with these yet
                            throw;
                        }
                    }

                    // Switches sqlConnect to the repository database, so every later statement on
                    // it, including the permission grant, applies there.
                    Sql = "USE " + safeDB;

                    if (LOGGER.IsInfoEnabled)
                    {
                        LOGGER.InfoFormat("InitializationDBAndTables: Sending Query {0}", Sql);
                    }

                    ExecuteSQLStmt(sqlConnect, Sql);

                    // The table is created only once; later runs find it in
                    // INFORMATION_SCHEMA.TABLES and skip the CREATE.
                    Sql = "IF NOT EXISTS (SELECT 1 FROM INFORMATION_SCHEMA.TABLES WHERE TABLE_NAME='" + TableName + "') ";
                    Sql += "CREATE TABLE " + TableName + "(";
                    Sql += "Guid uniqueidentifier CONSTRAINT Guid_Default DEFAULT NEWID(), ";
                    Sql += "Name nvarchar(255), ";
                    Sql += "Description ntext, ";
                    Sql += "Type varchar(255), ";
                    Sql += "XmlData xml, ";
                    Sql += "InternalProps xml, ";
                    Sql += "Metadata xml, ";
                    Sql += "Timestamp datetime, ";
                    Sql += "Original uniqueidentifier, ";
                    Sql += "InMyLibrary bit, ";
                    Sql += "Owner varchar(255), ";
                    // SQL Server allows the primary XML index created below only on a table with a
                    // clustered primary key, and this primary key on Guid provides one.
                    Sql += "CONSTRAINT Guid_PK PRIMARY KEY (Guid))";

                    if (LOGGER.IsInfoEnabled)
                    {
                        LOGGER.InfoFormat("InitializationDBAndTables: Sending Query {0}", Sql);
                    }

                    // need to change when we add / remove columns
                    TableColumnCount = 9;
                    ExecuteSQLStmt(sqlConnect, Sql);

                    // this will make sure that the guest user has select permissions
                    // for this database
                    AddUserPermissionToDB(sqlConnect, TorriRa.Sdk.SQLServerUtils.RemoteUserName, "SELECT");

                    // Name of the primary XML index on Metadata; the two secondary indexes reuse
                    // it with _VALUE and _PROPERTY suffixes.
                    string metaDataIndex = "PIdx_" + TableName + "_Metadata";

                    Sql = "IF NOT EXISTS (SELECT 1 FROM sys.indexes where object_id = object_id('" + TableName + "') AND name = '" + metaDataIndex + "') ";
                    // The primary XML index must exist before the two secondary indexes that are
                    // built USING it.
                    Sql += "CREATE PRIMARY XML INDEX " + metaDataIndex + " ON " + TableName + "(Metadata)";

                    if (LOGGER.IsInfoEnabled)
                    {
                        LOGGER.InfoFormat("InitializationDBAndTables: Sending Query {0}", Sql);
                    }

                    ExecuteSQLStmt(sqlConnect, Sql);


                    Sql = "IF NOT EXISTS (SELECT 1 FROM sys.indexes where object_id = object_id('" + TableName + "') AND name = '" + metaDataIndex + "_VALUE') ";
                    // Secondary index FOR VALUE, built on the primary index.
                    Sql += "CREATE XML INDEX " + metaDataIndex + "_VALUE " + "ON " + TableName + "(Metadata) USING XML INDEX " + metaDataIndex + " FOR VALUE";

                    if (LOGGER.IsInfoEnabled)
                    {
                        LOGGER.InfoFormat("InitializationDBAndTables: Sending Query {0}", Sql);
                    }

                    ExecuteSQLStmt(sqlConnect, Sql);

                    Sql = "IF NOT EXISTS (SELECT 1 FROM sys.indexes where object_id = object_id('" + TableName + "') AND name = '" + metaDataIndex + "_PROPERTY') ";
                    // Secondary index FOR PROPERTY, built on the primary index.
                    Sql += "CREATE XML INDEX " + metaDataIndex + "_PROPERTY " + "ON " + TableName + "(Metadata) USING XML INDEX " + metaDataIndex + " FOR PROPERTY";

                    if (LOGGER.IsInfoEnabled)
                    {
                        LOGGER.InfoFormat("InitializationDBAndTables: Sending Query {0}", Sql);
                    }

                    ExecuteSQLStmt(sqlConnect, Sql);

                    // Read last, on the same connection, once the database surely exists.
                    _DbCreationDate = GetCreateDate(sqlConnect);

                    if (LOGGER.IsInfoEnabled)
                    {
                        LOGGER.Info("InitializationDBAndTables: Finished");
                    }

                }//using(SqlConnection sqlConnect...
            }//try
            catch (SqlException e)
            {
                LOGGER.Fatal("InitializationDBAndTables: Error while creating DB", e);
                HandleLocalError(e);
                throw;
            }            
        }

        /// <summary>
        /// Makes userName a user of the current database for its server login, unless it already is
        /// one, and grants each permission in one batch. For example, 'u' with 'SELECT' sends "IF
        /// NOT EXISTS (SELECT 1 FROM SYS.SYSUSERS WHERE name = 'u') CREATE USER [u] FOR LOGIN
        /// [u];GRANT SELECT TO [u];". It relies on sqlConnect already being switched to the
        /// repository database.
        /// </summary>
        private void AddUserPermissionToDB(SqlConnection sqlConnect, String userName, params String[] permissions)
        {
            const string AddUserToDBStatement = "IF NOT EXISTS (SELECT 1 FROM SYS.SYSUSERS WHERE name = '{0}') CREATE USER [{0}] FOR LOGIN [{0}];";
            const string GrantStatement = "GRANT {0} TO [{1}];";

            StringBuilder sb = new StringBuilder();
            sb.AppendFormat(AddUserToDBStatement, userName);

            foreach (var permission in permissions)
            {
                sb.AppendFormat(GrantStatement, permission, userName);
            }

            if (LOGGER.IsInfoEnabled)
            {
                LOGGER.InfoFormat("InitializationDBAndTables: Sending Query {0}", sb.ToString());
            }

            ExecuteSQLStmt(sqlConnect, sb.ToString());
        }

        /// <summary>
        /// Runs one statement or batch on the given open connection and returns the row count from
        /// ExecuteNonQuery, which the callers here ignore.
        /// </summary>
        private int ExecuteSQLStmt(SqlConnection sqlConnect, String sql)
        {
            using (SqlCommand sqlCommand = sqlConnect.CreateCommand())
            {
                sqlCommand.CommandText = sql;
                return sqlCommand.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Reads crdate for DatabaseName from master.sys.sysdatabases. If no row comes back, it
        /// logs an error and returns today's date instead of throwing.
        /// </summary>
        private DateTime GetCreateDate(SqlConnection sqlConnect)
        {
            DateTime dbCreationDate;

            using (SqlCommand sqlCommand = sqlConnect.CreateCommand())
            {
                sqlCommand.CommandText = "select crdate from master.sys.sysdatabases where name = '" + DatabaseName.Replace("'", "''") + "'";

                if (LOGGER.IsInfoEnabled)
                {
                    LOGGER.InfoFormat("GetCreateDate: Sending Query {0}", sqlCommand.CommandText);
                }

                using (SqlDataReader drResults = sqlCommand.ExecuteReader())
                {
                    if (drResults.HasRows && drResults.Read())
                    {
                        dbCreationDate = drResults.GetDateTime(0);
                    }
                    else
                    {
                        LOGGER.Error("Failed to determine database creation date");
                        dbCreationDate = DateTime.Today;
                    }
                }
            }

            return dbCreationDate;
        }
        #endregion Repository creation
    }
}
