/*
 * Security principal: a SecurityIdentifier plus a list of RightId values.
 */
using System.Collections.Generic;
using System.Security.Principal;
using System.Security.AccessControl;

namespace TorriRa.BusinessLayer.Repository
{
    public interface IPrincipal
    {
        SecurityIdentifier Sid { get; }
        IList<RightId> Rights { get; }
    }
}
