/*
 * Keeps a document's dependencies as a list and reads or writes them as "dependency" children of a
 * "dependencies" XML element.
 */
using System;
using System.Collections.Generic;
using System.Xml;

namespace TorriRa.SemanticEngine
{
  public class SemanticDependencies : List<Dependency>
  {
    #region Constants

    internal const String _dependenciesTag = "dependencies";

    #endregion

    internal void SetDependencies(XmlNode dependenciesNode)
    {
      // A null node leaves the list unchanged, and dependencies that are found are appended to any
      // already present.
      if (dependenciesNode != null)
      {
        XmlNodeList dependencyNodeList = dependenciesNode.SelectNodes(Dependency._dependencyTag);
        foreach (XmlNode dependencyNode in dependencyNodeList)
        {
          this.Add(new Dependency(dependencyNode));
        }
      }
    }

    internal void WriteXml(XmlWriter xmlWriter)
    {
      xmlWriter.WriteStartElement(_dependenciesTag);

      foreach (Dependency dependency in this)
      {
        dependency.WriteXml(xmlWriter);
      }

      xmlWriter.WriteEndElement();
    }
  }
}
