using System;
using System.Runtime.Serialization;

namespace TorriRa.Repository
{
    /// <summary>
    /// Raised when a save inserts an object whose Guid the repository already holds.
    /// </summary>
    [Serializable]
    public class DuplicateObjectException : RepositoryException
    {
        public DuplicateObjectException(Exception innerException, string resourceID) : base(innerException, resourceID) { }

        protected DuplicateObjectException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }
}
