/*
 * Loads the principals and rights of a repository object from its internal properties XML and
 * writes them back in the same shape. Each principal is found by its SID string and its rights by
 * their numbers; SIDs are parsed into SecurityIdentifier and rights into RightId. Principals go
 * through PrincipalCollection.Add, which returns an existing principal for a SID already held, so
 * a SID listed twice ends up as one principal holding the rights of both entries.
 */
using System;
using System.Collections.Generic;
using System.Security.Principal;
using System.Xml;
using TorriRa.BusinessLayer.Repository;
using IPrincipal = TorriRa.BusinessLayer.Repository.IPrincipal;

namespace TorriRa.Repository
{
    /// <summary>
    /// The principals of a repository object and their rights, kept in the object's internal
    /// properties as Security/Principals/Principal with a Sid and Rights/RightId (the number of the
    /// right), which is what remote queries filter on.
    /// </summary>
    internal class Security : ISecurity
    {
        private readonly PrincipalCollection _principals = new PrincipalCollection();

        internal Security(RepositoryObject owner, XmlElement internalProps)
        {
            // With no internal properties the collection stays empty.
            if (internalProps == null)
            {
                return;
            }
            foreach (XmlNode principalNode in internalProps.SelectNodes("Security/Principals/Principal"))
            {
                XmlNode sidNode = principalNode.SelectSingleNode("Sid");
                // A principal with no Sid is dropped along with its rights.
                if (sidNode == null)
                {
                    continue;
                }
                // A malformed SID string makes the SecurityIdentifier constructor throw, ending
                // the load.
                IPrincipal principal = _principals.Add(new SecurityIdentifier(sidNode.InnerText));
                foreach (XmlNode rightNode in principalNode.SelectNodes("Rights/RightId"))
                {
                    // The number is cast to RightId without a range check, and a repeated right is
                    // added twice; a non-numeric value makes Int32.Parse throw.
                    principal.Rights.Add((RightId)Int32.Parse(rightNode.InnerText));
                }
            }
        }

        public IPrincipalCollection Principals
        {
            get { return _principals; }
        }

        internal void WriteXml(XmlWriter writer)
        {
            writer.WriteStartElement("Security");
            writer.WriteStartElement("Principals");
            foreach (IPrincipal principal in _principals)
            {
                writer.WriteStartElement("Principal");
                // The SID's string form, which the constructor parses back.
                writer.WriteElementString("Sid", principal.Sid.ToString());
                writer.WriteStartElement("Rights");
                foreach (RightId right in principal.Rights)
                {
                    // Written as its number, matching the Int32.Parse on load.
                    writer.WriteElementString("RightId", ((int)right).ToString());
                }
                // Closes Rights, then Principal.
                writer.WriteEndElement();
                writer.WriteEndElement();
            }
            // Closes Principals, then Security.
            writer.WriteEndElement();
            writer.WriteEndElement();
        }

        private class Principal : IPrincipal
        {
            private readonly SecurityIdentifier _sid;
            private readonly List<RightId> _rights = new List<RightId>();

            internal Principal(SecurityIdentifier sid)
            {
                _sid = sid;
            }

            public SecurityIdentifier Sid
            {
                get { return _sid; }
            }

            public IList<RightId> Rights
            {
                get { return _rights; }
            }
        }

        private class PrincipalCollection : List<IPrincipal>, IPrincipalCollection
        {
            /// <summary>
            /// Returns the principal of the SID, adding it when it is not there yet.
            /// </summary>
            public IPrincipal Add(SecurityIdentifier sid)
            {
                if (sid == null)
                {
                    throw new ArgumentNullException("sid");
                }
                // A linear search by SID value, so adding n principals costs O(n²) comparisons.
                foreach (IPrincipal principal in this)
                {
                    if (principal.Sid.Equals(sid))
                    {
                        return principal;
                    }
                }
                IPrincipal added = new Principal(sid);
                Add(added);
                return added;
            }
        }
    }
}
