using System;
using System.Runtime.Serialization;
using System.Security.Permissions;
using TorriRa.Exceptions;

namespace TorriRa.Repository
{
    /// <summary>
    /// Error raised by the repository. It is serializable so that a peer can send it back to the
    /// peer whose query failed, together with that query's text.
    /// </summary>
    [Serializable]
    public class RepositoryException : BaseException
    {
        private const string QueryStringSerializationName = "QueryString";
        private string _queryString;

        public RepositoryException() { }

        public RepositoryException(string resourceID) : base(resourceID) { }

        public RepositoryException(string resourceID, params object[] args) : base(resourceID, args) { }

        public RepositoryException(Exception innerException, string resourceID) : base(innerException, resourceID) { }

        public RepositoryException(Exception innerException, string resourceID, params object[] args)
            : base(innerException, resourceID, args) { }

        [SecurityPermission(SecurityAction.Demand, SerializationFormatter = true)]
        protected RepositoryException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
            _queryString = info.GetString(QueryStringSerializationName);
        }

        /// <summary>
        /// The query that failed, when the error comes from a query.
        /// </summary>
        public string QueryString
        {
            get { return _queryString; }
            set { _queryString = value; }
        }

        [SecurityPermission(SecurityAction.Demand, SerializationFormatter = true)]
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            base.GetObjectData(info, context);
            info.AddValue(QueryStringSerializationName, _queryString);
        }
    }
}
