/*
 * Carries one query result to its listeners: every instance has the answering repository and the
 * query id, and each constructor but the first adds exactly one payload, objects, a meta XML
 * reader, a file stream or an error. The payloads it did not get stay null, so a listener tells
 * the kind of result by which property is set.
 */
using System;
using System.IO;
using System.Xml;
using TorriRa.BusinessLayer.Repository;

namespace TorriRa.Repository
{
    /// <summary>
    /// What a query hands its listeners: the repository that answered and, depending on the kind
    /// of query, its objects, its meta XML, a file stream or the error it raised.
    /// </summary>
    public class QueryEventArgs : EventArgs
    {
        private readonly Guid _sourceRepository;
        private readonly Guid _queryId;
        private readonly IRepositoryObjectCollection _objs;
        private readonly XmlReader _metaResults;
        private readonly Stream _fileStream;
        private readonly RepositoryException _exception;

        /// <summary>
        /// Used alone, all payloads are null; the other constructors chain here first.
        /// </summary>
        public QueryEventArgs(Guid sourceRepository, Guid queryId)
        {
            _sourceRepository = sourceRepository;
            _queryId = queryId;
        }

        public QueryEventArgs(Guid sourceRepository, Guid queryId, IRepositoryObjectCollection objs)
            : this(sourceRepository, queryId)
        {
            _objs = objs;
        }

        public QueryEventArgs(Guid sourceRepository, Guid queryId, XmlReader metaResults)
            : this(sourceRepository, queryId)
        {
            _metaResults = metaResults;
        }

        public QueryEventArgs(Guid sourceRepository, Guid queryId, Stream fileStream)
            : this(sourceRepository, queryId)
        {
            _fileStream = fileStream;
        }

        /// <summary>
        /// An error result carries no objects, XML or stream.
        /// </summary>
        public QueryEventArgs(Guid sourceRepository, Guid queryId, RepositoryException exception)
            : this(sourceRepository, queryId)
        {
            _exception = exception;
        }

        /// <summary>
        /// The repository (peer) the results came from.
        /// </summary>
        public Guid SourceRepository
        {
            get { return _sourceRepository; }
        }

        public Guid QueryId
        {
            get { return _queryId; }
        }

        public IRepositoryObjectCollection Objs
        {
            get { return _objs; }
        }

        public XmlReader MetaResults
        {
            get { return _metaResults; }
        }

        public Stream FileStream
        {
            get { return _fileStream; }
        }

        public RepositoryException Exception
        {
            get { return _exception; }
        }
    }
}
