/*
 * Metadata property dictionary keyed by string. Properties are added directly or by name and
 * description, and the dictionary exposes Type, Description, Name and Categories shortcuts plus an
 * Xml string.
 */
using System.Collections.Generic;
using System.Security;
using System.Security.Permissions;
using System.Xml.Serialization;

namespace TorriRa.BusinessLayer.Repository
{
    public interface IMetaDataProperties : IDictionary<string, IMetaDataProperty>
    {
        void Add(IMetaDataProperty property);
        void Add(string name, string description);
        IMetaDataProperty Type { get; }
        IMetaDataProperty Description { get; }
        IMetaDataProperty Name { get; }
        IMetaDataProperty Categories { get; }
        string Xml { get; }

    }
}
