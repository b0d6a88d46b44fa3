/*
 * Metadata value with a settable DisplayValue and a read-only SearchValue.
 */
namespace TorriRa.BusinessLayer.Repository
{
    public interface IMetaDataValue
    {
        string DisplayValue { get; set; }
        string SearchValue { get; }
    }
}
