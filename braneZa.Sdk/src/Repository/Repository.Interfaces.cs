using System;
using System.Collections;
using System.Collections.Generic;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.Xml;
using TorriRa.BusinessLayer;
using TorriRa.BusinessLayer.Repository;
using TorriRa.Collaboration;
using TorriRa.Logging;
using TorriRa.P2P;
using TorriRa.RDLReportEngine.DataAccess;

namespace TorriRa.Repository
{
    #region Repository Interfaces
    /// <summary>
    /// Entry point for reading from a report repository. Both query factories take the query in the
    /// RepositoryQueryLanguage format, and the call only builds the query, so results arrive when
    /// it is executed.
    /// </summary>
    public interface IRepository
    {
        /// <summary>
        /// This method returns a RepositoryObjectQueryState object to retrieve RepositoryObjects from the Repository.
        /// </summary>
        /// <param name="queryString">The query in the RepositoryQueryLanguage format.</param>
        /// <returns>Returns a RepositoryObjectQuery created using the supplied query.</returns>
        IRepositoryObjectQuery Query(string queryString);

        /// <summary>
        /// This method returns a MetaQueryState object to retrieve RepositoryObjects from the Repository.
        /// </summary>
        /// <param name="queryString">The query in the RepositoryQueryLanguage format.</param>
        /// <returns>Returns a RepositoryObjectQuery created using the supplied query.</returns>
        IMetaQuery MetaQuery(string queryString);

        /// <summary>
        /// Create a empty RepositoryObject Collection
        /// </summary>
        IRepositoryObjectCollection CreateNewRepositoryObjects();

        /// <summary>
        /// Gets the repository contact Id.
        /// </summary>
        Guid RepositoryId { get; }
    }

    /// <summary>
    /// Shared surface of repository queries. Choose the scope with one of the Set*Query methods
    /// before executing it, because the choice is reported back through QueryType.
    /// </summary>
    public interface IQuery
    {
        /// <summary>
        /// Sends the query to the whole network and reports QueryType.Federated.
        /// </summary>
        void SetFederatedQuery();
        /// <summary>
        /// Each SetTargetedQuery overload sends the query only to the named peers and reports
        /// QueryType.Target.
        /// </summary>
        void SetTargetedQuery(string displayName);
        void SetTargetedQuery(Guid target);
        void SetTargetedQuery(System.Collections.Generic.ICollection<Guid> targets);
        /// <summary>
        /// Keeps the query on this machine's repository and reports QueryType.Local.
        /// </summary>
        void SetLocalQuery();

        /// <summary>
        /// Parameter collection for this query.
        /// </summary>
        IParameters ParameterCollection { get; }
        /// <summary>
        /// Unique identification for this query.
        /// </summary>
        Guid QueryId { get; }
        /// <summary>
        /// Type of query.
        /// </summary>
        QueryType QueryType { get; }
        /// <summary>
        /// String version of the query Xml.
        /// </summary>
        string QueryString { get; }

        /// <summary>
        /// Flag indicating whether or not only signed objects should be retrieved.
        /// </summary>
        bool RetrieveSignedObjectsOnly { get; set; }

        /// <summary>
        /// Starts a async call to the repository for data.
        /// </summary>
        void BeginExecute();

        /// <summary>
        /// Ends a async call to the repository for data.
        /// </summary>
        /// <see cref="IQuery.QueryResults"/>
        void EndExecute();

        /// <summary>
        /// Query results event handler.
        /// </summary>
        event QueryEventHandler QueryResults;
        /// <summary>
        /// Query expires event handler.
        /// </summary>
        event QueryEventHandler QueryExpires;
        /// <summary>
        /// Query error event handler.
        /// </summary>
        event QueryEventHandler QueryError;
    }

    /// <summary>
    /// Ordered list of query parameters. Add builds the Parameter from a name and a value and
    /// returns it, so the caller can keep adjusting it.
    /// </summary>
    public interface IParameters : IList<Parameter>
    {
        Parameter Add(string name, object value);
    }

    /// <summary>
    /// Query that returns repository objects, either synchronously through Execute or
    /// asynchronously through BeginExecute and the QueryResults event.
    /// </summary>
    public interface IRepositoryObjectQuery : IQuery
    {
        /// <summary>
        /// Executes a Query to retrieve RepositoryObjects from the Repository.
        /// </summary>
        /// <returns>List of RepositoryObjects Queried.</returns>
        IRepositoryObjectCollection Execute();
    }

    /// <summary>
    /// Query whose results come back as raw XML rather than as repository objects.
    /// </summary>
    public interface IMetaQuery : IQuery
    {
        /// <summary>
        /// The caller owns the returned reader and must dispose of it.
        /// </summary>
        System.Xml.XmlReader Execute();
    }
    #endregion

    /// <summary>
    /// Signature shared by the QueryResults, QueryExpires and QueryError events.
    /// </summary>
    public delegate void QueryEventHandler(object sender, QueryEventArgs e);

    /// <summary>
    /// Called when an asynchronous repository object query completes. The userState ties the
    /// results back to the query that produced them.
    /// </summary>
    internal delegate void RepoObjectsCallback(RepoQueryAsyncState userState, RepositoryObjects results);
}
