/*
 * Database browse value mode: None, Unfiltered or Filtered.
 */
namespace TorriRa.BusinessLayer.Repository
{
    public enum DBBrowseValues { None, Unfiltered, Filtered }
}
