/*
 * Lists the two scopes a contact search can cover.
 */
namespace TorriRa.Collaboration
{
    public enum ContactSearchMode
    {
        FriendsOnly,
        AllPeers
    }
}
