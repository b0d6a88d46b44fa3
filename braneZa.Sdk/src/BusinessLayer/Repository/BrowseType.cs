/*
 * Browse matching mode: keyWord as zero, or completeString.
 */
namespace TorriRa.BusinessLayer.Repository
{
    public enum BrowseType { keyWord, completeString }
}
