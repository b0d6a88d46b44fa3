/*
 * Names one sub-item of a dependency with its element type and maps it to a "subdependency" XML
 * element, reusing Dependency's type-name conversions so types round-trip.
 */
using System;
using System.Xml;
using TorriRa.Repository;
using TorriRa.BusinessLayer.Repository;
using TorriRa.BusinessLayer.Report;

namespace TorriRa.SemanticEngine
{
  internal class SubDependency : ISubDependency
  {
    #region Constants

    internal const String _subdependencyTag = "subdependency";
    internal const String _objecttypeTag = "objecttype";
    internal const String _nameTag = "name";

    #endregion

    /// <summary>
    /// Set once by a constructor; no member changes it afterward.
    /// </summary>
    private String _name;
    private ReportElementType _dependencyType;

    internal SubDependency(XmlNode subDependencyNode)
    {
      // first get the sub dependency info
      XmlAttribute objectTypeAtt = subDependencyNode.Attributes[_objecttypeTag];
      XmlAttribute subDependencyNameAtt = subDependencyNode.Attributes[_nameTag];

      // Both attributes must be present, and an unknown objecttype becomes ReportItem.
      _name = subDependencyNameAtt.Value;

      _dependencyType = Dependency.GetObjectType(objectTypeAtt.Value);
    }

    internal SubDependency(String name, ReportElementType type)
    {
      _name = name;
      _dependencyType = type;
    }

    public String Name
    {
      get
      {
        return _name;
      }
    }

    public ReportElementType DependencyType
    {
      get
      {
        return _dependencyType;
      }
    }

    internal void WriteXml(XmlWriter xmlWriter)
    {
      xmlWriter.WriteStartElement(_subdependencyTag);

      // objecttype is written before name, and reading looks attributes up by name, so their order
      // does not matter.
      xmlWriter.WriteAttributeString(_objecttypeTag, Dependency.GetObjectTypeString(this.DependencyType));
      xmlWriter.WriteAttributeString(_nameTag, this.Name);

      xmlWriter.WriteEndElement();
    }
  }
}
