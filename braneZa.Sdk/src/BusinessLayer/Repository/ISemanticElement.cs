/*
 * Semantic element that links a repository object, its RDL object, a metadata wrapper, a name and
 * an id. It also offers publishing, adding to and removing from My Library, and a thumbnail
 * stream.
 */
using System;
using System.IO;
using TorriRa.BusinessLayer.Report;

namespace TorriRa.BusinessLayer.Repository
{
    public interface ISemanticElement
    {
        void Publish();
        IRepositoryObject RepositoryObject { get; }
        IPersistible RdlObject { get; }
        IMetaDataWrapper MetaData { get; }
        String Name { get; }
        String SemanticId { get; }
        void SaveToMyLibrary();
        void RemoveFromMyLibrary();
        Stream Thumbnail { get; }
    }
}
