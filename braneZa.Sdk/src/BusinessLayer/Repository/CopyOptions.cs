/*
 * Copy options; NewVersion is the single member.
 */
namespace TorriRa.BusinessLayer.Repository
{
    public enum CopyOptions { NewVersion }
}
