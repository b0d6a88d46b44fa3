/*
 * Wraps an object's metadata: read-only Dependencies, a property dictionary and SemanticMetadata,
 * plus a settable Xml string.
 */
using TorriRa.SemanticEngine;
using System.Collections.ObjectModel;

namespace TorriRa.BusinessLayer.Repository
{
    public interface IMetaDataWrapper
    {
        ReadOnlyCollection<Dependency> Dependencies { get; }
        IMetaDataProperties Properties { get; }
        SemanticMetadata SemanticProperties { get; }
        string Xml { get; set; }
    }
}
