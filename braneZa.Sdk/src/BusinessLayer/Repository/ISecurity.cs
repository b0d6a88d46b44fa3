/*
 * Security settings that expose a collection of principals.
 */
namespace TorriRa.BusinessLayer.Repository
{
    public interface ISecurity
    {
        IPrincipalCollection Principals { get; }
    }
}
