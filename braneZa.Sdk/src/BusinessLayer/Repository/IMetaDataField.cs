/*
 * Metadata field descriptor with a read-only Name and Description.
 */
namespace TorriRa.BusinessLayer.Repository
{
    public interface IMetaDataField
    {
        string Name { get; }
        string Description { get; }
    }
}
