using TorriRa.BusinessLayer.Report;

namespace TorriRa.BusinessLayer.Repository
{
    /// <summary>
    /// Named dependency of a report, typed by the kind of report element it refers to.
    /// </summary>
    public interface ISubDependency
    {
        string Name { get; }
        ReportElementType DependencyType { get; }
    }

    public delegate void QueryExpiredEventHandler(object sender);

    /// <summary>
    /// Scope of a query. The enum values match the SetLocalQuery, SetTargetedQuery and
    /// SetFederatedQuery calls on IQuery.
    /// </summary>
    public enum QueryType
    {
        Local,
        Target,
        Federated,
        /// <summary>
        /// The core's own reads of the local repository, made with the full-rights connection.
        /// </summary>
        Internal
    }

    /// <summary>
    /// Lifecycle state of a repository object. Reordering the members changes their underlying
    /// integer values, which breaks any stored or transmitted values.
    /// </summary>
    public enum RepositoryObjectState
    {
        Deleted,
        New,
        Saved,
        Published
    }

    public enum RightId
    {
        Publish,
        View
    }

    /// <summary>
    /// NoSignature is kept apart from Failed, so an unsigned object is not reported as a broken
    /// signature.
    /// </summary>
    public enum SignatureStatus
    {
        Failed,
        Verified,
        UnableToVerify,
        NoSignature
    }
}
