/*
 * Principal collection with index access; Add builds a principal from a SecurityIdentifier.
 */
using System.Collections.Generic;
using System.Security.Principal;

namespace TorriRa.BusinessLayer.Repository
{
    public interface IPrincipalCollection : ICollection<IPrincipal>
    {
        IPrincipal this[int index] { get; }
        IPrincipal Add(SecurityIdentifier Sid);
    }
}
